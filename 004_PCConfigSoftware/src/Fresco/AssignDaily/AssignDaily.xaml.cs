/*
 * Lets the user give each weekday (index 0 Sunday to 6 Saturday) a schedule through seven
 * drop-downs. It keeps each chosen DaySheduleModel's weekday bitmask, DateRun day-name text,
 * schedule type and entry in the view model's DailyAssignmentTable in step with those choices.
 * Clicking a day's button or rectangle goes through WeekdayClicked, which records the day,
 * captures its current schedule into the single prevAssScheduleModelInstance field shared by all
 * seven days, and moves the highlight. Changing a drop-down then runs SetItemSource, which strips
 * that weekday from the captured schedule before giving it to the new one, and marks the document
 * dirty. Clicking a day's image runs UnsetFlag and then clears the drop-down, which fires the
 * selection handler again with a null selection.
 */
using Fresco.Utils;
using Fresco.Utils.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Linq;
using System.Windows.Input;

namespace Fresco.AssignDaily
{
    /// <summary>
    /// Interaction logic for AssignDaily.xaml
    /// </summary>    
    public partial class AssignDaily : UserControl   
    {
        /// <summary>
        /// Index of the day whose drop-down and rectangle SetRec last highlighted. It starts at 0,
        /// so Sunday counts as highlighted before any click: the first click on another day makes
        /// UnSetRec restyle Sunday, while a first click on Sunday skips UnSetRec.
        /// </summary>
        int i_currentDisRec;
        /// <summary>
        /// Schedule that was shown in a day's drop-down when that day was clicked or its selection
        /// last changed. SetItemSource
        /// takes the day off this schedule before giving it to the newly picked one, so it must be
        /// captured before the selection changes.
        /// </summary>
        private DaySheduleModel prevAssScheduleModelInstance;
        /// <summary>
        /// Owner document whose Dirty flag every drop-down selection handler sets after
        /// SetItemSource has run.
        /// </summary>
        private MainDocumentClass mainDocument_Daily;

        /// <summary>
        /// The seven day drop-downs, in Sunday-to-Saturday order, so a list index equals both the
        /// weekday index and the bit position in DayScheduleWeeklyDate. Every method that indexes
        /// it expects a value from 0 to 6.
        /// </summary>
        private List<Control> controls = new List<Control>();

        /// <summary>
        /// Last day picked by WeekdayClicked, or -1 before any pick; Refresh does nothing while it
        /// is -1. Nothing in this class sets it back to -1.
        /// </summary>
        private int selectedDay = -1;
        
        ///<summary>
        /// AssignDaily
        ///</summary>
        public AssignDaily(MainDocumentClass mainDocument)
        {
            mainDocument_Daily = mainDocument;            

            this.InitializeComponent();            

            // InitializeComponent must run first because it creates these named drop-downs. The
            // add order fixes index 0 as Sunday through 6 as Saturday, which all the handlers rely
            // on.
            this.controls.Add(this.suncom);
            this.controls.Add(this.moncom);
            this.controls.Add(this.tuecom);
            this.controls.Add(this.wedcom);
            this.controls.Add(this.thucom);
            this.controls.Add(this.fricom);
            this.controls.Add(this.satcom);
        }        


