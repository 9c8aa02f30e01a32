namespace EldaLia.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.3.0.0")]
    internal sealed partial class Settings :
        global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        // Kept as text (MainWindow parses it), so the settings load where WPF does not, as in tests under Mono.
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public string WindowState
        {
            get
            {
                return ((string)(this["WindowState"]));
            }
            set
            {
                this["WindowState"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double Top
        {
            get
            {
                return ((double)(this["Top"]));
            }
            set
            {
                this["Top"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double Left
        {
            get
            {
                return ((double)(this["Left"]));
            }
            set
            {
                this["Left"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public double Width
        {
            get
            {
                return ((double)(this["Width"]));
            }
            set
            {
                this["Width"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public double Height
        {
            get
            {
                return ((double)(this["Height"]));
            }
            set
            {
                this["Height"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Stable")]
        public string ProductChannels
        {
            get
            {
                return ((string)(this["ProductChannels"]));
            }
            set
            {
                this["ProductChannels"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FirmwareDirectory
        {
            get
            {
                return ((string)(this["FirmwareDirectory"]));
            }
            set
            {
                this["FirmwareDirectory"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("61680")]
        public ushort EthernetPort
        {
            get
            {
                return ((ushort)(this["EthernetPort"]));
            }
            set
            {
                this["EthernetPort"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Current Version")]
        public string FilesToDownload
        {
            get
            {
                return ((string)(this["FilesToDownload"]));
            }
            set
            {
                this["FilesToDownload"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public string NumberOfRetries
        {
            get
            {
                return ((string)(this["NumberOfRetries"]));
            }
            set
            {
                this["NumberOfRetries"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AdvanceMode
        {
            get
            {
                return ((bool)(this["AdvanceMode"]));
            }
            set
            {
                this["AdvanceMode"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseDarkMode
        {
            get
            {
                return ((bool)(this["UseDarkMode"]));
            }
            set
            {
                this["UseDarkMode"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Nullable<global::System.Guid> LastProjectId
        {
            get
            {
                return ((global::System.Nullable<global::System.Guid>)(this["LastProjectId"]));
            }
            set
            {
                this["LastProjectId"] = value;
            }
        }
    }
}
