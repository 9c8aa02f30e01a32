/*
 * Shows a six-week grid of Day cells and marks each day of the shown month with a schedule type,
 * looked up in a ScheduleViewModel taken from datacontextGrid's DataContext. BuildCalendar fills
 * Days and classifies the days. When a day button is checked, RadioButton_Checked records the date
 * against curMonthYear, raises ExecuteMethod, and then ScheduleSearch writes the matching schedule
 * back into the view model. Both lookups use the same priority: onetime special dates first, then
 * any special entry with a set onetime date and a month/day/year string, then yearly month/day
 * strings, then the weekday bitmask of daily schedules. curMonthYear is set by BuildCalendar and
 * is the state the click and load handlers share to turn a day number into a date, so
 * BuildCalendar must run before any cell is clicked.
 */
using Fresco.Utils;
using Fresco.Utils.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Documents;

namespace Fresco.Calendar
{
    /// <summary>
    /// Interaction logic for Calendar.xaml
    /// </summary>
    public partial class Calendar : UserControl
    {
        /// <summary>
        /// Registered with no default metadata; the constructor sets it to today.
        /// </summary>
        public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(Calendar));
        /// <summary>
        /// Cells of the grid; BuildCalendar clears it and refills it, leaving exactly 42 entries
        /// after each build.
        /// </summary>
        public ObservableCollection<Day> Days { get; set; }
        /// <summary>
        /// Column headers start on Sunday, matching the grid, whose first cell is always a Sunday.
        /// </summary>
        public ObservableCollection<string> DayNames { get; set; }
        /// <summary>
        /// Last date picked by a day button, starting as today; RadioButton_Loaded compares against
        /// it so that the same day is checked again after the grid is redrawn.
        /// </summary>
        DateTime selectedDate = DateTime.Today;
        /// <summary>
        /// First day of the month the grid shows, set by BuildCalendar; day numbers read from
        /// buttons are resolved against its year and month.
        /// </summary>
        DateTime curMonthYear;
        /// <summary>
        /// Display form of the picked date, set only by RadioButton_Checked.
        /// </summary>
        string selectedDateString = "";
        /// <summary>
        /// Picked date in yyyy/MM/dd form, set only by RadioButton_Checked.
        /// </summary>
        string selectedDateStringNumbers = "";
        /// <summary>
        /// English DayOfWeek name of the picked date, such as Monday.
        /// </summary>
        string selectedWeekday = "";
        /// <summary>
        /// Raised only when a Day's Notes property changes, carrying that Day.
        /// </summary>
        public event EventHandler<DayChangedEventArgs> DayChanged;
        /// <summary>
        /// The setter ignores assignments, so the value changes only through RadioButton_Checked.
        /// </summary>
        public string SelectedDate
        {
            get { return this.selectedDateString; }
            set { }
        }
        /// <summary>
        /// Returns the first day of the shown month; the setter ignores assignments.
        /// </summary>
        public DateTime TargetDateYearMonth
        {
            get { return this.curMonthYear; }
            set { }
        }
        /// <summary>
        /// Read-only in effect; the setter discards the value.
        /// </summary>
        public string SelectedDateNumbers
        {
            get { return this.selectedDateStringNumbers; }
            set { }
        }
        /// <summary>
        /// Read-only in effect; the setter discards the value.
        /// </summary>
        public string SelectedWeekday
        {
            get { return this.selectedWeekday; }
            set { }
        }
        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set { SetValue(CurrentDateProperty, value); }
        }
        /// <summary>
        /// InitializeComponent must run first so that datacontextGrid exists for BuildCalendar, and
        /// Days must be created before BuildCalendar clears it. With DataContext set to this
        /// control, XAML bindings resolve against Days and DayNames.
        /// </summary>
        public Calendar()
        {
            InitializeComponent();
            // Adds the string held at this point, which is empty; later assignments to
            // selectedDateString replace the field, not this resource entry.
            this.Resources.Add("selectedDate", this.selectedDateString);
            DataContext = this;
            CurrentDate = DateTime.Today;

            DayNames = new ObservableCollection<string>
                               { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"};

            Days = new ObservableCollection<Day>();
            BuildCalendar(DateTime.Today);
        }

        /// <summary>
        /// Clears Days and refills 42 cells, starting on the Sunday on or before the 1st of
        /// targetDate's month; the day part of targetDate is ignored. Six weeks cover every month:
        /// a 31-day month whose 1st is a Saturday needs 6 leading cells plus 31, or 37.
        /// </summary>
        public void BuildCalendar(DateTime targetDate)
        {
            Days.Clear();
            var startDate = new DateTime(targetDate.Year, targetDate.Month, 1);
            curMonthYear = startDate;
            // Calculate offset of the days from the previous month
            int offset = DayOfWeekNumber(startDate.DayOfWeek);
            // Sunday gives 0 and keeps the 1st as the first cell; a Wednesday gives 3, moving the
            // start back three days to the previous Sunday.
            if (offset != 0)
                startDate = startDate.AddDays(-offset);
            // When this DataContext is null, the classification below is skipped and every cell
            // keeps its default type.
            ScheduleViewModel scheduleViewModel = (ScheduleViewModel)datacontextGrid.DataContext;

            for (int i = 1; i <= 42; i++)
            {
                // IsTargetMonth compares month numbers only, which suffices because 42 consecutive
                // days cannot reach the same month number in another year.
                var day = new Day { Date = startDate, Enabled = true, IsTargetMonth = (targetDate.Month == startDate.Month) };
                // Notes changes on any cell are forwarded through Day_Changed as DayChanged.
                day.PropertyChanged += Day_Changed;
                // startDate carries no time part, so equality with DateTime.Today holds for
                // exactly one cell when today falls inside the grid.
                day.IsToday = (startDate == DateTime.Today);

                int _dayofweek = (int)day.Date.DayOfWeek;
                /* _dayofweek is as follow:
                 * 0 = Sunday
                 * 1 = Monday
                 * 2 = Tuesday
                 * 3 = Wednesday
                 * 4 = Thursday
                 * 5 = Friday
                 * 6 = Saturday
                 */
                /*
                 * Time schedule type for each day
                 * 0 = No Time Schedule existed for selected day
                 * 1 = Special Day for Onetime
                 * 2 = Special Day for Annual
                 * 3 = Daily
                */
                int day2 = day.Date.Day;
                int month = day.Date.Month;
                int year = day.Date.Year;
                // Set by the first match; each later pass runs only while it is false, so an
                // earlier pass always wins over a later one.
                bool foundAnotherTypeTime = false;

                // Only cells of the shown month get a schedule type; leading and trailing days
                // from neighbouring months are left unclassified.
                if (month == this.curMonthYear.Month && scheduleViewModel != null)
                {
                    // First pass: a special entry whose onetime date is set, whose recurrence is
                    // Onetime and whose date string equals this cell as month/day/year gives type
                    // 1.
                    for (int k = 0; k < scheduleViewModel.SpecialAssignmentTable.Count && !foundAnotherTypeTime; k++)
                    {
                        DaySheduleModel tempDaySchedule = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                        if (tempDaySchedule != null && tempDaySchedule.DayScheduleOnetimeDate != null)
                        {
                            foreach (var specialDate in scheduleViewModel.SpecialAssignmentTable[k].SpecialDayDate)
                            {
                                // Exactly two slashes selects the month/day/year form; strings
                                // with one slash are left for the yearly pass.
                                if (Regex.Matches(specialDate, "/").Count == 2)
                                {
                                    // RemoveEmptyEntries drops empty parts, so a string such as
                                    // "5//9" yields two fields and fails the length check.
                                    string[] fields = specialDate.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (fields.Length == 3 && fields[0] != "" && fields[1] != "" && fields[2] != "")
                                    {
                                        // Fields are compared as month, day and year in that
                                        // order; Convert.ToInt32 throws FormatException on a
                                        // non-numeric part.
                                        if (month == Convert.ToInt32(fields[0]) && day2 == Convert.ToInt32(fields[1]) && year == Convert.ToInt32(fields[2])
                                            && scheduleViewModel.SpecialAssignmentTable[k].SpecialDayRecurrenceDisp == "Onetime")
                                        {
                                            day.ScheduleTypeConvert = 1;
                                            foundAnotherTypeTime = true;
                                            // break leaves the date list, and the flag ends the
                                            // outer loop as well.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // search for another schedule time which is onetime but the onetime date field contains year/month/day 
                    if (!foundAnotherTypeTime)
                    {
                        // This pass matches the date regardless of recurrence: Onetime gives 1,
                        // Annual gives 2, and any other recurrence still ends the search without
                        // setting a type.
                        for (int k = 0; k < scheduleViewModel.SpecialAssignmentTable.Count && !foundAnotherTypeTime; k++)
                        {
                            DaySheduleModel tempDaySchedule = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                            if (tempDaySchedule != null && tempDaySchedule.DayScheduleOnetimeDate != null)
                            {
                                foreach (var specialDate in scheduleViewModel.SpecialAssignmentTable[k].SpecialDayDate)
                                {
                                    if (Regex.Matches(specialDate, "/").Count == 2)
                                    {
                                        string[] fields = specialDate.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (fields.Length == 3 && fields[0] != "" && fields[1] != "" && fields[2] != "")
                                        {
                                            if (month == Convert.ToInt32(fields[0]) && day2 == Convert.ToInt32(fields[1]) && year == Convert.ToInt32(fields[2]))
                                            {
                                                if (scheduleViewModel.SpecialAssignmentTable[k].SpecialDayRecurrenceDisp == "Onetime")
                                                    day.ScheduleTypeConvert = 1;
                                                if (scheduleViewModel.SpecialAssignmentTable[k].SpecialDayRecurrenceDisp == "Annual")
                                                    day.ScheduleTypeConvert = 2;
                                                foundAnotherTypeTime = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (!foundAnotherTypeTime)
                    {
                        // Yearly pass: a special entry whose yearly date is set and whose string
                        // is month/day with one slash, matching this cell's month and day, gives
                        // type 2 in every year.
                        for (int k = 0; k < scheduleViewModel.SpecialAssignmentTable.Count && !foundAnotherTypeTime; k++)
                        {
                            DaySheduleModel tempDaySchedule = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                            if (tempDaySchedule != null && tempDaySchedule.DayScheduleYearlyDate != null)
                            {
                                foreach (var specialDate in scheduleViewModel.SpecialAssignmentTable[k].SpecialDayDate)
                                {
                                    if (Regex.Matches(specialDate, "/").Count == 1)
                                    {
                                        string[] fields = specialDate.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (fields.Length == 2 && fields[0] != "" && fields[1] != "")
                                        {
                                            if (month == Convert.ToInt32(fields[0]) && day2 == Convert.ToInt32(fields[1]))
                                            {
                                                day.ScheduleTypeConvert = 2;
                                                foundAnotherTypeTime = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (!foundAnotherTypeTime)
                    {
                        // Last pass: a daily schedule whose weekday bitmask has this cell's
                        // weekday bit set gives type 3.
                        for (int k = 0; k < scheduleViewModel.DailyAssignmentTable.Count && !foundAnotherTypeTime; k++)
                        {
                            // _dayofweek runs from 0 for Sunday to 6 for Saturday and is used
                            // directly as the bit position.
                            if (IsFlagSet(scheduleViewModel.DailyAssignmentTable[k].DayScheduleWeeklyDate, _dayofweek))
                            {
                                day.ScheduleTypeConvert = 3;
                                foundAnotherTypeTime = true;
                                break;
                            }
                        }
                    }
                }

                Days.Add(day);
                startDate = startDate.AddDays(1);
            }
        }

        /// <summary>
        /// Tests bit pos of b. With b = 0x3E (bits 1 to 5 set), pos 1 gives true while pos 0 or 6
        /// gives false.
        /// </summary>
        private static bool IsFlagSet(UInt32 b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        /// <summary>
        /// Only Notes changes are passed on; sender as Day yields null if the sender is not a Day.
        /// </summary>
        void Day_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Notes") return;
            if (DayChanged == null) return;
            DayChanged(this, new DayChangedEventArgs(sender as Day));
        }

        /// <summary>
        /// Format "D" renders the enum's numeric value, so Sunday gives 0 and Saturday gives 6, the
        /// same numbers a cast to int gives.
        /// </summary>
        private static int DayOfWeekNumber(DayOfWeek dow)
        {
            return Convert.ToInt32(dow.ToString("D"));
        }

        private void CellMousedown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Finds the schedule for one clicked date and stores it on the view model, using the same
        /// four passes in the same priority as BuildCalendar. CalendarClickedDayScheduleModel is
        /// reset to null first, so it stays null when nothing matches; CalendarClickedSpecialDay is
        /// not reset, so it keeps its earlier value in that case and after a daily match. Does
        /// nothing when the DataContext is null.
        /// </summary>
        private void ScheduleSearch(Int32 selectedYear, Int32 selectedMonth, Int32 selectedDay, Int32 _dayofWeek)
        {
            ScheduleViewModel scheduleViewModel = (ScheduleViewModel)datacontextGrid.DataContext;
            if (scheduleViewModel != null)
            {
                scheduleViewModel.CalendarClickedDayScheduleModel = null;
                bool foundTimeSchedule = false;

                // Onetime entries with an exact month/day/year match come first, storing both the
                // schedule and its special-day entry.
                for (int k = 0; k < scheduleViewModel.SpecialAssignmentTable.Count && !foundTimeSchedule; k++)
                {
                    DaySheduleModel tempDaySchedule = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                    if (tempDaySchedule != null && tempDaySchedule.DayScheduleOnetimeDate != null)
                    {
                        foreach (var specialDate in scheduleViewModel.SpecialAssignmentTable[k].SpecialDayDate)
                        {
                            if (Regex.Matches(specialDate, "/").Count == 2)
                            {
                                string[] fields = specialDate.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                if (fields.Length == 3 && fields[0] != "" && fields[1] != "" && fields[2] != "")
                                {
                                    if (selectedMonth == Convert.ToInt32(fields[0]) && selectedDay == Convert.ToInt32(fields[1]) && selectedYear == Convert.ToInt32(fields[2])
                                            && scheduleViewModel.SpecialAssignmentTable[k].SpecialDayRecurrenceDisp == "Onetime")
                                    {
                                        scheduleViewModel.CalendarClickedDayScheduleModel = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                                        scheduleViewModel.CalendarClickedSpecialDay = scheduleViewModel.SpecialAssignmentTable[k];
                                        foundTimeSchedule = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                    // search for another schedule time which is onetime but the onetime date field contains year/month/day 
                if (!foundTimeSchedule)
                {
                    // Same match without the recurrence check, so an entry of any recurrence that
                    // has a full date is picked here.
                    for (int k = 0; k < scheduleViewModel.SpecialAssignmentTable.Count && !foundTimeSchedule; k++)
                    {
                        DaySheduleModel tempDaySchedule = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                        if (tempDaySchedule != null && tempDaySchedule.DayScheduleOnetimeDate != null)
                        {
                            foreach (var specialDate in scheduleViewModel.SpecialAssignmentTable[k].SpecialDayDate)
                            {
                                if (Regex.Matches(specialDate, "/").Count == 2)
                                {
                                    string[] fields = specialDate.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (fields.Length == 3 && fields[0] != "" && fields[1] != "" && fields[2] != "")
                                    {
                                        if (selectedMonth == Convert.ToInt32(fields[0]) && selectedDay == Convert.ToInt32(fields[1]) && selectedYear == Convert.ToInt32(fields[2]))
                                        {
                                            scheduleViewModel.CalendarClickedDayScheduleModel = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                                            scheduleViewModel.CalendarClickedSpecialDay = scheduleViewModel.SpecialAssignmentTable[k];
                                            foundTimeSchedule = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (!foundTimeSchedule)
                {
                    // Yearly month/day entries match the clicked day in any year.
                    for (int k = 0; k < scheduleViewModel.SpecialAssignmentTable.Count && !foundTimeSchedule; k++)
                    {
                        DaySheduleModel tempDaySchedule = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                        if (tempDaySchedule != null && tempDaySchedule.DayScheduleYearlyDate != null)
                        {
                            foreach (var specialDate in scheduleViewModel.SpecialAssignmentTable[k].SpecialDayDate)
                            {
                                if (Regex.Matches(specialDate, "/").Count == 1)
                                {
                                    string[] fields = specialDate.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (fields.Length == 2 && fields[0] != "" && fields[1] != "")
                                    {
                                        if (selectedMonth == Convert.ToInt32(fields[0]) && selectedDay == Convert.ToInt32(fields[1]))
                                        {
                                            scheduleViewModel.CalendarClickedDayScheduleModel = scheduleViewModel.SpecialAssignmentTable[k].SpecialDaySchedule;
                                            scheduleViewModel.CalendarClickedSpecialDay = scheduleViewModel.SpecialAssignmentTable[k];
                                            foundTimeSchedule = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (!foundTimeSchedule)
                {
                    // A daily match sets only CalendarClickedDayScheduleModel, and return ends the
                    // method at the first weekday match.
                    for (int k = 0; k < scheduleViewModel.DailyAssignmentTable.Count && !foundTimeSchedule; k++)
                    {
                        if (IsFlagSet(scheduleViewModel.DailyAssignmentTable[k].DayScheduleWeeklyDate, _dayofWeek))
                        {
                            scheduleViewModel.CalendarClickedDayScheduleModel = scheduleViewModel.DailyAssignmentTable[k];
                            foundTimeSchedule = true;
                            return;
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Raised by RadioButton_Checked after the selected-date fields are updated but before
        /// ScheduleSearch runs, so handlers see the new date strings while the view model still
        /// holds the previous clicked schedule.
        /// </summary>
        public event EventHandler ExecuteMethod;
        protected virtual void OnExecuteMethod()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate if a handler is removed in between.
            var handler = this.ExecuteMethod;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Returns all logical descendants of parent that are of type T, depth first in the order
        /// LogicalTreeHelper lists children; parent itself is not included.
        /// </summary>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            List<T> logicalCollection = new List<T>();
            GetLogicalChildCollection(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }

        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                // Children that are not DependencyObjects, such as plain string content, are
                // skipped and not descended into.
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }

                    // Recursion continues below every DependencyObject child, whether or not that
                    // child matched T.
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }
        
        /// <summary>
        /// The button's content must be a Viewbox wrapping a TextBlock that holds the day number;
        /// that number is combined with curMonthYear to form the picked date.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            TextBlock txtDay = new TextBlock();
            Viewbox viewbox = new Viewbox();
            txtDay = ((sender as RadioButton).Content as Viewbox).Child as TextBlock;
            var txt = txtDay.Text;
            if (txt != "")
            {
                // With empty text, selectedDate keeps its previous value.
                selectedDate = new DateTime(curMonthYear.Year, curMonthYear.Month, Convert.ToInt16(txt));
            }

            DayOfWeek j = selectedDate.DayOfWeek;
            selectedWeekday = j.ToString();

            // The invariant culture renders '/' as the separator, which ParseExact below relies on
            // to read the string back.
            this.selectedDateStringNumbers = Convert.ToString(selectedDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));

            // The display string is formatted with the current culture, so the month abbreviation
            // follows that culture.
            this.selectedDateString = (DateTime.ParseExact(selectedDateStringNumbers, "yyyy/MM/dd", CultureInfo.InvariantCulture)).ToString("MMM. dd, yyyy");

            OnExecuteMethod();

            // Converting the DayOfWeek to int gives 0 to 6, the bit position ScheduleSearch tests
            // in daily schedules.
            ScheduleSearch(curMonthYear.Year, curMonthYear.Month, Convert.ToInt32(txt), Convert.ToInt32(j));
        }

        /// <summary>
        /// When a visible button loads while the grid shows selectedDate's month and year, and its
        /// number equals selectedDate's day, it is checked so that a selection survives rebuilds.
        /// Checking an unchecked button raises Checked, which runs RadioButton_Checked again.
        /// </summary>
        private void RadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock txtDay = new TextBlock();
            Viewbox viewbox = new Viewbox();

            var rb = sender as RadioButton;
            txtDay = ((sender as RadioButton).Content as Viewbox).Child as TextBlock;
            if (txtDay.Text != "")
            {
                int iDay = Convert.ToInt32(txtDay.Text);

                // Hidden buttons are skipped, so only a visible cell with the matching number gets
                // checked.
                if (rb.Visibility == System.Windows.Visibility.Visible)
                {
                    if (iDay == selectedDate.Day)
                    {
                        if (TargetDateYearMonth.Month == selectedDate.Month)
                        {
                            if (TargetDateYearMonth.Year == selectedDate.Year)
                            {
                                rb.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries the Day whose Notes changed; the property can be set only by this constructor.
    /// </summary>
    public class DayChangedEventArgs : EventArgs
    {
        public Day Day { get; private set; }
        public DayChangedEventArgs(Day day)
        {
            this.Day = day;
        }
    }
}