        /// <summary>
        /// Runs when a day's drop-down selection changes. First it takes this weekday away from the
        /// schedule captured at the last click or selection change: it clears the bit, drops the
        /// day name and sets the
        /// type to NONE if no days remain. Then it gives the weekday to the newly selected
        /// schedule. A null selection only does the first part.
        /// </summary>
        private void SetItemSource(int weekdayIndex)
        {
            var ctrl = (ComboBox)this.controls[weekdayIndex];
            if (null != ctrl)
            {
                // If DataContext is null, neither the strip step nor the assign step runs, but the
                // capture below is still replaced and ExecuteMethod is still raised.
                ScheduleViewModel m = (ScheduleViewModel)this.DataContext;                
                // Read after the change, so this is the newly chosen schedule. It is null when the
                // drop-down was cleared, as the image handlers do.
                DaySheduleModel scheduleModelInstance = (DaySheduleModel)ctrl.SelectedItem;

                // The strip step needs a captured schedule. After a null selection the capture
                // becomes null, so a new pick on that day strips nothing unless the day is clicked
                // first.
                if ((null != m) && (null != prevAssScheduleModelInstance))
                {
                    // The captured schedule is taken out of the table while it is edited. Only the
                    // weekly branch below puts it back, and only if some day bit remains.
                    var prevItem = m.DailyAssignmentTable.FirstOrDefault(i => i.Schedule_EventListID == prevAssScheduleModelInstance.Schedule_EventListID);
                    if (null != prevItem)
                    {
                        m.DailyAssignmentTable.Remove(prevAssScheduleModelInstance);                        
                    }

                    // Clears this weekday's bit. For Wednesday (index 3) flag is 8, so a mask of
                    // 10 (Monday and Wednesday) becomes 10 & ~8 = 2 (Monday only).
                    int flag = 1 << weekdayIndex;
                    int val = (int)prevAssScheduleModelInstance.DayScheduleWeeklyDate;
                    val &= ~flag;                   
                    prevAssScheduleModelInstance.DayScheduleWeeklyDate = (uint)val;

                    // Only a weekly schedule has its DateRun trimmed and is put back in the table.
                    // Any other type leaves this block with its bit cleared and its table entry
                    // removed.
                    if (prevAssScheduleModelInstance.DaySchedule_id_schedule_type == schedule_type_t.SCHEDULE_TYPE_WEEKLY)
                    {
                        // flag holds just this weekday's bit, so only i == weekdayIndex matches.
                        // That one day name, with its leading space and trailing period and space,
                        // is removed from DateRun.
                        for (byte i = 0; i < 7; i++)
                        {
                            if (IsFlagSet((uint)flag, i))
                            {
                                if (i == 0)
                                {
                                    if (prevAssScheduleModelInstance.DateRun.Contains(" Sunday. "))
                                    {
                                        prevAssScheduleModelInstance.DateRun = prevAssScheduleModelInstance.DateRun.Replace(" Sunday. ", "");
                                        break;
                                    }
                                }

                                if (i == 1)
                                {
                                    if (prevAssScheduleModelInstance.DateRun.Contains(" Monday. "))
                                    {
                                        prevAssScheduleModelInstance.DateRun = prevAssScheduleModelInstance.DateRun.Replace(" Monday. ", "");
                                        break;
                                    }
                                }

                                if (i == 2)
                                {
                                    if (prevAssScheduleModelInstance.DateRun.Contains(" Tuesday. "))
                                    {
                                        prevAssScheduleModelInstance.DateRun = prevAssScheduleModelInstance.DateRun.Replace(" Tuesday. ", "");
                                        break;
                                    }
                                }

                                if (i == 3)
                                {
                                    if (prevAssScheduleModelInstance.DateRun.Contains(" Wednesday. "))
                                    {
                                        prevAssScheduleModelInstance.DateRun = prevAssScheduleModelInstance.DateRun.Replace(" Wednesday. ", "");
                                        break;
                                    }
                                }

                                if (i == 4)
                                {
                                    if (prevAssScheduleModelInstance.DateRun.Contains(" Thursday. "))
                                    {
                                        prevAssScheduleModelInstance.DateRun = prevAssScheduleModelInstance.DateRun.Replace(" Thursday. ", "");
                                        break;
                                    }
                                }

                                if (i == 5)
                                {
                                    if (prevAssScheduleModelInstance.DateRun.Contains(" Friday. "))
                                    {
                                        prevAssScheduleModelInstance.DateRun = prevAssScheduleModelInstance.DateRun.Replace(" Friday. ", "");
                                        break;
                                    }
                                }

                                if (i == 6)
                                {
                                    if (prevAssScheduleModelInstance.DateRun.Contains(" Saturday. "))
                                    {
                                        prevAssScheduleModelInstance.DateRun = prevAssScheduleModelInstance.DateRun.Replace(" Saturday. ", "");
                                        break;
                                    }
                                }
                            }
                        }

                        // A schedule with no days left becomes type NONE and stays out of the
                        // table. Otherwise it goes back in with its reduced mask.
                        if (prevAssScheduleModelInstance.DayScheduleWeeklyDate == 0)
                        {
                            prevAssScheduleModelInstance.DaySchedule_id_schedule_type = schedule_type_t.SCHEDULE_TYPE_NONE;
                        }
                        else
                        {
                            m.DailyAssignmentTable.Add(prevAssScheduleModelInstance);
                        }
                        
                        // ExecuteMethod is raised here and again at the end of the method, so for
                        // a weekly capture its handlers run twice per change.
                        this.RefreshSmCalendar();
                    }                    
                }

                // Assign step: if an entry with the same Schedule_EventListID is in the table, the
                // schedule is removed first and added back at the end. Its type is set to WEEKLY
                // whatever it was before.
                if (scheduleModelInstance != null && (null != m))
                {                    
                    var item = m.DailyAssignmentTable.FirstOrDefault(i => i.Schedule_EventListID == scheduleModelInstance.Schedule_EventListID);
                    if (null != item)
                    {
                        m.DailyAssignmentTable.Remove(scheduleModelInstance);   
                    }
                    scheduleModelInstance.DaySchedule_id_schedule_type = schedule_type_t.SCHEDULE_TYPE_WEEKLY;
                    // Sets this weekday's bit. A mask of 2 (Monday) given Wednesday (index 3)
                    // becomes 2 | 8 = 10.
                    int flag = 1 << weekdayIndex;
                    int val = (int)scheduleModelInstance.DayScheduleWeeklyDate;
                    val |= flag;
                    scheduleModelInstance.DayScheduleWeeklyDate = (uint)val;

                    // When the schedule carries an event-list view model, its collection becomes
                    // the event list shown for the day. Otherwise the shown list is left as it
                    // was.
                    if (null != scheduleModelInstance.ScheduleEventListViewModel)
                    {
                        var vm = scheduleModelInstance.ScheduleEventListViewModel;
                        m.DailyAssignSelectedEventList = scheduleModelInstance.ScheduleEventListViewModel.EventListCollection;
                        
                    }

                    // Appends the first set day whose name is missing from DateRun, then stops.
                    // With mask 10 and DateRun " Monday. ", Monday is found and skipped, Wednesday
                    // is missing, so " Wednesday. " is appended. Names therefore appear in the
                    // order days were given, not in weekday order.
                    for (byte i = 0; i < 7; i++)
                    {
                        if (IsFlagSet(scheduleModelInstance.DayScheduleWeeklyDate, i))
                        {
                            if (i == 0)
                            {
                                if (!scheduleModelInstance.DateRun.Contains(" Sunday. "))
                                {
                                    scheduleModelInstance.DateRun += " Sunday. ";
                                    break;
                                }
                            }

                            if (i == 1)
                            {
                                if (!scheduleModelInstance.DateRun.Contains(" Monday. "))
                                {
                                    scheduleModelInstance.DateRun += " Monday. ";
                                    break;
                                }
                            }

                            if (i == 2)
                            {
                                if (!scheduleModelInstance.DateRun.Contains(" Tuesday. "))
                                {
                                    scheduleModelInstance.DateRun += " Tuesday. ";
                                    break;
                                }
                            }

                            if (i == 3)
                            {
                                if (!scheduleModelInstance.DateRun.Contains(" Wednesday. "))
                                {
                                    scheduleModelInstance.DateRun += " Wednesday. ";
                                    break;
                                }
                            }

                            if (i == 4)
                            {
                                if (!scheduleModelInstance.DateRun.Contains(" Thursday. "))
                                {
                                    scheduleModelInstance.DateRun += " Thursday. ";
                                    break;
                                }
                            }

                            if (i == 5)
                            {
                                if (!scheduleModelInstance.DateRun.Contains(" Friday. "))
                                {
                                    scheduleModelInstance.DateRun += " Friday. ";
                                    break;
                                }
                            }

                            if (i == 6)
                            {
                                if (!scheduleModelInstance.DateRun.Contains(" Saturday. "))
                                {
                                    scheduleModelInstance.DateRun += " Saturday. ";
                                    break;
                                }
                            }
                        }
                    }

                    // Added whether or not it was in the table before, so a schedule picked on any
                    // day has an entry after this step.
                    m.DailyAssignmentTable.Add(scheduleModelInstance);
                }
                // The new selection becomes the schedule to strip on the next change.
                prevAssScheduleModelInstance = scheduleModelInstance;
                // Raised even when neither step ran, for example with a null DataContext or a null
                // selection and no capture.
                RefreshSmCalendar();                        
            }
        }        

