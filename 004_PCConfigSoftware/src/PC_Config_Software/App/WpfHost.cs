using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using PC_Config_Software.AddComponent.View;
using PC_Config_Software.AddComponent.ViewModel;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;

namespace PC_Config_Software.App
{
    /// <summary>
    /// The WPF parts of the main window, each in an ElementHost. Kept apart from MainForm because
    /// Mono refuses any method that names a WPF type: MainForm calls these only when Available.
    /// </summary>
    public static class WpfHost
    {
        public static bool Available { get; } = Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;

        /// <summary>
        /// The application object ErrorHandler shows its boxes through; it stays alive until the
        /// process ends, whatever WPF windows close.
        /// </summary>
        public static void StartApplication()
        {
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
            }
        }

        /// <summary>The Toolstripbuttons bar, its 15 buttons wired to the pages and to Save and Send.</summary>
        public static Control Toolbar(MainForm form, MainDocumentClass doc)
        {
            var bar = new Toolstripbuttons();
            bar.ExecuteMethod_Proj += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.ProjectTab);
            bar.ExecuteMethod_HW += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.HardwareTab);
            bar.ExecuteMethod_Rooms += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.RoomsTab);
            bar.ExecuteMethod_Zones += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.ZonesTab);
            bar.ExecuteMethod_Group += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.GroupTab);
            bar.ExecuteMethod_Input += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.InputTab);
            bar.ExecuteMethod_Output += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.OutputTab);
            bar.ExecuteMethod_DMX += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.DMXTab);
            bar.ExecuteMethod_NewSchedule += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.ScheduleTab);
            bar.ExecuteMethod_Script += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.ScriptTab);
            bar.ExecuteMethod_Mapping += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.MappingTab);
            bar.ExecuteMethod_BACnet += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.BACnetTab);
            bar.ExecuteMethod_ADR += (o, e) => form.ProcessTabChange(MainForm.SelectedPage.ADRTab);
            bar.ExecuteMethod_Save += (o, e) => doc.DoSaveAction();
            bar.ExecuteMethod_Send += (o, e) => doc.DoSendAction();
            return new ElementHost { Dock = DockStyle.Top, Height = 48, Child = bar };
        }

        /// <summary>The Scripts page: the script editor over the project's scripts.</summary>
        public static Control ScriptEditor(Scripts.ViewModel.ScriptsViewModel scripts) => new ElementHost { Child = new Scripts.View.ScriptEditorView(scripts) };

        /// <summary>
        /// The Schedules page: the scheduler over the ScheduleViewModel of the locator its dialogs
        /// bind to, loaded now and whenever a project opens (btnLoad), saved to the staging folder
        /// whenever the project is saved or sent (btnSave).
        /// </summary>
        public static Control Schedules(MainForm form, MainDocumentClass doc)
        {
            StartApplication();
            var locator = new Fresco.Utils.ViewModel.ViewModelLocator();
            System.Windows.Application.Current.Resources["SchedulerLocator"] = locator;
            var scheduler = new Fresco.Scheduler.Scheduler(doc) { DataContext = locator.ScheduleViewModel };
            form.LoadSchedules = newProject =>
            {
                scheduler.btnLoad(newProject);
                scheduler.SwitchScreen(true);
            };
            form.SaveSchedules = () => scheduler.btnSave();
            form.LoadSchedules(form.CreateNewProject);
            return new ElementHost { Child = scheduler };
        }

        /// <summary>
        /// The ADR page: the project's ADR servers, one per network, with the controllers of the
        /// project to pick from again whenever a project opens or the controllers change.
        /// </summary>
        public static Control AdrEditor(MainDocumentClass doc)
        {
            var adr = doc.SystemData.AdrEditorViewModel;
            adr.SystemData = doc.SystemData;
            doc.SystemData.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == MainDocumentClass.EventAllDataUpdated || e.PropertyName == Constants.EventHardwareTreeUpdated || e.PropertyName == Constants.EventHardwareControllerChanged) adr.SystemData = doc.SystemData;
            };
            return new ElementHost { Child = new ADR.AdrEditorView { AdrEditorViewModel = adr, MainDocument = doc } };
        }

        /// <summary>
        /// The Groups page: the group tree and the zones over the locator's GroupEditorViewModel,
        /// which follows the project.
        /// </summary>
        public static Control GroupEditor(MainDocumentClass doc)
        {
            var locator = new ViewModelLocator();
            locator.GroupEditorViewModel.SystemData = doc.SystemData;
            return new ElementHost { Child = new Group.View.GroupEditorView { DataContext = locator } };
        }

        /// <summary>The BACnet page: the BACnet map of a network's controller, and adding to it.</summary>
        public static Control BACnetGrid(MainDocumentClass doc) => new ElementHost { Child = new BACNet.View.BACnetGridView { DataContext = new BACNet.ViewModel.BACnetGridViewModel(doc.SystemData) } };

        /// <summary>A BACnet client device node's editor: its name, device instance, inputs and outputs.</summary>
        public static Control BACnetClientEditor(MainDocumentClass doc, HardwareNode node)
        {
            var model = new ViewModelLocator().BACnetClientEditorViewModel;
            model.Initialize(doc.SystemData, node);
            return new ElementHost { Child = new BACNet.View.BACnetClientEditorView(model) };
        }

        /// <summary>The controller node's editor: SettingsControl with its location, virtual inputs and user accounts.</summary>
        public static Control ControllerEditor(MainDocumentClass doc, HardwareNode node)
        {
            var editor = new SettingsControl(doc);
            editor.Initialize(node);
            return new ElementHost { Child = editor };
        }

        /// <summary>
        /// A relay panel's editor: RelayPanelEditorView over its RelayPanelEditorViewModel. The
        /// converters its XAML takes from the application's resources are added there.
        /// </summary>
        public static Control RelayPanelEditor(MainDocumentClass doc, HardwareNode node)
        {
            StartApplication();
            var resources = System.Windows.Application.Current.Resources;
            foreach (var key in new[] { "Bool2Visibility", "Vis2Visibility", "Emg2Visibility" })
            {
                if (!resources.Contains(key)) resources[key] = new FrescoUI.Utility.Bool2VisibilityConverter();
            }
            if (!resources.Contains("BoolArrayToBoolConverter")) resources["BoolArrayToBoolConverter"] = new FrescoUI.Utility.BoolArrayToBoolConverter();
            return new ElementHost { Child = new RelayPanel.View.RelayPanelEditorView { DataContext = new RelayPanel.ViewModel.RelayPanelEditorViewModel(node, doc) } };
        }

        /// <summary>
        /// An Add node's editor: Add opens AddDeviceView over the library entries the node can take
        /// (with AddDeviceViewModel's add step); under a dalriRio bus, Add Relay Panel opens
        /// RelayPanelView. The tree then shows the new nodes.
        /// </summary>
        public static Control AddNodeEditor(MainForm form, MainDocumentClass doc, HardwareNode node)
        {
            var panel = new System.Windows.Controls.StackPanel { Margin = new System.Windows.Thickness(10) };
            var add = new System.Windows.Controls.Button { Content = node.Text, Margin = new System.Windows.Thickness(3) };
            add.Click += (o, e) =>
            {
                if (new AddDeviceView(AddDeviceViewModel.ForAddNode(doc.SystemData, node)).ShowDialog() == true) Added(form, doc);
            };
            panel.Children.Add(add);
            if (node.NodeType == Constants.HardwareNodeType.AddDalriRio)
            {
                var relays = new System.Windows.Controls.Button { Content = "<Click To Add Relay Panel>", Margin = new System.Windows.Thickness(3) };
                relays.Click += (o, e) =>
                {
                    new RelayPanelView { DataContext = new RelayPanelViewModel(node.Parent, doc.SystemData, DalriRioLibrary.ReadLibrary()) }.ShowDialog();
                    doc.SystemData.HardwareNodes.UpdateAddNodes();
                    Added(form, doc);
                };
                panel.Children.Add(relays);
            }
            return new ElementHost { Child = panel };
        }

        /// <summary>The project is dirty, and the Add node's editor (whose node the add step replaced) goes.</summary>
        private static void Added(MainForm form, MainDocumentClass doc)
        {
            doc.Dirty = true;
            form.BeginInvoke(new Action(() => form.SelectEditor(null)));
        }

        /// <summary>The Mapping page: MappingView over the hardware tree's mapping rows, made again each time it shows.</summary>
        public static Control MappingView(MainDocumentClass doc)
        {
            var model = new Mapping.ViewModel.MappingCollectionViewModel();
            var view = new Mapping.View.MappingView();
            var host = new ElementHost { Child = view };
            host.VisibleChanged += (o, e) =>
            {
                if (!host.Visible) return;
                model.BuildMappingCollection(doc.SystemData.HardwareNodes);
                view.DataContext = null;
                view.DataContext = model;
            };
            return host;
        }

        public static void Enable(Control toolbar, string key, bool enable)
        {
            var bar = (Toolstripbuttons)((ElementHost)toolbar).Child;
            if (enable) bar.EnableButton(key); else bar.DisableButton(key);
        }

        public static void SetChecked(Control toolbar, string key) => ((Toolstripbuttons)((ElementHost)toolbar).Child).SetCheckedButton(key);
    }
}
