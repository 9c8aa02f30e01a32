namespace PC_Config_Software.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.2.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.25")]
        public double HardwareTabSplitterDistance {
            get {
                return ((double)(this["HardwareTabSplitterDistance"]));
            }
            set {
                this["HardwareTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double GroupLeftTabSplitterDistance {
            get {
                return ((double)(this["GroupLeftTabSplitterDistance"]));
            }
            set {
                this["GroupLeftTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double LogicTabSplitterDistance {
            get {
                return ((double)(this["LogicTabSplitterDistance"]));
            }
            set {
                this["LogicTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point ScreenPosition {
            get {
                return ((global::System.Drawing.Point)(this["ScreenPosition"]));
            }
            set {
                this["ScreenPosition"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1020, 768")]
        public global::System.Drawing.Size ScreenSize {
            get {
                return ((global::System.Drawing.Size)(this["ScreenSize"]));
            }
            set {
                this["ScreenSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState WindowState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["WindowState"]));
            }
            set {
                this["WindowState"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.3")]
        public double AreaTabSplitterDistance {
            get {
                return ((double)(this["AreaTabSplitterDistance"]));
            }
            set {
                this["AreaTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool WizardOn {
            get {
                return ((bool)(this["WizardOn"]));
            }
            set {
                this["WizardOn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ControlLight")]
        public global::System.Drawing.Color ActionBarLeftColor {
            get {
                return ((global::System.Drawing.Color)(this["ActionBarLeftColor"]));
            }
            set {
                this["ActionBarLeftColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ControlLight")]
        public global::System.Drawing.Color ActionBarRightColor {
            get {
                return ((global::System.Drawing.Color)(this["ActionBarRightColor"]));
            }
            set {
                this["ActionBarRightColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ActionBarInMotion {
            get {
                return ((bool)(this["ActionBarInMotion"]));
            }
            set {
                this["ActionBarInMotion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayRoomSettingWarning {
            get {
                return ((bool)(this["DisplayRoomSettingWarning"]));
            }
            set {
                this["DisplayRoomSettingWarning"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutomaticFrescoIDForTransfer {
            get {
                return ((bool)(this["AutomaticFrescoIDForTransfer"]));
            }
            set {
                this["AutomaticFrescoIDForTransfer"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color DMXDeviceColor {
            get {
                return ((global::System.Drawing.Color)(this["DMXDeviceColor"]));
            }
            set {
                this["DMXDeviceColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LightCoral")]
        public global::System.Drawing.Color DMXOverlapColor {
            get {
                return ((global::System.Drawing.Color)(this["DMXOverlapColor"]));
            }
            set {
                this["DMXOverlapColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Green")]
        public global::System.Drawing.Color DMXDeviceBorderColor {
            get {
                return ((global::System.Drawing.Color)(this["DMXDeviceBorderColor"]));
            }
            set {
                this["DMXDeviceBorderColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color DMXOverlapBorderColor {
            get {
                return ((global::System.Drawing.Color)(this["DMXOverlapBorderColor"]));
            }
            set {
                this["DMXOverlapBorderColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IndianRed")]
        public global::System.Drawing.Color DMXOverlapHighlightColor {
            get {
                return ((global::System.Drawing.Color)(this["DMXOverlapHighlightColor"]));
            }
            set {
                this["DMXOverlapHighlightColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LightGreen")]
        public global::System.Drawing.Color DMXDeviceHighlightColor {
            get {
                return ((global::System.Drawing.Color)(this["DMXDeviceHighlightColor"]));
            }
            set {
                this["DMXDeviceHighlightColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSceneChannelsAsGrid {
            get {
                return ((bool)(this["ShowSceneChannelsAsGrid"]));
            }
            set {
                this["ShowSceneChannelsAsGrid"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Size SceneEditorScreenSize {
            get {
                return ((global::System.Drawing.Size)(this["SceneEditorScreenSize"]));
            }
            set {
                this["SceneEditorScreenSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point SceneEditorScreenPosition {
            get {
                return ((global::System.Drawing.Point)(this["SceneEditorScreenPosition"]));
            }
            set {
                this["SceneEditorScreenPosition"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState SceneEditorWindowState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["SceneEditorWindowState"]));
            }
            set {
                this["SceneEditorWindowState"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayMergeInstructions {
            get {
                return ((bool)(this["DisplayMergeInstructions"]));
            }
            set {
                this["DisplayMergeInstructions"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OpenLastProject {
            get {
                return ((bool)(this["OpenLastProject"]));
            }
            set {
                this["OpenLastProject"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultProjectDirectory {
            get {
                return ((string)(this["DefaultProjectDirectory"]));
            }
            set {
                this["DefaultProjectDirectory"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultUpdateDirectory {
            get {
                return ((string)(this["DefaultUpdateDirectory"]));
            }
            set {
                this["DefaultUpdateDirectory"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Installed {
            get {
                return ((bool)(this["Installed"]));
            }
            set {
                this["Installed"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color RightColor {
            get {
                return ((global::System.Drawing.Color)(this["RightColor"]));
            }
            set {
                this["RightColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("224, 224, 224")]
        public global::System.Drawing.Color LeftColor {
            get {
                return ((global::System.Drawing.Color)(this["LeftColor"]));
            }
            set {
                this["LeftColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Stable")]
        public string UpdateChannel {
            get {
                return ((string)(this["UpdateChannel"]));
            }
            set {
                this["UpdateChannel"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayUSBInstructions {
            get {
                return ((bool)(this["DisplayUSBInstructions"]));
            }
            set {
                this["DisplayUSBInstructions"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("61680")]
        public ushort FrescoPort {
            get {
                return ((ushort)(this["FrescoPort"]));
            }
            set {
                this["FrescoPort"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowPastAssignments {
            get {
                return ((bool)(this["ShowPastAssignments"]));
            }
            set {
                this["ShowPastAssignments"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection MRUFileList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["MRUFileList"]));
            }
            set {
                this["MRUFileList"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double GroupRightTabSplitterDistance {
            get {
                return ((double)(this["GroupRightTabSplitterDistance"]));
            }
            set {
                this["GroupRightTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.75")]
        public double ScheduleTabSplitterDistance {
            get {
                return ((double)(this["ScheduleTabSplitterDistance"]));
            }
            set {
                this["ScheduleTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double ScriptLeftTabSplitterDistance {
            get {
                return ((double)(this["ScriptLeftTabSplitterDistance"]));
            }
            set {
                this["ScriptLeftTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double ScriptRightTabSplitterDistance {
            get {
                return ((double)(this["ScriptRightTabSplitterDistance"]));
            }
            set {
                this["ScriptRightTabSplitterDistance"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseDarkMode {
            get {
                return ((bool)(this["UseDarkMode"]));
            }
            set {
                this["UseDarkMode"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AllowPlaintextPasswordEntry {
            get {
                return ((bool)(this["AllowPlaintextPasswordEntry"]));
            }
            set {
                this["AllowPlaintextPasswordEntry"] = value;
            }
        }
    }
}
