using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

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

        public static void Enable(Control toolbar, string key, bool enable)
        {
            var bar = (Toolstripbuttons)((ElementHost)toolbar).Child;
            if (enable) bar.EnableButton(key); else bar.DisableButton(key);
        }

        public static void SetChecked(Control toolbar, string key) => ((Toolstripbuttons)((ElementHost)toolbar).Child).SetCheckedButton(key);
    }
}