        /// <summary>
        /// Tests bit pos of b, with bit 0 as Sunday. IsFlagSet(10, 3) is true and IsFlagSet(10, 2)
        /// is false; callers pass pos from 0 to 6.
        /// </summary>
        public static bool IsFlagSet(uint b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        /// <summary>
        /// Raised through RefreshSmCalendar after the day bits change, so attached handlers can
        /// react to the new assignment.
        /// </summary>
        public event EventHandler ExecuteMethod;
        /// <summary>
        /// Invokes the attached handlers with this control as sender and empty arguments; does
        /// nothing when none are attached.
        /// </summary>
        protected virtual void OnExecuteMethod()
        {
            if (ExecuteMethod != null)
                ExecuteMethod(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only raises ExecuteMethod. The class calls it after changing day bits, and it is public
        /// so other code can raise the same notification.
        /// </summary>
        public void RefreshSmCalendar()
        {
            OnExecuteMethod();
        }
        

        /// <summary>
        /// Runs on a day click before any drop-down change. It captures that day's current schedule
        /// as prevAssScheduleModelInstance, so a later selection change can strip the day from it,
        /// and shows its event list. If the day has no schedule, the shown list is cleared but the
        /// capture keeps its earlier value, which may belong to another day.
        /// </summary>
        private void SetClickedSource(int weekdayIndex)
        {
            ScheduleViewModel m = (ScheduleViewModel)this.DataContext;
            if (null != m)
            {
                ComboBox ctrl = (ComboBox)this.controls[weekdayIndex];
                if (ctrl != null)
                {
                    DaySheduleModel eventListModelInstance = (DaySheduleModel)ctrl.SelectedItem;
                    if (null != eventListModelInstance)
                    {
                        prevAssScheduleModelInstance = eventListModelInstance;
                        if (null != eventListModelInstance.ScheduleEventListViewModel)
                        {
                            var vm = eventListModelInstance.ScheduleEventListViewModel;
                            m.DailyAssignSelectedEventList = eventListModelInstance.ScheduleEventListViewModel.EventListCollection;
                            
                        }

                    }
                    else
                    {
                        m.DailyAssignSelectedEventList = null;
                    }
                }
            }
        }


        /// <summary>
        /// Runs from a day's image before the drop-down is cleared. It takes the weekday away from
        /// the schedule that drop-down shows now, using the same bit and end rules as the strip
        /// step of SetItemSource, but without needing a prior click. It does nothing when the
        /// drop-down is empty or there is no view model.
        /// </summary>
        private void UnsetFlag(int weekdayIndex)
        {
            ComboBox ctrl = (ComboBox)this.controls[weekdayIndex];
            ScheduleViewModel m = (ScheduleViewModel)this.DataContext;               
            DaySheduleModel scheduleModelInstance = (DaySheduleModel)ctrl.SelectedItem;

            if (scheduleModelInstance != null && (null != m))
            {
                var item = m.DailyAssignmentTable.FirstOrDefault(i => i.Schedule_EventListID == scheduleModelInstance.Schedule_EventListID);
                // The shown event list is cleared only when the schedule was found in the table.
                if (null != item)
                {
                    m.DailyAssignmentTable.Remove(scheduleModelInstance);
                    m.DailyAssignSelectedEventList = null;
                }                
                                
                // Clears the weekday's bit. For example, index 5 (Friday, flag 32) takes a mask of
                // 34 to 2.
                int flag = 1 << weekdayIndex;
                int val = (int)scheduleModelInstance.DayScheduleWeeklyDate;
                val &= ~flag;
                scheduleModelInstance.DayScheduleWeeklyDate = (uint)val;

                if (scheduleModelInstance.DaySchedule_id_schedule_type == schedule_type_t.SCHEDULE_TYPE_WEEKLY)
                {
                    // Unlike SetItemSource, this loop looks at days whose bit is clear: it removes
                    // the first such day name still in DateRun and then stops. With mask 2 after
                    // Wednesday was cleared, Sunday and Tuesday are not in the text and Monday's
                    // bit is set, so " Wednesday. " is the name removed.
                    for (byte i = 0; i < 7; i++)
                    {
                        if (!IsFlagSet(scheduleModelInstance.DayScheduleWeeklyDate, i))
                        {
                            if (i == 0)
                            {
                                if (scheduleModelInstance.DateRun.Contains(" Sunday. "))
                                {
                                    scheduleModelInstance.DateRun = scheduleModelInstance.DateRun.Replace(" Sunday. ", "");
                                    break;
                                }
                            }

                            if (i == 1)
                            {
                                if (scheduleModelInstance.DateRun.Contains(" Monday. "))
                                {
                                    scheduleModelInstance.DateRun = scheduleModelInstance.DateRun.Replace(" Monday. ", "");
                                    break;
                                }
                            }

                            if (i == 2)
                            {
                                if (scheduleModelInstance.DateRun.Contains(" Tuesday. "))
                                {
                                    scheduleModelInstance.DateRun = scheduleModelInstance.DateRun.Replace(" Tuesday. ", "");
                                    break;
                                }
                            }

                            if (i == 3)
                            {
                                if (scheduleModelInstance.DateRun.Contains(" Wednesday. "))
                                {
                                    scheduleModelInstance.DateRun = scheduleModelInstance.DateRun.Replace(" Wednesday. ", "");
                                    break;
                                }
                            }

                            if (i == 4)
                            {
                                if (scheduleModelInstance.DateRun.Contains(" Thursday. "))
                                {
                                    scheduleModelInstance.DateRun = scheduleModelInstance.DateRun.Replace(" Thursday. ", "");
                                    break;
                                }
                            }

                            if (i == 5)
                            {
                                if (scheduleModelInstance.DateRun.Contains(" Friday. "))
                                {
                                    scheduleModelInstance.DateRun = scheduleModelInstance.DateRun.Replace(" Friday. ", "");
                                    break;
                                }
                            }

                            if (i == 6)
                            {
                                if (scheduleModelInstance.DateRun.Contains(" Saturday. "))
                                {
                                    scheduleModelInstance.DateRun = scheduleModelInstance.DateRun.Replace(" Saturday. ", "");
                                    break;
                                }
                            }
                        }
                    }

                    // Same end rule as in SetItemSource: no days left means type NONE and no table
                    // entry. Otherwise the schedule is added back, even if it was not in the table
                    // before.
                    if (scheduleModelInstance.DayScheduleWeeklyDate == 0)
                    {
                        scheduleModelInstance.DaySchedule_id_schedule_type = schedule_type_t.SCHEDULE_TYPE_NONE;                        
                    }
                    else
                    {
                        m.DailyAssignmentTable.Add(scheduleModelInstance);
                    }
                    this.RefreshSmCalendar();
                }
            }            
        }


        /// <summary>
        /// Re-applies the event list's view each time the control becomes visible; becoming hidden
        /// does nothing.
        /// </summary>
        private void ScheduleAssignmentwindow_IsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                this.Refresh();
            }
        }


        /// <summary>
        /// Day buttons map to weekday indices 1 (Monday) through 6 (Saturday) and 0 (Sunday),
        /// matching the order of the controls list.
        /// </summary>
        private void MonButtonEventHandler(object sender, RoutedEventArgs e)
        {
            this.WeekdayClicked(1);
            
        }


        private void TueButtonEventHandler(object sender, RoutedEventArgs e)
        {
            this.WeekdayClicked(2);
        }


        private void WedButtonEventHandler(object sender, RoutedEventArgs e)
        {
            this.WeekdayClicked(3);
        }


        private void ThuButtonEventHandler(object sender, RoutedEventArgs e)
        {
            this.WeekdayClicked(4);
        }


        private void FriButtonEventHandler(object sender, RoutedEventArgs e)
        {
            this.WeekdayClicked(5);
        }


        private void SatButtonEventHandler(object sender, RoutedEventArgs e)
        {
            this.WeekdayClicked(6);
        }


        private void SunButtonEventHandler(object sender, RoutedEventArgs e)
        {
            this.WeekdayClicked(0);
        }


        /// <summary>
        /// Ignores indices outside 0 to 6. The order matters: selectedDay is set for Refresh, then
        /// the day's schedule is captured, then the highlight moves.
        /// </summary>
        private void WeekdayClicked(int day)
        {
            if (day >= 0 && day <= 6)
            {
                this.selectedDay = day;
                this.SetClickedSource(day);
                SetRec(day);
            }
        }

        /// <summary>
        /// Refreshes the default collection view over dailyEventList's items so its sorting,
        /// filtering or grouping is applied again. It is skipped until a day has been clicked, and
        /// when no view is returned.
        /// </summary>
        public void Refresh()
        {
            if (selectedDay >= 0)
            {
                // This forces the event list to refresh
                ICollectionView colView = CollectionViewSource.GetDefaultView(dailyEventList.ItemsSource);

                if (colView != null)
                {
                    colView.Refresh();
                }
            }
        }

        /// <summary>
        /// Highlights the clicked day. Its drop-down gets a tinted background and border, the
        /// previously highlighted day is restored by UnSetRec, and the day's rectangle gets a black
        /// overlay with alpha 88 instead of UnSetRec's 136, so it looks lighter.
        /// </summary>
        private void SetRec(int _weekdayindex)
        {
            ComboBox ctrl = (ComboBox)this.controls[_weekdayindex];
            ctrl.Background = new SolidColorBrush(Color.FromArgb(87, 176, 196, 222));
            ctrl.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 177, 230, 255));

