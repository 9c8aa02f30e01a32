/*
 * Hosts the schedule editor, where four dock tiles each switch a large viewer among four panes:
 * special assignments, calendar, daily assignment and schedule creator. Every pane and the dock
 * calendar get the same MainDocumentClass, and pane ExecuteMethod events refresh the dock tiles so
 * they stay current. A dock click swaps the visible pane, records the previous and current
 * indices, and starts a 10 ms fade timer. btnSave writes the view model's schedules into area 0's
 * SCHEDULE folder, clears old .BIN files there and copies that folder to every other area. btnLoad
 * rebuilds the view model from the first area folder's files, merging what it finds by event list
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Fresco.AssignDaily;
using Fresco.AssignSpecial;
using Fresco.CalendarView;
using Fresco.DockAssignDaily;
using Fresco.DockAssignSpecial;
using Fresco.DockCalendar;
using Fresco.ScheduleCreator;
using Fresco.Utils;
using Fresco.Utils.FileUtils;
using Fresco.Utils.ViewModel;
using PC_Config_Software.App;
using FrescoService.FirmwareInfo;
using PC_Config_Software.Utility;
using System.IO;

namespace Fresco.Scheduler
{
    /// <summary>
    ///     Create and Modify schedules.
    /// </summary>
    public partial class Scheduler
    {
        private static string stationPath = @"BIN\System\Area\0\Schedule\";
        #region Private Fields

        /// <summary>
        /// The four dock tiles are built with the window and never replaced; the constructor places
        /// them into dock1 to dock4 and wires their mouse events.
        /// </summary>
        private readonly Fresco.DockAssignSpecial.DockAssignSpecial _dockAssignSpecial = new Fresco.DockAssignSpecial.DockAssignSpecial();
        private readonly Fresco.DockCalendar.DockCalendar _dockCalendar = new Fresco.DockCalendar.DockCalendar();
        private readonly Fresco.DockAssignDaily.DockAssignDaily _dockAssignDaily = new Fresco.DockAssignDaily.DockAssignDaily();
        private readonly DockScheduleCreator _dockScheduleCreator = new DockScheduleCreator();

        #endregion

        #region Dispatcher & Animation

        /// <summary>
        /// Drives the pane cross-fade in MyTimerTick: started by each dock switch and stopped by
        /// the tick itself.
        /// </summary>
        private DispatcherTimer _myTimer;

        #endregion Dispatcher & Animation

        #region Construction, UI and Event Handling

        /// <summary>
        /// Holds the dock tiles in the order they go into dock1 to dock4: schedule creator, daily
        /// assignment, special assignment, calendar.
        /// </summary>
        private readonly List<Control> controls = new List<Control>();
        private readonly Control freeControl = new Control();
        /// <summary>
        /// Debounces window size changes: the first size event of a burst starts it, and its tick
        /// 200 ms later runs Window_ResizeFun, which stops it again.
        /// </summary>
        private readonly DispatcherTimer _resizeTimer = new DispatcherTimer
        {
            Interval = new TimeSpan(0, 0, 0, 0, 200),
            IsEnabled = false
        };
        /// <summary>
        /// Filled with the identity mapping 0 to 0 through 3 to 3 by the constructor.
        /// </summary>
        private readonly Dictionary<int, int> dic_widgetOrder = new Dictionary<int, int>();

        /// <summary>
        /// Hover flags, one per dock tile: 0 special assignment, 1 calendar, 2 daily assignment, 3
        /// schedule creator. The dock backgrounds are reset only when all four are false.
        /// </summary>
        private readonly bool[] b_mouseOver = new bool[]
        {
            #region Bool
            false, false, false, false
            #endregion
        };

        private readonly int[] _index = new[]
        {
            #region Index
            0, 1, 2, 3
            #endregion
        };

        private double oriWidth, oriHeight;
        private Fresco.AssignSpecial.AssignSpecial _assignSpecial;
        private Fresco.CalendarView.CalendarView _calendarView;
        private Fresco.AssignDaily.AssignDaily _assignDaily;
        private Fresco.ScheduleCreator.ScheduleCreator _scheduleCreator;
        private MainDocumentClass mainDoc;
        readonly List<Control> lgviewerControls = new List<Control>();
        /// <summary>
        /// Index into lgviewerControls of the pane now shown: 0 AssignSpecial, 1 CalendarView, 2
        /// AssignDaily, 3 ScheduleCreator. The dock handlers, the fade timer and the resize
        /// handlers all depend on this numbering.
        /// </summary>
        private int i_currentShow = 3;
        /// <summary>
        /// Index of the pane that was shown before the last switch; MyTimerTick fades its opacity
        /// down.
        /// </summary>
        private int i_previousShow = 3;
        private bool resized;

        /// <summary>
        ///     Constructor with parameters.
        /// </summary>
        /// <param name="mainDocumentForSch">Class to pass information between controls</param>
        public Scheduler(MainDocumentClass mainDocumentForSch)
        {
            // InitializeComponent must run first, because dock1 to dock4, lgviewer and textBox1
            // used below come from the markup.
            InitializeComponent();
            _resizeTimer.Tick += _resizeTimer_Tick;
            _myTimer = new DispatcherTimer();
            _myTimer.Tick += MyTimerTick;
            _myTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);

            // Dock所指部件
            _dockAssignSpecial.PreviewMouseDown += DockAssignSpecialMouseDown;
            _dockCalendar.MouseDown += DockCalendarMouseDown;
            _dockAssignDaily.MouseDown += DockAssignDailyMouseDown;
            _dockScheduleCreator.PreviewMouseDown += DockScheduleCreatorMouseDown;
            // Non-focusable tiles keep keyboard focus where it was when a tile is clicked.
            _dockAssignSpecial.Focusable = false;
            _dockCalendar.Focusable = false;
            _dockAssignDaily.Focusable = false;
            _dockScheduleCreator.Focusable = false;
            # region Drag&Drop Control initialize
            controls.Add(_dockScheduleCreator);
            controls.Add(_dockAssignDaily);
            controls.Add(_dockAssignSpecial);
            controls.Add(_dockCalendar);
            // Set to 2 here, although the ScheduleCreator pane (index 3) is the one left visible
            // below; SwitchScreen later brings the two into line.
            i_currentShow = 2;
            #endregion

            #region LeftButtonMouse over
            _dockAssignSpecial.MouseEnter += DockTodaysScheduleMouseEnter;
            _dockAssignSpecial.MouseLeave += DockTodaysScheduleMouseLeave;
            _dockCalendar.MouseEnter += DockCalendarMouseEnter;
            _dockCalendar.MouseLeave += DockCalendarMouseLeave;
            _dockAssignDaily.MouseEnter += DockScheduleAssignmentMouseEnter;
            _dockAssignDaily.MouseLeave += DockScheduleAssignmentMouseLeave;
            _dockScheduleCreator.MouseEnter += DockScheduleCreatorMouseEnter;
            _dockScheduleCreator.MouseLeave += DockScheduleCreatorMouseLeave;
            #endregion

            #region Initial controls in Dock
            dock1.Children.Add(controls[0]);
            dock2.Children.Add(controls[1]);
            dock3.Children.Add(controls[2]);
            dock4.Children.Add(controls[3]);
            #endregion

            // Drag & Drop Dictionary
            dic_widgetOrder.Add(0, 0);
            dic_widgetOrder.Add(1, 1);
            dic_widgetOrder.Add(2, 2);
            dic_widgetOrder.Add(3, 3);

            // Every pane gets the same MainDocumentClass instance, so edits made in one pane are
            // seen by the others and by btnSave and btnLoad.
            _scheduleCreator = new Fresco.ScheduleCreator.ScheduleCreator(mainDocumentForSch);
            _assignDaily = new Fresco.AssignDaily.AssignDaily(mainDocumentForSch);
            _assignSpecial= new Fresco.AssignSpecial.AssignSpecial(mainDocumentForSch);
            _calendarView = new Fresco.CalendarView.CalendarView(mainDocumentForSch);
            mainDoc = mainDocumentForSch;

            #region Event
            // Panes raise ExecuteMethod after edits; the handler chosen for each decides which
            // dock tiles refresh, so a new pane event needs a matching handler here.
            _assignDaily.ExecuteMethod += UpdateSmCalendar;
            _assignSpecial.ExecuteMethod += UpdateSmCalendarSmSpecial;
            _calendarView.ExecuteMethod += UpdateSmCalendarSpecialSmSpecial;
            _scheduleCreator.ExecuteMethod += UpdateSmCalendar;
            #endregion

            // The order added here defines the pane indices held in i_currentShow and
            // i_previousShow; reordering it would break every handler that indexes
            // lgviewerControls by number.
            lgviewerControls.Add(_assignSpecial);
            lgviewerControls.Add(_calendarView);
            lgviewerControls.Add(_assignDaily);
            lgviewerControls.Add(_scheduleCreator);
            for (int a = 0; a < lgviewerControls.Count; a++)
            {
                lgviewer.Children.Add(lgviewerControls[a]);
            }

            // Panes 0 to 2 start hidden and fully transparent so the first fade-in starts from 0;
            // pane 3 keeps its default visibility and opacity.
            lgviewerControls[2].Visibility = Visibility.Hidden;
            lgviewerControls[1].Visibility = Visibility.Hidden;
            lgviewerControls[0].Visibility = Visibility.Hidden;

            lgviewerControls[2].Opacity = 0;
            lgviewerControls[1].Opacity = 0;
            lgviewerControls[0].Opacity = 0;
        }

        /// <summary>
        /// Chooses the starting pane without any fade: with no day schedules it forces the
        /// ScheduleCreator pane, otherwise it shows AssignDaily only when firstSwitch is true. With
        /// schedules present and firstSwitch false nothing changes, and a null DataContext also
        /// leaves everything as it is.
        /// </summary>
        public void SwitchScreen(bool firstSwitch)
        {
            var scheduleVM = (ScheduleViewModel)DataContext;
            if (scheduleVM != null)
            {
                // An empty DayScheduleCollection wins over firstSwitch: the creator pane is shown
                // even on a first switch, and the method returns before the firstSwitch check.
                if (scheduleVM.DayScheduleCollection.Count == 0)
                {
                    lgviewerControls[2].Visibility = Visibility.Hidden;
                    lgviewerControls[1].Visibility = Visibility.Hidden;
                    lgviewerControls[0].Visibility = Visibility.Hidden;
                    lgviewerControls[3].Visibility = Visibility.Visible;
                    lgviewerControls[2].Opacity = 0;
                    lgviewerControls[1].Opacity = 0;
                    lgviewerControls[0].Opacity = 0;
                    lgviewerControls[3].Opacity = 1;
                    i_previousShow = i_currentShow;
                    i_currentShow = 3;
                    return;
                }
                if (firstSwitch)
                {
                    lgviewerControls[0].Visibility = Visibility.Hidden;
                    lgviewerControls[1].Visibility = Visibility.Hidden;
                    lgviewerControls[3].Visibility = Visibility.Hidden;
                    lgviewerControls[2].Visibility = Visibility.Visible;
                    lgviewerControls[0].Opacity = 0;
                    lgviewerControls[1].Opacity = 0;
                    lgviewerControls[3].Opacity = 0;
                    lgviewerControls[2].Opacity = 1;
                    i_previousShow = i_currentShow;
                    i_currentShow = 2;
                }
            }
        }

        #region Local Method
        /// <summary>
        /// Handles ExecuteMethod from AssignDaily and ScheduleCreator and redraws only the dock
        /// calendar tile.
        /// </summary>
        public void UpdateSmCalendar(object sender, EventArgs e)
        {
            _dockCalendar.UpdateDockCalendar();
        }

        /// <summary>
        /// Handles ExecuteMethod from AssignSpecial: redraws the dock calendar and refreshes the
        /// schedule name shown on the special assignment tile.
        /// </summary>
        public void UpdateSmCalendarSmSpecial(object sender, EventArgs e)
        {
            _dockCalendar.UpdateDockCalendar();
            _dockAssignSpecial.UpdateScheduleName();
        }

        /// <summary>
        /// Handles ExecuteMethod from CalendarView, which can change special days: the
        /// AssignSpecial pane's list is rebuilt first, then both dock tiles refresh.
        /// </summary>
        public void UpdateSmCalendarSpecialSmSpecial(object sender, EventArgs e)
        {
            _assignSpecial.UpdateSpecialDayList();
            _dockCalendar.UpdateDockCalendar();
            _dockAssignSpecial.UpdateScheduleName();
        }
        #endregion

        #endregion Construction, UI and Event Handling

        #region Resize
        /// <summary>
        /// Use this timer for delay resizing.
        /// </summary>
        private void _resizeTimer_Tick(object sender, EventArgs e)
        {
            // The flag is set by every size handler, so a tick after any resize while the calendar
            // or creator pane is shown reaches Window_ResizeFun.
            if (resized)
                Window_ResizeFun();
        }

        /// <summary>
        /// Resizing begin.
        /// </summary>
        private void Window_ResizeFun()
        {
            // Stopping the timer and clearing the flag closes the debounce window; the next size
            // event starts a fresh 200 ms wait.
            _resizeTimer.Stop();
            resized = false;
            if (resized)
            {
                double amountWidthChanged = ((Panel)Application.Current.MainWindow.Content).ActualWidth;
                double amountHeightChanged = ((Panel)Application.Current.MainWindow.Content).ActualHeight;
                double proportionWidthChanged = amountWidthChanged / oriWidth;
                double proportionHeightChanged = amountHeightChanged / oriHeight;
            }
        }

        /// <summary>
        ///     Resizing.
        /// </summary>
        private void Window_Resizing(object sender, EventArgs e)
        {
            // Size changes are tracked only while pane 1 (CalendarView) or pane 3
            // (ScheduleCreator) is shown; other panes ignore them.
            if (i_currentShow == 1 || i_currentShow == 3)
            {
                // The timer is started only if not already running, so a burst of events is
                // handled 200 ms after its first event rather than after its last.
                if (!_resizeTimer.IsEnabled)
                {
                    _resizeTimer.IsEnabled = true;
                    _resizeTimer.Start();
                }
                resized = true;
            }
        }

        /// <summary>
        ///     Resized window.
        /// </summary>
        private void Window_Resized(object sender, EventArgs e)
        {
            // Same debounce as Window_Resizing, for the end of a resize.
            if (i_currentShow == 1 || i_currentShow == 3)
            {
                if (!_resizeTimer.IsEnabled)
                {
                    _resizeTimer.IsEnabled = true;
                    _resizeTimer.Start();
                }
                resized = true;
            }
        }

        /// <summary>
        ///     Minimize Window.
        /// </summary>
        private void Window_Minimized(object sender, EventArgs e)
        {
            // Same debounce as Window_Resizing, for minimizing.
            if (i_currentShow == 1 || i_currentShow == 3)
            {
                if (!_resizeTimer.IsEnabled)
                {
                    _resizeTimer.IsEnabled = true;
                    _resizeTimer.Start();
                }
                resized = true;
            }
        }

        /// <summary>
        ///     Maximize Window.
        /// </summary>
        private void Window_Maximized(object sender, EventArgs e)
        {
            // Same debounce as Window_Resizing, for maximizing.
            if (i_currentShow == 1 || i_currentShow == 3)
            {
                if (!_resizeTimer.IsEnabled)
                {
                    _resizeTimer.IsEnabled = true;
                    _resizeTimer.Start();
                }
                resized = true;
            }
        }

        /// <summary>
        ///     Restore Window.
        /// </summary>
        private void Window_Restored(object sender, EventArgs e)
        {
            // Same debounce as Window_Resizing, for restoring.
            if (i_currentShow == 1 || i_currentShow == 3)
            {
                if (!_resizeTimer.IsEnabled)
                {
                    _resizeTimer.IsEnabled = true;
                    _resizeTimer.Start();
                }
                resized = true;
            }
        }
        #endregion Resize

        #region Switch to Control

        /// <summary>
        ///     Switch to AssignDaily.
        /// </summary>
        private void DockAssignDailyMouseDown(object sender, MouseEventArgs e)
        {
            // A press on the tile of the pane already shown does nothing, so the fade timer and
            // the refresh run only on an actual switch.
            if (i_currentShow != 2)
            {
                lgviewerControls[2].Visibility = Visibility.Visible;
                // The outgoing pane is hidden at once, so only the incoming pane's fade-in in
                // MyTimerTick can be seen.
                lgviewerControls[i_currentShow].Visibility = Visibility.Hidden;
                i_previousShow = i_currentShow;
                i_currentShow = 2;
                _myTimer.Start();
                // Refresh runs after the switch so the daily assignment pane shows data changed in
                // other panes since it was last shown.
                _assignDaily.Refresh();
            }
        }

        /// <summary>
        ///     Switch to Calendar.
        /// </summary>
        private void DockCalendarMouseDown(object sender, MouseEventArgs e)
        {
            // Switches to CalendarView (index 1) with the same hide, record and fade steps as the
            // other dock handlers; the calendar pane gets no explicit refresh here.
            if (i_currentShow != 1)
            {
                lgviewerControls[1].Visibility = Visibility.Visible;
                lgviewerControls[i_currentShow].Visibility = Visibility.Hidden;
                i_previousShow = i_currentShow;
                i_currentShow = 1;
                _myTimer.Start();
            }
        }

        /// <summary>
        ///     Switch to AssignSpecial.
        /// </summary>
        private void DockAssignSpecialMouseDown(object sender, MouseEventArgs e)
        {
            if (i_currentShow != 0)
            {
                lgviewerControls[0].Visibility = Visibility.Visible;
                lgviewerControls[i_currentShow].Visibility = Visibility.Hidden;
                i_previousShow = i_currentShow;
                i_currentShow = 0;
                _myTimer.Start();
                // The special day list is rebuilt on each switch to this pane, as special days can
                // be edited from the calendar pane.
                _assignSpecial.UpdateSpecialDayList();
            }
            // Marking the preview event handled stops the press from reaching the tile's own child
            // controls or the bubbling MouseDown, whether or not a switch happened.
            e.Handled = true;
        }

        private void DockScheduleCreatorMouseDown(object sender, MouseEventArgs e)
        {
            // Switches to ScheduleCreator (index 3) and, like the special tile, always consumes
            // the press.
            if (i_currentShow != 3)
            {
                lgviewerControls[3].Visibility = Visibility.Visible;
                lgviewerControls[i_currentShow].Visibility = Visibility.Hidden;
                i_previousShow = i_currentShow;
                i_currentShow = 3;
                _myTimer.Start();
            }
            e.Handled = true;
        }

        #endregion Switch to Control

        #region Save
        /// <summary>
        ///     Save file.
        /// </summary>
        public void btnSave(InfoTxtModel infotxt = null)
        {
            // File format version written when no InfoTxtModel is passed; an InfoTxtModel's
            // SchedulesFileVersion replaces it for both the day schedule and the event list files.
            int schFileVersion = 2;
            if (infotxt != null)
            {
                schFileVersion = infotxt.SchedulesFileVersion;
                var namesFileRecordSize = infotxt.NamesFileRecordSize;
            }
            #region Variable and Class
            var scheduleVM = (ScheduleViewModel)DataContext;
            #endregion Variable and Class

            // With no ScheduleViewModel as DataContext nothing is written; with no areas in
            // SystemData nothing is written either.
            if (scheduleVM != null)
            {
                // Only IOException is caught around the whole save; any other exception type
                // raised by the writers or file calls reaches the caller.
                try
                {
                    if (mainDoc.SystemData.Areas.Count > 0)
                    {
                        var area = mainDoc.SystemData.Areas[0];
                        // Area 0 is the master copy: its schedule folder, for example
                        // LocalScheduleFilePath\BIN\SYSTEM\AREA\<Id>\SCHEDULE, is written first
                        // and later copied to the other areas.
                        string fileentrypath = Constants.LocalScheduleFilePath + @"\BIN\SYSTEM\AREA\"
                                               + area.Id + @"\SCHEDULE";

                        //fileentrypath will point to a folder 0 in this case. Its name will match the name of the station
                        //and it will be in the findmeasure directory
                        System.IO.Directory.CreateDirectory(fileentrypath);
                        var currentDirectory = new System.IO.DirectoryInfo(fileentrypath);
                        //writefiles - tell the writeSchedulerFiles class to do its thing

                        var schnames = new Dictionary<byte, string>();
                        // Writes the day schedules, returns the staging folder kept on mainDoc,
                        // and outputs the ID-to-name map used to rebuild SystemData.SchNames.
                        mainDoc.StagingFolder = WriteSchedulerFiles.WriteDayScheduleFile(fileentrypath + @"\", scheduleVM, out schnames,
                                                                                        schFileVersion,mainDoc, infotxt);
                        mainDoc.SystemData.SchNames.Clear();
                        // SchNames is replaced with a new dictionary built from the writer's
                        // output, so entries from an earlier save are not kept.
                        mainDoc.SystemData.SchNames = new Dictionary<byte, string>(schnames);
                        #region Clear old schedule files
                        // Starts as a one-item array so the delete loop below has something to
                        // iterate even when listing fails; an empty path does not contain "SCH"
                        // and so is skipped.
                        string[] eventFiles = {String.Empty};

                        try
                        {
                            eventFiles = Directory.GetFiles(fileentrypath + @"\", "*.BIN");
                            // Split to form a list
                            var listEvents = new List<string>();
                            listEvents.AddRange(eventFiles);
                        }
                        catch (IOException ex)
                        {
                            ErrorHandler.ErrorMessage("Failed reading event files.", ErrorTypes.FileError,
                                                      MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                        }

                        // Deletes .BIN files whose path contains "SCH", keeping the assignment,
                        // special day, names and astro files; a failed delete is logged and the
                        // loop continues with the next file.
                        foreach (var line in eventFiles)
                        {
                            if (line.Contains("SCH") && (!line.Contains("ASSIGN.BIN")) && (!line.Contains("SPDAY.BIN"))
                                && (!line.Contains("SCNAMES.BIN")) && (!line.Contains("ASTRO.BIN")))
                            {
                                try
                                {
                                    File.Delete(line);
                                }
                                catch (IOException ex)
                                {
                                    PC_Config_Software.Utility.ErrorHandler.ErrorMessage("Failed deleting schedule files.",
                                                                                         PC_Config_Software.Utility.
                                                                                             ErrorTypes.FileError,
                                                                                         MethodBase.GetCurrentMethod().
                                                                                             Name,
                                                                                         ex,
                                                                                         TraceEventType.Error);
                                }
                            }
                        }
                        #endregion
                        //write Eventlist file has always names EVENT????.BIN onlyin current directory
                        WriteSchedulerFiles.WriteEventList(fileentrypath + @"\", scheduleVM.DayScheduleCollection, schFileVersion);

                        // Mirrors area 0 into every other area; the file list is taken once,
                        // before the loop, so each area receives the same set of files.
                        if (mainDoc.SystemData.Areas.Count > 1 && Directory.Exists(currentDirectory.ToString()))
                        {
                            //Copy all files to Area1 folder location
                            FileInfo[] fileList = currentDirectory.GetFiles();
                            for (int a = 1; a < mainDoc.SystemData.Areas.Count; a++)
                            {
                                var area1 = mainDoc.SystemData.Areas[a];
                                string fileentrypath1 =
                                    Constants.LocalScheduleFilePath + @"\BIN\SYSTEM\AREA\" + area1.Id + @"\SCHEDULE";
                                //fileentrypath will point to a folder 0 in this case. Its name will match the name of the station
                                //and it will be in the findmeasure directory
                                System.IO.Directory.CreateDirectory(fileentrypath1);
                                // CreateDirectory makes missing parent folders and does nothing if
                                // the folder already exists, so the copy targets below always have
                                // a folder.
                                var currentDirectory1 = new System.IO.DirectoryInfo(fileentrypath1);

                                foreach (var file in fileList)
                                {
                                    int i = 0;
                                    bool blnFileCopiedSuccessfully = false;

                                    // The loop condition i++ < 0 is false on its first check (0 <
                                    // 0), so each file gets a single copy attempt before the
                                    // outcome is checked.
                                    do
                                    {
                                        try
                                        {
                                            // Overwrite is allowed, so files left in another
                                            // area's folder by an earlier save are replaced by
                                            // area 0's version of the same name.
                                            file.CopyTo(fileentrypath1 + @"\" + file.Name, true);
                                            blnFileCopiedSuccessfully = true;
                                        }
                                        catch (IOException ex)
                                        {
                                            ErrorHandler.ErrorMessage("File copy failed.", ErrorTypes.FileError,
                                                                      MethodBase.GetCurrentMethod().Name, ex,
                                                                      TraceEventType.Error);
                                        }
                                    } while (i++ < 0 && !blnFileCopiedSuccessfully);
                                    // A copy that threw is reported again here under its file
                                    // name, after the exception itself was logged in the catch.
                                    if (!blnFileCopiedSuccessfully)
                                    {
                                        ErrorHandler.ErrorMessage("Error writing file " + file.Name, ErrorTypes.FileError,
                                                                  MethodBase.GetCurrentMethod().Name, null,
                                                                  TraceEventType.Error);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (IOException exception)
                {
                    ErrorHandler.ErrorMessage("Saving schedules failed.", ErrorTypes.FileError,
                                              MethodBase.GetCurrentMethod().Name, exception, TraceEventType.Error);
                }
            }
        }
        #endregion Save

        #region Load and Sort
        /// <summary>
        ///     Load data from files.
        /// </summary>
        public void btnLoad(bool newProject = false)
        {
            // The creator's combo box is reset before anything is read, even when no DataContext
            // is set and the rest of the load is skipped.
            _scheduleCreator.setCombo();
            var scheduleVM = (ScheduleViewModel)DataContext;

            if (scheduleVM != null)
            {
                //preserve the special schedule collection for use later
                var scheduleVMSpecial = scheduleVM.SpecialAssignmentTable;

                //remove the items in the collections to start anew
                scheduleVM.DayScheduleCollection.Clear();
                // The three view model collections are emptied so the file contents fully replace
                // what was loaded before.
                scheduleVM.DailyAssignmentTable.Clear();
                scheduleVM.SpecialAssignmentTable.Clear();

                // for day schedule list
                if (newProject)
                {
                    //reinit the special collection
                    var holidayRule1 = new List<string> { "1/1" };
                    scheduleVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "New Year", holidayRule1, schedule_type_t.SCHEDULE_TYPE_ANNUAL, "Annual", null, 0));

                    var holidayRule2 = new List<string>
                                           {
                                               "5/26/2014", "5/25/2015", "5/30/2016", "5/29/2017", "5/28/2018",
                                               "5/27/2019", "5/25/2020", "5/31/2021", "5/30/2022", "5/29/2023",
                                               "5/27/2024"
                                           };
                    scheduleVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "Memorial", holidayRule2, schedule_type_t.SCHEDULE_TYPE_ONETIME, "Annual", null, 0));

                    var holidayRule3 = new List<string> { "7/4" };
                    scheduleVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "Independence", holidayRule3, schedule_type_t.SCHEDULE_TYPE_ANNUAL, "Annual", null, 0));

                    var holidayRule4 = new List<string> { "11/11" };
                    scheduleVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "Veterans", holidayRule4, schedule_type_t.SCHEDULE_TYPE_ANNUAL, "Annual", null, 0));

                    var holidayRule5 = new List<string>
                                           {
                                               "11/27/2014", "11/26/2015", "11/24/2016", "11/23/2017", "11/22/2018",
                                               "11/28/2019", "11/26/2020", "11/25/2021", "11/24/2022", "11/23/2023",
                                               "11/28/2024"
                                           };
                    scheduleVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "Thanksgiving", holidayRule5, schedule_type_t.SCHEDULE_TYPE_ONETIME, "Annual", null, 0));
                    var holidayRule6 = new List<string> { "12/25" };
                    scheduleVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "Christmas", holidayRule6, schedule_type_t.SCHEDULE_TYPE_ANNUAL, "Annual", null, 0));
                    //clear the Scnames as it is new project - will be re-initialised from the Scheduler form tables
                    mainDoc.SystemData.SchNames.Clear();
                    
                }
                // Only the first directory under AREA is read; the save writes the same files to
                // every area, so any one holds the full set.
                string fileentrypath = Constants.LocalScheduleFilePath + @"\BIN\SYSTEM\AREA\";
                string directoryName = "";
                // The dock calendar is refreshed and textBox1 focused here because the early
                // returns below skip the same steps at the end of the method.
                _dockCalendar.UpdateDockCalendar();
                textBox1.Focus();
                try
                {
                    // With no AREA folder, or no area inside it, the method returns, leaving the
                    // view model holding only the cleared tables and any seeded holidays.
                    if (!Directory.Exists(fileentrypath))
                    {
                        return;
                    }

                    string[] directoryList = Directory.GetDirectories(fileentrypath);

                    if (directoryList.Length == 0)
                    {
                        scheduleVM = null;
                        return;
                    }

                    directoryName = directoryList[0] + @"\SCHEDULE";
                }
                catch (IOException ex)
                {
                    // A failed directory listing is logged and leaves directoryName empty, which
                    // the next check turns into a return.
                    ErrorHandler.ErrorMessage("Failed reading directories.", ErrorTypes.FileError,
                                              MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                }

                //nothing found to read exit gracefully
                if (directoryName == "")
                {
                    return;
                }

                // Fills the view model from the schedule folder; the merges below add to
                // DayScheduleCollection what this read does not place there directly.
                ReadSchedulerFiles.ReadScheduleFile(directoryName + @"\", scheduleVM, mainDoc);

                // Adds each daily assignment's schedule to DayScheduleCollection unless one with
                // the same Schedule_EventListID is already there, so IDs stay unique in the
                // collection.
                foreach (var _schedule in scheduleVM.DailyAssignmentTable)
                {
                    DaySheduleModel dailyschedule = _schedule;

                    DaySheduleModel query =
                        scheduleVM.DayScheduleCollection.Where<DaySheduleModel>(
                            ds => ds.Schedule_EventListID == dailyschedule.Schedule_EventListID).
                            FirstOrDefault();

                    if (query == null)
                    {
                        scheduleVM.DayScheduleCollection.Add(dailyschedule);
                    }
                }

                // Special assignments that carry a day schedule contribute it in the same way;
                // entries with a null schedule add nothing.
                foreach (var _schedule in scheduleVMSpecial)
                {
                    SpecialAssignItemModel assignmentSchedule = _schedule;
                    if (assignmentSchedule.SpecialDaySchedule != null)
                    {
                        DaySheduleModel queryDailyAssignmentSchedule =
                            scheduleVM.DayScheduleCollection.Where<DaySheduleModel>(
                                ds =>
                                ds.Schedule_EventListID == assignmentSchedule.SpecialDaySchedule.Schedule_EventListID).
                                FirstOrDefault();
                        if (queryDailyAssignmentSchedule == null)
                        {
                            scheduleVM.DayScheduleCollection.Add(assignmentSchedule.SpecialDaySchedule);
                        }
                    }
                }

                var auDayScheduleInfo = new Dictionary<byte, string>();
                // Schedule names come from SystemData.SchNames as read by ReadScheduleFile; the
                // empty dictionary created on the line above is replaced at once.
                auDayScheduleInfo = mainDoc.SystemData.SchNames; //moved this from inside the foreach loop below to outside
                string[] eventFiles = { String.Empty };
                try
                {
                    //For schedule list
                    eventFiles = Directory.GetFiles(directoryName + @"\", "*.BIN");
                    // Split to form a list
                    var listEvents = new List<string>();
                    listEvents.AddRange(eventFiles);
                }
                catch (IOException ex)
                {
                    ErrorHandler.ErrorMessage("Failed reading file list.", ErrorTypes.FileError,
                                              MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                }

                // Picks the day schedule event files: the folder name SCHEDULE is removed first so
                // "SCH" matches only in file names, and ASSIGN files are skipped.
                foreach (var file in eventFiles)
                {
                    string fileName = file.Replace("SCHEDULE", "");
                    //for daily schedule list
                    if (fileName.Contains("SCH") && !fileName.Contains("ASSIGN"))
                    {
                        EventListViewModel _eventList = new EventListViewModel();
                        _eventList = ReadSchedulerFiles.ReadAllEventlistFiles(file, mainDoc);

                        //read AU names file
                        //new code find SCHxx where xx is the dayschedule ID
                        ushort dayscheduleID = Convert.ToUInt16(fileName.Substring(fileName.IndexOf("SCH") + 3,2));
                        var dayscheduleName = "";
                        // Two decimal digits give at most 99, so the byte cast cannot truncate; an
                        // ID without a stored name gets an empty name.
                        if (auDayScheduleInfo.ContainsKey((byte)dayscheduleID))
                            dayscheduleName = auDayScheduleInfo[(byte)dayscheduleID];

                        DaySheduleModel _schedule = scheduleVM.DayScheduleCollection.
                            Where<DaySheduleModel>(ds => ds.Schedule_EventListID == dayscheduleID).
                            FirstOrDefault();

                        // A file becomes a new schedule only if no schedule with that ID was
                        // already found, so a schedule already read keeps its own event list.
                        if (_schedule == null)
                        {
                            scheduleVM.DayScheduleCollection.Add(new DaySheduleModel(
                                dayscheduleID, (byte)dayscheduleID, _eventList, dayscheduleName,
                                schedule_type_t.SCHEDULE_TYPE_NONE, 0, 0, new List<string>(),
                                new List<string>(), String.Empty, null, null));
                        }
                    }
                }

                //remove all lookup entries and start off empty
                mainDoc.Inputs.ClearLookupTable();

                //Special Day
                var auSpecialDayCollection = new List<SpecialDAY>();
                string specialDayFile = Path.Combine(directoryName + @"\", "SPDAY.BIN");
                // Without an SPDAY.BIN file the special day merge is skipped and the tables keep
                // what the reads above gave them.
                if (File.Exists(specialDayFile))
                {
                    try
                    {
                        using (Stream spDayFS = File.Open(specialDayFile, FileMode.Open))
                        {
                            var binformat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            // The binder restricts which types the formatter may create from this
                            // file; an unexpected type makes Deserialize throw and lands in the
                            // catch below.
                            binformat.Binder = new SpecialDayBinder();
                            auSpecialDayCollection = (List<SpecialDAY>)binformat.Deserialize(spDayFS);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error reading special day file.", ErrorTypes.FileError,
                                                  MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    }

                    foreach (var _specialDayItem in auSpecialDayCollection)
                    {
                        DaySheduleModel dailySchedule = null;

                        // Recurrence
                        if (_specialDayItem.SpecialDayEventlistID == -1)
                        {
                            SpecialAssignItemModel query = scheduleVMSpecial.Where<SpecialAssignItemModel>(
                                ds => ds.SpecialDayName == _specialDayItem.SpecialDayName).FirstOrDefault();
                            if (query == null)
                            {
                                scheduleVMSpecial.Add(new SpecialAssignItemModel(_specialDayItem.SpecialDayName,
                                                                              _specialDayItem.SpecialDayDate,
                                                                              _specialDayItem.SpecialDayRecurrence,
                                                                              _specialDayItem.SpecialDayRecurrenceDisp,
                                                                              dailySchedule, 0));
                            }
                        }
                        else
                        {
                            var queryResult = new List<SpecialAssignItemModel>();
                            // Collects existing special entries whose schedule has this item's
                            // event list ID; entries with a null schedule are skipped to avoid
                            // dereferencing it.
                            for (int i = 0; i < scheduleVMSpecial.Count; i++)
                            {
                                if (scheduleVMSpecial[i].SpecialDaySchedule != null &&
                                    scheduleVMSpecial[i].SpecialDaySchedule.Schedule_EventListID ==
                                    _specialDayItem.SpecialDayEventlistID)
                                {
                                    queryResult.Add(scheduleVMSpecial[i]);
                                }
                            }

                            // With no matching entry, the day schedule with that ID is found and
                            // one new entry is added if any of the item's dates is in its DateRun;
                            // the break stops at the first such date so one item adds at most one
                            // entry.
                            if (queryResult.Count == 0)
                            {
                                dailySchedule = scheduleVM.DayScheduleCollection.Where<DaySheduleModel>(
                                    ds => ds.Schedule_EventListID == _specialDayItem.SpecialDayEventlistID).
                                    FirstOrDefault();

                                foreach (string date in _specialDayItem.SpecialDayDate)
                                {
                                    if (dailySchedule != null && dailySchedule.DateRun.Contains(date))
                                    {
                                        scheduleVMSpecial.Add(new SpecialAssignItemModel(_specialDayItem.SpecialDayName,
                                                                                      _specialDayItem.SpecialDayDate,
                                                                                      _specialDayItem.
                                                                                          SpecialDayRecurrence,
                                                                                      _specialDayItem.
                                                                                          SpecialDayRecurrenceDisp,
                                                                                      dailySchedule, 0));
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // With matching entries, only those whose current date is in the
                                // item's date list take the item's name.
                                foreach (var spResult in queryResult)
                                {
                                    if (_specialDayItem.SpecialDayDate.Contains(spResult.CurrentSpecialDayDate))
                                    {
                                        spResult.SpecialDayName = _specialDayItem.SpecialDayName;
                                    }
                                }
                            }

                            // Sync Recurrence specialDay Name
                            for (int i = 0; i < scheduleVMSpecial.Count; i++)
                            {
                                if (scheduleVMSpecial[i].SpecialDayRecurrenceID != 0
                                    && scheduleVMSpecial[i].SpecialDayRecurrenceID == _specialDayItem.SpecialDayRecurrenceID)
                                {
                                    scheduleVMSpecial[i].SpecialDayName = _specialDayItem.SpecialDayName;
                                }
                            }
                        }
                    }
                }

                // sync DailyAssignmentTable with Day Schedule
                foreach (DaySheduleModel dailySheduleModel in scheduleVM.DailyAssignmentTable.ToList())
                {
                    for (int i = 0; i < 7; i++)
                    {
                        if (IsFlagSet(dailySheduleModel.DayScheduleWeeklyDate, i))
                        {
                            switch (i)
                            {
                                case 0:
                                    scheduleVM.SelectedSunSchedule = dailySheduleModel;
                                    break;
                                case 1:
                                    scheduleVM.SelectedMonSchedule = dailySheduleModel;
                                    break;
                                case 2:
                                    scheduleVM.SelectedTueSchedule = dailySheduleModel;
                                    break;
                                case 3:
                                    scheduleVM.SelectedWedSchedule = dailySheduleModel;
                                    break;
                                case 4:
                                    scheduleVM.SelectedThuSchedule = dailySheduleModel;
                                    break;
                                case 5:
                                    scheduleVM.SelectedFriSchedule = dailySheduleModel;
                                    break;
                                case 6:
                                    scheduleVM.SelectedSatSchedule = dailySheduleModel;
                                    break;
                            }
                        }
                    }
                }
                // Read Astro Day
                ReadSchedulerFiles.ReadAstroFile(Constants.LocalScheduleFilePath + @"\Bin\Local" + @"\", scheduleVM);
            }

            // The calendar pane is switched to hidden and back to visible only when it is on
            // screen; a hidden calendar is left alone.
            if (_calendarView.Visibility == Visibility.Visible)
            {
                _calendarView.Visibility = Visibility.Hidden;
                _calendarView.Visibility = Visibility.Visible;
            }
            
            _dockCalendar.UpdateDockCalendar();
            textBox1.Focus();
        }

        /// <summary>
        /// Tests bit pos of b; pos 3 tests mask 8, so a value of 10 (bits 1 and 3) gives true for
        /// pos 1 and 3 and false for the rest.
        /// </summary>
        private static bool IsFlagSet(uint b, int pos)
        {
            return ((b & (1 << pos)) != 0);
        }

        /// <summary>
        ///     Limits the special day file to the types it is expected to contain.
        /// </summary>
        private sealed class SpecialDayBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The type is resolved from its name and assembly as written in the file; a name
                // that does not resolve gives null and is rejected like a type outside the allowed
                // set.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type in special day file: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so SpecialDAY[] passes while an array
                // of a rejected type fails.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                // Generic arguments are checked before the assembly rules, so List<T> passes only
                // when T itself passes.
                if (type.IsGenericType && type.GetGenericArguments().Any(t => !IsAllowed(t)))
                    return false;
                // Types from the assembly that defines SpecialDAY are allowed without further
                // checks.
                if (type.Assembly == typeof(SpecialDAY).Assembly)
                    return true;
                // Outside that assembly only core library types can pass, and delegate types are
                // refused even there.
                if (type.Assembly != typeof(string).Assembly)
                    return false;
                if (typeof(Delegate).IsAssignableFrom(type))
                    return false;
                // Allows primitives, enums, string, decimal, DateTime, TimeSpan, Guid, Nullable<T>
                // and the generic collections; List<string> passes because string is allowed and
                // List<> is in System.Collections.Generic.
                return type.IsPrimitive
                       || type.IsEnum
                       || type == typeof(string)
                       || type == typeof(decimal)
                       || type == typeof(DateTime)
                       || type == typeof(TimeSpan)
                       || type == typeof(Guid)
                       || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                       || type.Namespace == "System.Collections.Generic";
            }
        }
        #endregion Load and Sort

        #region Mouse over

        /// <summary>
        /// Marks the special assignment tile as hovered; the tile's background itself is not
        /// changed here.
        /// </summary>
        private void DockTodaysScheduleMouseEnter(object sender, MouseEventArgs e)
        {
            b_mouseOver[0] = true;
        }

        private void DockTodaysScheduleMouseLeave(object sender, MouseEventArgs e)
        {
            // The backgrounds are reset only when the pointer has left all four tiles, so moving
            // directly between tiles causes no reset.
            b_mouseOver[0] = false;
            if (!b_mouseOver[0] && !b_mouseOver[1] && !b_mouseOver[2] && !b_mouseOver[3])
            {
                MouseOverReset();
            }
        }

        /// <summary>
        /// Marks the calendar tile as hovered.
        /// </summary>
        private void DockCalendarMouseEnter(object sender, MouseEventArgs e)
        {
            b_mouseOver[1] = true;
        }

        private void DockCalendarMouseLeave(object sender, MouseEventArgs e)
        {
            b_mouseOver[1] = false;
            if (!b_mouseOver[0] && !b_mouseOver[1] && !b_mouseOver[2] && !b_mouseOver[3])
            {
                MouseOverReset();
            }
        }

        /// <summary>
        /// Marks the daily assignment tile as hovered.
        /// </summary>
        private void DockScheduleAssignmentMouseEnter(object sender, MouseEventArgs e)
        {
            b_mouseOver[2] = true;
        }

        private void DockScheduleAssignmentMouseLeave(object sender, MouseEventArgs e)
        {
            b_mouseOver[2] = false;
            if (!b_mouseOver[0] && !b_mouseOver[1] && !b_mouseOver[2] && !b_mouseOver[3])
            {
                MouseOverReset();
            }
        }

        /// <summary>
        /// Marks the schedule creator tile as hovered.
        /// </summary>
        private void DockScheduleCreatorMouseEnter(object sender, MouseEventArgs e)
        {
            b_mouseOver[3] = true;
        }

        private void DockScheduleCreatorMouseLeave(object sender, MouseEventArgs e)
        {
            b_mouseOver[3] = false;
            if (!b_mouseOver[0] && !b_mouseOver[1] && !b_mouseOver[2] && !b_mouseOver[3])
            {
                MouseOverReset();
            }
        }

        /// <summary>
        /// Clears the hover highlight by setting the dock1, dock2 and dock3 backgrounds to
        /// transparent.
        /// </summary>
        private void MouseOverReset()
        {
            dock1.Background = Brushes.Transparent;
            dock2.Background = Brushes.Transparent;
            dock3.Background = Brushes.Transparent;
         
        }
        #endregion Mouse over

        #region Drag Event
        private void GridMousedown(object sender, MouseButtonEventArgs e)
        {
            int columnId = Grid.GetColumn(e.Source as UIElement);
        }
        #endregion Drag Event

        #region Animation
        /// <summary>
        ///     Dispatcher timer tick.
        /// </summary>
        private void MyTimerTick(object sender, EventArgs e)
        {
            // Fades the previous pane out in 0.1 steps, snapping to 0 once it drops to 0.1 or
            // below; from 1.0 that takes about nine ticks, roughly 90 ms at the 10 ms interval.
            if (lgviewerControls[i_previousShow].Opacity >= 0.1)
            {
                lgviewerControls[i_previousShow].Opacity -= 0.1;
                if (lgviewerControls[i_previousShow].Opacity <= 0.1)
                    lgviewerControls[i_previousShow].Opacity = 0;
                if (lgviewerControls[i_previousShow].Opacity <= 0)
                    _myTimer.Stop();
            }
            // Fades the current pane in by 0.1 per tick while it is at 0.9 or below; the timer is
            // stopped when either the outgoing pane reaches 0 or the incoming one reaches 1.
            if (lgviewerControls[i_currentShow].Opacity <= 0.9)
            {
                lgviewerControls[i_currentShow].Opacity += 0.1;
                if (lgviewerControls[i_currentShow].Opacity >= 1)
                    _myTimer.Stop();
            }
        }
        #endregion Animation
    }
}
