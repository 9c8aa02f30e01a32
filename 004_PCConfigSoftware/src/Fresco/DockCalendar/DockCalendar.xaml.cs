/*
 * Builds a six-week grid of Day items for data binding and tags each day of the shown month with a
 * schedule type taken from the ScheduleViewModel on datacontextGrid. BuildCalendar clears and
 * refills Days, so each call discards the previous items; the constructor and UpdateDockCalendar
 * both call it with today's date. Each Day's PropertyChanged is hooked so that a change to its
 * Notes is raised again as DayChanged. Schedule types are checked in a fixed order: a one-time
 * full date first, then any full-date match, then a yearly month/day, then a weekly bitmask.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Fresco.Utils;
using System.Collections;
using System.Text.RegularExpressions;
using Fresco.Utils.ViewModel;
using Fresco.Calendar;

namespace Fresco.DockCalendar
{
    /// <summary>
    /// Interaction logic for DockCalendar.xaml
    /// </summary>
    public partial class DockCalendar
    {
        #region Properties

        /// <summary>
        /// Refilled by BuildCalendar; after each build it holds 42 items, with Sunday first.
        /// </summary>
        public ObservableCollection<Day> Days { get; set; }
        /// <summary>
        /// Column headers in Sunday-first order, matching the first cell, which BuildCalendar moves
        /// back to a Sunday.
        /// </summary>
        public ObservableCollection<string> DayNames { get; set; }
        public DateTime CurrentDate
        {
            get => (DateTime)GetValue(CurrentDateProperty);
            set => SetValue(CurrentDateProperty, value);
        }

        #endregion
        #region Events
        public event EventHandler<DayChangedEventArgs> DayChanged;
        #endregion
        #region Data

        /// <summary>
        /// First day of the month last given to BuildCalendar; only cells in this month get
        /// schedule types.
        /// </summary>
        DateTime curMonthYear;

        #endregion

        public DockCalendar()
        {
            InitializeComponent();

            // The control binds to its own Days and DayNames; the view model is read separately
            // from datacontextGrid.
            DataContext = this;

            CurrentDate = DateTime.Today;
            DayNames = new ObservableCollection<string> { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
            Days = new ObservableCollection<Day>();

            BuildCalendar(DateTime.Today);
        }
        public void UpdateDockCalendar()
        {
            BuildCalendar(DateTime.Today);
        }
        /// <summary>
        /// Refills Days with 42 cells, six weeks of seven days, starting on the Sunday on or before
        /// the first of targetDate's month. Cells outside that month have IsTargetMonth false and
        /// no schedule type.
        /// </summary>
        public void BuildCalendar(DateTime targetDate)
        {
            Days.Clear();

            DateTime startDate = new DateTime(targetDate.Year, targetDate.Month, 1);
            curMonthYear = startDate;
            int dayOfWeek = DayOfWeekNumber(startDate.DayOfWeek);
            if (dayOfWeek != 0)
            {
                // Sunday is 0, so a month whose first day is a Wednesday (3) starts the grid three
                // days earlier, on the preceding Sunday.
                startDate = startDate.AddDays(-dayOfWeek);
            }

            // If this DataContext is null, the loop below adds every cell without a schedule type.
            ScheduleViewModel vm = (ScheduleViewModel)datacontextGrid.DataContext;

            for (int i = 1; i <= 42; i++)
            {

                Day day = new Day
                {
                    Date = startDate,
                    Enabled = true,

                    IsTargetMonth = (targetDate.Month == startDate.Month)
                };
                // Lets a later edit to this day's Notes surface as DayChanged.
                day.PropertyChanged += Day_Changed;

                // Both values fall at midnight, so this comparison matches on the date alone.
                day.IsToday = (startDate == DateTime.Today);

                // Sunday is 0 and Saturday is 6; this number is the bit position tested in the
                // weekly mask.
                int dayNumber = (int)day.Date.DayOfWeek;
                int dayDay = day.Date.Day;
                int dayMonth = day.Date.Month;
                int dayYear = day.Date.Year;
                // Once set, every later search for this cell stops.
                bool daFlag = false;

                if (dayMonth == curMonthYear.Month)
                {
                    if (vm != null)
                    {

                        // First pass: only "Onetime" entries with an M/D/YYYY date matching this
                        // cell. For example, "3/15/2024" splits into 3, 15 and 2024 and matches
                        // March 15, 2024. Running this pass first lets a one-time date win over an
                        // annual entry that appears earlier in the table.
                        for (int j = 0; j < vm.SpecialAssignmentTable.Count && !daFlag; j++ )
                        {
                            DaySheduleModel sscTemp = vm.SpecialAssignmentTable[j].SpecialDaySchedule;
                            if (sscTemp != null && sscTemp.DayScheduleOnetimeDate != null)
                            {
                                foreach (string date in vm.SpecialAssignmentTable[j].SpecialDayDate)
                                {
                                    if (Regex.Matches(date, "/").Count == 2)
                                    {
                                        string[] words = date.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        // The checks short-circuit, so Convert.ToInt32 runs only
                                        // on non-empty parts and stops at the first part that
                                        // differs; a non-numeric part that is reached throws
                                        // FormatException.
                                        if (words.Length == 3 && words[0] != "" && words[1] != "" && words[2] != "" && dayMonth == Convert.ToInt32(words[0]) && dayDay == Convert.ToInt32(words[1]) && dayYear == Convert.ToInt32(words[2]) && vm.SpecialAssignmentTable[j].SpecialDayRecurrenceDisp == "Onetime")
                                        {
                                            day.ScheduleTypeConvert = 1;
                                            daFlag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Second pass: any full-date match. "Onetime" gives type 1 and "Annual"
                        // gives 2. Any other recurrence still sets daFlag, which leaves the type
                        // unchanged and skips the later passes.
                        if (daFlag == false)
                        {
                            for (int j = 0; j < vm.SpecialAssignmentTable.Count && !daFlag; j++)
                            {
                                DaySheduleModel sscTemp = vm.SpecialAssignmentTable[j].SpecialDaySchedule;
                                if (sscTemp != null && sscTemp.DayScheduleOnetimeDate != null)
                                {
                                    foreach (string date in vm.SpecialAssignmentTable[j].SpecialDayDate)
                                    {
                                        if (Regex.Matches(date, "/").Count == 2)
                                        {
                                            string[] words = date.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                            if (words.Length == 3 && words[0] != "" && words[1] != "" && words[2] != "" && dayMonth == Convert.ToInt32(words[0]) && dayDay == Convert.ToInt32(words[1]) && dayYear == Convert.ToInt32(words[2]))
                                            {
                                                if (vm.SpecialAssignmentTable[j].SpecialDayRecurrenceDisp == "Onetime")
                                                {
                                                    day.ScheduleTypeConvert = 1;
                                                }
                                                if(vm.SpecialAssignmentTable[j].SpecialDayRecurrenceDisp == "Annual")
                                                {
                                                    day.ScheduleTypeConvert = 2;
                                                }
                                                daFlag = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Third pass: month/day strings such as "12/25" match that day in every
                        // year and give type 2. It needs DayScheduleYearlyDate rather than the
                        // one-time date, and the loop condition skips it once daFlag is set.
                        for (int j = 0; j < vm.SpecialAssignmentTable.Count && !daFlag; j++)
                        {
                            DaySheduleModel sscTemp = vm.SpecialAssignmentTable[j].SpecialDaySchedule;
                            if (sscTemp != null && daFlag == false && sscTemp.DayScheduleYearlyDate != null)
                            {
                                foreach (string date in vm.SpecialAssignmentTable[j].SpecialDayDate)
                                {
                                    if (Regex.Matches(date, "/").Count == 1)
                                    {
                                        string[] words = date.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (words.Length == 2 && words[0] != "" && words[1] != "" && dayMonth == Convert.ToInt32(words[0]) && dayDay == Convert.ToInt32(words[1]))
                                        {
                                            day.ScheduleTypeConvert = 2;
                                            daFlag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Last pass: the first DailyAssignmentTable entry whose mask has this
                        // weekday's bit set gives type 3. For example, mask 0x3E has bits 1 to 5
                        // set, so it matches Monday to Friday but not Sunday (bit 0).
                        if (daFlag == false)
                        {
                            for (int j = 0; j < vm.DailyAssignmentTable.Count && !daFlag; j++)
                            {
                                if (IsFlagSet((uint)vm.DailyAssignmentTable[j].DayScheduleWeeklyDate, dayNumber))
                                {
                                    day.ScheduleTypeConvert = 3;
                                    daFlag = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Cells are added in date order, so the index in Days follows grid position.
                Days.Add(day);
                startDate = startDate.AddDays(1);

                
            }
        }

        /// <summary>
        /// 1 &lt;&lt; pos builds a single-bit mask; for example, b 0x3E with pos 1 masks to 0x02,
        /// which is non-zero, so the result is true.
        /// </summary>
        private static bool IsFlagSet(uint b, int pos)
        {
            return ((b & (1 << pos)) != 0);
        }

        /// <summary>
        /// Only Notes changes are passed on; changes to other properties, and any change when
        /// nobody is subscribed, are dropped.
        /// </summary>
        private void Day_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Notes") return;
            if (DayChanged == null) return;

            DayChanged(this, new DayChangedEventArgs(sender as Day));
        }

        /// <summary>
        /// The "D" format writes the enum as its number, so Sunday gives 0 and Saturday 6.
        /// </summary>
        static int DayOfWeekNumber(DayOfWeek dow)
        {
            return Convert.ToInt32(dow.ToString("D"));
        }

        /// <summary>
        /// Registered without metadata, so it has no change callback: setting CurrentDate does not
        /// rebuild the grid.
        /// </summary>
        public static readonly DependencyProperty CurrentDateProperty =
            DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(DockCalendar));

        /// <summary>
        /// Find controls in the logical hierarchy and return the list.
        /// </summary>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            List<T> logicalCollection = new List<T>();
            GetLogicalChildCollection<T>(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }

        /// <summary>
        /// Depth-first, with each parent added before its children. A match's descendants are
        /// searched too, so nested matches all appear in tree order. Children that are not
        /// DependencyObjects, such as plain strings, are skipped.
        /// </summary>
        private static void GetLogicalChildCollection<T>
(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            IEnumerable children = LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        /// <summary>
        /// Same translucent tint as the special-assignment dock while the pointer is over the small
        /// calendar; it is cleared on leave.
        /// </summary>
        private void smCalendar_MouseEnter(object sender, MouseEventArgs e)
        {
            backgnd.Background = new SolidColorBrush(Color.FromArgb(85, 240, 248, 255));
        }

        private void smCalendar_MouseLeave(object sender, MouseEventArgs e)
        {
            backgnd.Background = new SolidColorBrush(Colors.Transparent);
        }
    }

    /// <summary>
    /// Carries the Day whose Notes changed; the Day is set only through the constructor.
    /// </summary>
    public class DayChangedEventArgs : EventArgs
    {
        public Day Day { get; private set; }

        public DayChangedEventArgs(Day day)
        {
            Day = day;
        }
    }
}