            // The new drop-down is styled before UnSetRec runs. This works because UnSetRec reads
            // the old index from i_currentDisRec before it is overwritten. Clicking the same day
            // again skips UnSetRec.
            if (i_currentDisRec != _weekdayindex)
            {
                UnSetRec();
                i_currentDisRec = _weekdayindex;
            }

            switch (i_currentDisRec)
            {

                case 1:
                    monRec.Fill = new SolidColorBrush(Color.FromArgb(88, 0, 0, 0));
                    break;
                case 2:
                    tueRec.Fill = new SolidColorBrush(Color.FromArgb(88, 0, 0, 0));
                    break;
                case 3:
                    wedRec.Fill = new SolidColorBrush(Color.FromArgb(88, 0, 0, 0));
                    break;
                case 4:
                    thuRec.Fill = new SolidColorBrush(Color.FromArgb(88, 0, 0, 0));
                    break;
                case 5:
                    friRec.Fill = new SolidColorBrush(Color.FromArgb(88, 0, 0, 0));
                    break;
                case 6:
                    satRec.Fill = new SolidColorBrush(Color.FromArgb(88, 0, 0, 0));
                    break;
                case 0:
                    sunRec.Fill = new SolidColorBrush(Color.FromArgb(88, 0, 0, 0));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the day in i_currentDisRec to its unselected look: a fixed translucent
        /// background, its border reset by ClearValue to whatever the style or default gives, and
        /// the darker alpha-136 overlay on its rectangle.
        /// </summary>
        private void UnSetRec()
        {
            ComboBox ctrl = (ComboBox)this.controls[i_currentDisRec];
            ctrl.Background = new SolidColorBrush(Color.FromArgb(120, 119, 119, 119));
            ctrl.ClearValue(Control.BorderBrushProperty);
            switch (i_currentDisRec)
            {

                case 1:
                    monRec.Fill = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0));
                    break;
                case 2:
                    tueRec.Fill = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0));
                    break;
                case 3:
                    wedRec.Fill = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0));
                    break;
                case 4:
                    thuRec.Fill = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0));
                    break;
                case 5:
                    friRec.Fill = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0));
                    break;
                case 6:
                    satRec.Fill = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0));
                    break;
                case 0:
                    sunRec.Fill = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Images 1 to 6 stand for Monday to Saturday and Image7 for Sunday. The day is first
        /// removed from its schedule. Clearing a drop-down that had a selection then fires its
        /// SelectionChanged, so SetItemSource runs with a null selection and the document is marked
        /// dirty.
        /// </summary>
        private void Image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnsetFlag(1);
            this.moncom.SelectedItem = null;
        }

        private void Image2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnsetFlag(2);
            this.tuecom.SelectedItem = null;
        }

        private void Image3_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnsetFlag(3);
            this.wedcom.SelectedItem = null;
        }

        private void Image4_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnsetFlag(4);
            this.thucom.SelectedItem = null;
        }

        private void Image5_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnsetFlag(5);
            this.fricom.SelectedItem = null;
        }

        private void Image6_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnsetFlag(6);
            this.satcom.SelectedItem = null;
        }

        private void Image7_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnsetFlag(0);
            this.suncom.SelectedItem = null;
        }

        /// <summary>
        /// Every change to a drop-down's selection, including one made in code, runs SetItemSource
        /// for its weekday and then marks the document dirty.
        /// </summary>
        private void moncom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetItemSource(1);
            mainDocument_Daily.Dirty = true;
        }

        private void tuecom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetItemSource(2);
            mainDocument_Daily.Dirty = true;
        }

        private void wedcom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetItemSource(3);
            mainDocument_Daily.Dirty = true;
        }

        private void thucom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetItemSource(4);
            mainDocument_Daily.Dirty = true;
        }

        private void fricom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetItemSource(5);
            mainDocument_Daily.Dirty = true;
        }

        private void satcom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetItemSource(6);
            mainDocument_Daily.Dirty = true;
        }

        private void suncom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetItemSource(0);
            mainDocument_Daily.Dirty = true;
        }

        /// <summary>
        /// Opens the settings dialog with OK and Cancel buttons; its result is not used here.
        /// </summary>
        private void HolidayAssignGear_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Fresco.Utils.SettingsDlg.SettingsDlg.Show("Time and Location ", " ", MessageBoxButton.OKCancel);
        }

        /// <summary>
        /// Marks the left-button press as handled in the tunnelling preview phase. As a result, the
        /// event list's own mouse-down handling does not run and clicks cannot change its
        /// selection.
        /// </summary>
        private void dailyEventList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Clicking a day's rectangle does the same as clicking its button.
        /// </summary>
        private void monRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeekdayClicked(1);
        }

        private void tueRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeekdayClicked(2);
        }

        private void wedRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeekdayClicked(3);
        }

        private void thuRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeekdayClicked(4);
        }

        private void friRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeekdayClicked(5);
        }

        private void satRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeekdayClicked(6);
        }

        private void sunRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeekdayClicked(0);
        }
        
    }
}
