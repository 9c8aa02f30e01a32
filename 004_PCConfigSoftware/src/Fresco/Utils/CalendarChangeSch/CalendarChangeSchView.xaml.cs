/*
 * Runs a dialog window that adds, changes or removes the special-day entry for one date picked on
 * a calendar, working on the ScheduleViewModel found in DataContext. On construction it parses the
 * picked date from CalendarChangeSch.GetselectedDateNumbers and searches SpecialAssignmentTable
 * for an entry covering that date. If one is found, it fills the name box, the radio buttons and
 * the view model's clicked-day properties from it, and records those starting values in fields.
 * Setting Buttons then sets the first button states and ends the first-load phase. After that, the
 * radio, combo and name change handlers compare the current inputs with the recorded values to
 * enable or disable btnNo, btnYes and btnOk. Each click handler edits the entry, the chosen
 * DaySheduleModel's one-time or yearly date lists and its DateRun text, then stores a
 * MessageBoxResult in Result and closes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Fresco.Utils.ViewModel;
using System.Text.RegularExpressions;

namespace Fresco.Utils.CalendarChangeSch
{
    public partial class CalendarChangeSchView : Window
    {
        /// <summary>
        /// The first two hold the picked date as month/day/year and as month/day, both without
        /// leading zeros. These are the forms written into schedule lists and new entries.
        /// _oriDayName is the entry name found at open, or empty if none was found; the change
        /// handlers compare dayname.Text against it.
        /// </summary>
        string selectedDateNumbers_NoZero = "", selectedDateNumbers_NoZero_NoYear = "", _oriDayName = "";
        private MessageBoxButton _Buttons;
        private MessageBoxResult _Result;
        /// <summary>
        /// This is the schedule the matched entry was assigned to when the dialog opened, or null
        /// if no entry matched. The save handler takes dates and DateRun tokens off this schedule
        /// before moving the entry to the combo's selection.
        /// </summary>
        DaySheduleModel _oriAssignedSpecialScheduel;
        /// <summary>
        /// These hold the radio states as they stood once SetScheduleDetails finished. They are the
        /// baseline for deciding whether the recurrence changed, both in the change handlers and in
        /// the save branches.
        /// </summary>
        bool? b_onetimeIsChecked, b_annualIsChecked;
        /// <summary>
        /// b_startNoSchedule is true when the dialog opened on a date with no existing entry; the
        /// change handlers then never enable btnYes. b_firstLoad stays true until
        /// SetButtonsVisibility runs, and the change handlers ignore every event while it is true.
        /// </summary>
        bool b_startNoSchedule, b_firstLoad = true;

        // Constructor
        public CalendarChangeSchView()
        {
            // InitializeComponent must run first, because SetScheduleDetails writes into the named
            // controls (dateSch, week, onetime, annual, dayname, btnNo) that it creates.
            InitializeComponent();

            SetScheduleDetails();
        }

        /// <summary>
        /// The setter stores the value and then calls SetButtonsVisibility, which also clears
        /// b_firstLoad. Callers therefore need to set Buttons after construction, or the change
        /// handlers stay inert.
        /// </summary>
        internal MessageBoxButton Buttons
        {
            get
            {
                return _Buttons;
            }
            set
            {
                _Buttons = value;

                // set visibility of buttons
                SetButtonsVisibility();
            }
        }

        /// <summary>
        /// The caller reads this after the window closes. btnAdd_Click sets OK, btnSave_Click sets
        /// Yes, btnRemove_Click sets No and btnCancel_Click sets Cancel. The setter only stores the
        /// value.
        /// </summary>
        internal MessageBoxResult Result
        {
            get
            {
                return _Result;
            }
            set
            {
                _Result = value;


            }
        }

        /// <summary>
        /// Sets the starting button states, keyed off whether SetScheduleDetails put an existing
        /// entry's name into dayname; the value of _Buttons is not read. With a name, only btnNo
        /// stays enabled. With an empty name, btnNo and btnYes are disabled and b_startNoSchedule
        /// is set.
        /// </summary>
        internal void SetButtonsVisibility()
        {
            if (dayname != null)
            {
                if (dayname.Text != "")
                {
                    // An existing entry was found, so later edits may enable btnYes.
                    b_startNoSchedule = false;
                    btnNo.IsEnabled = true;

                    if (btnNo != null)
                    {
                        if (btnNo.IsEnabled)
                        {
                            btnYes.IsEnabled = false;
                            btnOk.IsEnabled = false;
                        }
                        else
                        {
                            btnYes.IsEnabled = true;
                            btnOk.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    // No entry covers this date. The change handlers read this flag and keep
                    // btnYes disabled from here on.
                    b_startNoSchedule = true;

                    btnNo.IsEnabled = false;
                    btnYes.IsEnabled = false;
                }
            }

            // From here on, the radio, combo and name handlers start reacting. Events raised while
            // SetScheduleDetails was setting IsChecked and Text were ignored, because the
            // baselines were not yet recorded then.
            b_firstLoad = false;
        }

        /// <summary>
        /// Parses the picked date, shows it, and looks up an existing entry for it in three passes,
        /// each stopping at the first match. The first pass takes a full-date entry whose
        /// recurrence is Onetime. The second takes any full-date entry. The third takes an entry
        /// listing only the month/day. A match fills the controls, sets the view model's clicked
        /// day and schedule, and records the originals. In every case, the radio states are
        /// recorded as the baseline before returning.
        /// </summary>
        private void SetScheduleDetails()
        {
            // Set the day details on Calendar dialog box
            string selectedDateNumbers = CalendarChangeSch.GetselectedDateNumbers,
                   selectedDateNumbers_NoYear = "";
            // These stay -1 when their part is absent; for instance, an empty year part leaves
            // intYear at -1, which then shows up in the no-zero strings.
            int intMonth = -1, intDay = -1, intYear = -1;

            // The date string must contain exactly two slashes, with parts in year/month/day
            // order; any other shape returns before any control or field is set. A non-numeric
            // part makes Convert.ToInt32 throw FormatException.
            if (Regex.Matches(selectedDateNumbers, "/").Count == 2)     // constaints two /
            {
                string[] stringSeparators = new string[] { "/" };
                string[] strSplit = selectedDateNumbers.Split(stringSeparators, StringSplitOptions.None);

                if (strSplit.Length == 3)
                {
                    if (strSplit[0] != "")
                    {
                        selectedDateNumbers_NoYear = selectedDateNumbers.Replace(strSplit[0] + "/", "");
                        intYear = Convert.ToInt32(strSplit[0]);
                    }
                    if (strSplit[1] != "")
                    {
                        intDay = Convert.ToInt32(strSplit[2]);
                    }
                    if (strSplit[2] != "")
                    {
                        intMonth = Convert.ToInt32(strSplit[1]);
                    }

                    // Reorders the parts into month/day/year, keeping any leading zeros. For parts
                    // Y, 03 and 07 this gives 03/07/Y and 03/07, while the lines below give 3/7/Y
                    // and 3/7. Both padded and unpadded forms are searched, since entries may
                    // store either.
                    selectedDateNumbers = strSplit[1] + "/" + strSplit[2] + "/" + strSplit[0];
                    selectedDateNumbers_NoYear = strSplit[1] + "/" + strSplit[2];

                    selectedDateNumbers_NoZero = intMonth.ToString() + "/" + intDay.ToString() + "/" + intYear.ToString();
                    selectedDateNumbers_NoZero_NoYear = intMonth.ToString() + "/" + intDay.ToString();
                    dateSch.Text = selectedDateNumbers_NoZero;

                    week.Text = CalendarChangeSch.GetselectedWeekday;
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // The cast throws if DataContext holds some other type. If DataContext is null here,
            // the lookup is skipped and only the baseline radio states are recorded.
            ScheduleViewModel scheduleViewModel = (ScheduleViewModel)DataContext;

            if (scheduleViewModel != null)
            {
                // Both clicked-day properties are cleared first, so a date with no match leaves no
                // entry from an earlier dialog behind.
                scheduleViewModel.CalendarClickedSpecialDay = null;
                scheduleViewModel.CalendarClickedSpecialSchedule = null;

                ObservableCollection<SpecialAssignItemModel> oriSpecialAssignmentTable = scheduleViewModel.SpecialAssignmentTable;

                if (oriSpecialAssignmentTable != null)
                {
                    // Set according to 'Onetime' if it has both 'Onetime' & 'Annual'
                    foreach (SpecialAssignItemModel item in oriSpecialAssignmentTable)
                    {
                        // SpecialDayDate is a list of date strings, so Contains needs an exact
                        // element match in either padded or unpadded month/day/year form.
                        if (item.SpecialDayDate.Contains(selectedDateNumbers) || item.SpecialDayDate.Contains(selectedDateNumbers_NoZero))
                        {
                            if (item.SpecialDayRecurrenceDisp == "Onetime")
                            {
                                onetime.IsChecked = true;
                                dayname.Text = item.SpecialDayName;
                                _oriDayName = item.SpecialDayName;

                                scheduleViewModel.CalendarClickedSpecialDay = item;
                                scheduleViewModel.CalendarClickedSpecialSchedule = item.SpecialDaySchedule;
                                _oriAssignedSpecialScheduel = item.SpecialDaySchedule;

                                btnNo.IsEnabled = true;

                                b_onetimeIsChecked = onetime.IsChecked;
                                b_annualIsChecked = annual.IsChecked;

                                return;
                            }
                        }
                    }

                    // This pass is reached only when no Onetime entry holds the full date. It
                    // takes the first full-date entry of any recurrence and ticks annual for
                    // Annual, and onetime for anything else.
                    foreach (SpecialAssignItemModel item in oriSpecialAssignmentTable)
                    {
                        if (item.SpecialDayDate.Contains(selectedDateNumbers) || item.SpecialDayDate.Contains(selectedDateNumbers_NoZero))
                        {
                            if (item.SpecialDayRecurrenceDisp == "Annual")
                            {
                                annual.IsChecked = true;
                            }
                            else
                            {
                                onetime.IsChecked = true;
                            }

                            dayname.Text = item.SpecialDayName;
                            _oriDayName = item.SpecialDayName;

                            scheduleViewModel.CalendarClickedSpecialDay = item;
                            scheduleViewModel.CalendarClickedSpecialSchedule = item.SpecialDaySchedule;
                            _oriAssignedSpecialScheduel = item.SpecialDaySchedule;

                            btnNo.IsEnabled = true;

                            b_onetimeIsChecked = onetime.IsChecked;
                            b_annualIsChecked = annual.IsChecked;

                            return;
                        }
                    }

                    // This is the fallback for entries stored as month/day only, such as 3/7 or
                    // 03/07. Such a match is always shown as Annual.
                    foreach (SpecialAssignItemModel item in oriSpecialAssignmentTable)
                    {
                        if (item.SpecialDayDate.Contains(selectedDateNumbers_NoYear) || 
                            item.SpecialDayDate.Contains(selectedDateNumbers_NoZero_NoYear))
                        {
                            annual.IsChecked = true;
                            dayname.Text = item.SpecialDayName;
                            _oriDayName = item.SpecialDayName;

                            scheduleViewModel.CalendarClickedSpecialDay = item;
                            scheduleViewModel.CalendarClickedSpecialSchedule = item.SpecialDaySchedule;
                            _oriAssignedSpecialScheduel = scheduleViewModel.CalendarClickedSpecialDay.SpecialDaySchedule;

                            btnNo.IsEnabled = true;

                            b_onetimeIsChecked = onetime.IsChecked;
                            b_annualIsChecked = annual.IsChecked;

                            return;
                        }
                    }
                }
	        }

            // This is reached when no entry matched or the table was missing. Both radios keep
            // their XAML defaults, and those become the baseline.
            b_onetimeIsChecked = onetime.IsChecked;
            b_annualIsChecked = annual.IsChecked;
        }

        #region Buttons Event

        /// <summary>
        /// Saves changes to the entry found at open. It needs a view model with a clicked day, a
        /// non-empty name and a selected schedule; otherwise it just closes with Yes. The branches
        /// are tried in order: recurrence switched to Onetime, then recurrence switched to Annual,
        /// then schedule changed with the same recurrence. If none applies, only the name and
        /// recurrence fields written just below change.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ScheduleViewModel scheduleViewModel = (ScheduleViewModel)DataContext;

            if (scheduleViewModel != null && scheduleViewModel.CalendarClickedSpecialDay != null && 
                dayname.Text != "" && comSchedule. SelectedItem != null)
            {
                SpecialAssignItemModel temp_special_assignment = scheduleViewModel.CalendarClickedSpecialDay;
    
                // The entry is edited in place, since it is the same object that sits in
                // SpecialAssignmentTable. A rename alone, with the same recurrence and schedule,
                // changes only SpecialDayName and not DateRun.
                temp_special_assignment.SpecialDayName = dayname.Text;
                // If both radios read true, the Annual assignment below wins, because it runs
                // second.
                if (onetime.IsChecked == true)
                {
                    temp_special_assignment.SpecialDayRecurrence = schedule_type_t.SCHEDULE_TYPE_ONETIME;
                    temp_special_assignment.SpecialDayRecurrenceDisp = "Onetime";
                }
                if (annual.IsChecked == true)
                {
                    temp_special_assignment.SpecialDayRecurrence = schedule_type_t.SCHEDULE_TYPE_ANNUAL;
                    temp_special_assignment.SpecialDayRecurrenceDisp = "Annual";
                }

                // Comparing against the opening baseline means this branch runs only when Onetime
                // was not already selected at open.
                if (onetime.IsChecked != b_onetimeIsChecked && onetime.IsChecked == true) // Set To Onetime
                {
                    if (_oriAssignedSpecialScheduel != null)
                    {
                        if (_oriAssignedSpecialScheduel.DayScheduleYearlyDate != null)
                        {
                            // The dates are copied first because the loop removes items from
                            // SpecialDayDate itself. Removing from a List while enumerating it
                            // throws InvalidOperationException.
                            List<string> list = new List<string>();
                            foreach (string date in temp_special_assignment.SpecialDayDate)
                            {
                                list.Add(date);
                            }

                            foreach (string date in list)
                            {
                                // List.Remove returns false and changes nothing when the date is
                                // absent, so dates missing from the yearly list are fine.
                                _oriAssignedSpecialScheduel.DayScheduleYearlyDate.Remove(date);

                                // DateRun is a run of tokens, each a space, a text and a period
                                // followed by a space. For example, adding name Holiday to an
                                // empty DateRun gives " Holiday. ". A date or name token is
                                // dropped by replacing " text. " with an empty string.
                                if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + date + ". "))
                                {
                                    _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + date + ". ", "");
                                }

                                if (temp_special_assignment.SpecialDayDate.Contains(date))
                                {
                                    temp_special_assignment.SpecialDayDate.Remove(date);
                                }
                            }
                        }
                        // The entry's name token is taken off the old schedule as well, so it can
                        // be re-added on the newly selected one below.
                        if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                        {
                            _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + temp_special_assignment.SpecialDayName + ". ", "");
                        }
                    }

                    // The combo's selection becomes the entry's schedule. The lines below create
                    // its one-time list when it is null and add the full unpadded date to it.
                    temp_special_assignment.SpecialDaySchedule = (DaySheduleModel)comSchedule.SelectedItem;

                    if (temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate == null)
                    {
                        temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate = new List<string>();
                    }

                    // The entry's own date list is extended only when the schedule's list lacked
                    // the date. This keeps one copy of each date in both lists on repeated saves.
                    if (!temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate.Contains(selectedDateNumbers_NoZero))
                    {
                        temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate.Add(selectedDateNumbers_NoZero);

                        if (!temp_special_assignment.SpecialDayDate.Contains(selectedDateNumbers_NoZero))
                        {
                            temp_special_assignment.SpecialDayDate.Add(selectedDateNumbers_NoZero);
                        }
                    }

                    // The name token is appended only if it is absent, so saving twice does not
                    // duplicate " name. " in DateRun.
                    if (!temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                    {
                        temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun + 
                            " " + temp_special_assignment.SpecialDayName + ". ";
                    }

                    // This clears the view model's clicked schedule before closing, the same as
                    // cancel does. CalendarClickedSpecialDay is left set.
                    scheduleViewModel.CalendarClickedSpecialSchedule = null;

                    Result = MessageBoxResult.Yes;
                    this.Close();

                    return;
                }
                else if (annual.IsChecked != b_annualIsChecked && annual.IsChecked == true) // Set To Annual
                {
                    // This mirrors the Onetime switch. It takes the entry's dates off the old
                    // schedule's one-time list and drops its recurrence group, then moves the
                    // entry onto the selected schedule's yearly list.
                    if (_oriAssignedSpecialScheduel != null)
                    {
                        if (_oriAssignedSpecialScheduel.DayScheduleOnetimeDate != null)
                        {
                            List<string> list = new List<string>();
                            foreach (string date in temp_special_assignment.SpecialDayDate)
                            {
                                list.Add(date);
                            }

                            foreach (string date in list)
                            {
                                _oriAssignedSpecialScheduel.DayScheduleOnetimeDate.Remove(date);

                                if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + date + ". "))
                                {
                                    _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + date + ". ", "");
                                }

                                if (temp_special_assignment.SpecialDayDate.Contains(date))
                                {
                                    temp_special_assignment.SpecialDayDate.Remove(date);
                                }
                            }

                            // A recurrence group under the entry's SpecialDayRecurrenceID is
                            // removed only when the entry listed more than one date. The count of
                            // the copied list is used because SpecialDayDate has just been
                            // emptied.
                            if (list.Count > 1 && temp_special_assignment.SpecialDaySchedule.RecurrenceGroups != null &&
                                temp_special_assignment.SpecialDaySchedule.RecurrenceGroups.ContainsKey(temp_special_assignment.SpecialDayRecurrenceID))
                            {
                                temp_special_assignment.SpecialDaySchedule.RecurrenceGroups.Remove(temp_special_assignment.SpecialDayRecurrenceID);
                            }
                        }

                        if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                        {
                            _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + temp_special_assignment.SpecialDayName + ". ", "");
                        }
                    }

                    // From here the entry points at the combo's selection; a null yearly list on
                    // it is created before use.
                    temp_special_assignment.SpecialDaySchedule = (DaySheduleModel)comSchedule.SelectedItem;

                    if (temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate == null)
                    {
                        temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate = new List<string>();
                    }

                    // When the old schedule existed, SpecialDayDate was emptied above, so this
                    // list usually falls back to the month/day form alone. With no old schedule,
                    // it copies the entry's existing dates.
                    List<string> tempDateList = new List<string>();
                    if (temp_special_assignment.SpecialDayDate.Count != 0)
                    {
                        foreach (string date in temp_special_assignment.SpecialDayDate)
                        {
                            tempDateList.Add(date);
                        }
                    }
                    else
                    {
                        tempDateList.Add(selectedDateNumbers_NoZero_NoYear);
                    }

                    // Each pass checks for, and adds, the month/day form of the picked date rather
                    // than the loop variable. As a result, at most that one entry such as 3/7 is
                    // added, to both the yearly list and SpecialDayDate.
                    foreach (string date in tempDateList)
                    {
                        if (!temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate.Contains(selectedDateNumbers_NoZero_NoYear))
                        {
                            temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate.Add(selectedDateNumbers_NoZero_NoYear);

                            if (!temp_special_assignment.SpecialDayDate.Contains(selectedDateNumbers_NoZero_NoYear))
                            {
                                temp_special_assignment.SpecialDayDate.Add(selectedDateNumbers_NoZero_NoYear);
                            }
                        }
                    }

                    if (!temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                    {
                        temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun + 
                            " " + temp_special_assignment.SpecialDayName + ". ";
                    }

                    scheduleViewModel.CalendarClickedSpecialSchedule = null;

                    Result = MessageBoxResult.Yes;
                    this.Close();

                    return;
                }
                else if (_oriAssignedSpecialScheduel != (DaySheduleModel)comSchedule.SelectedItem)
                {
                    // This is reached only when the recurrence is unchanged but the combo
                    // selection differs from the schedule recorded at open. Unlike the switch
                    // branches, the entry keeps its dates here; they are taken off the old
                    // schedule's yearly list and added to the new one.
                    if (annual.IsChecked == true) // Set To Annual
                    {
                        if (_oriAssignedSpecialScheduel != null)
                        {
                            if (_oriAssignedSpecialScheduel.DayScheduleYearlyDate != null)
                            {
                                List<string> list = new List<string>();
                                foreach (string date in temp_special_assignment.SpecialDayDate)
                                {
                                    list.Add(date);
                                }

                                // Only the schedule's yearly list and DateRun are cleaned here;
                                // SpecialDayDate is left intact so its dates can be re-added
                                // below.
                                foreach (string date in list)
                                {
                                    _oriAssignedSpecialScheduel.DayScheduleYearlyDate.Remove(date);

                                    if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + date + ". "))
                                    {
                                        _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + date + ". ", "");
                                    }
                                }
                            }
                            if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                            {
                                _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + temp_special_assignment.SpecialDayName + ". ", "");
                            }
                        }

                        temp_special_assignment.SpecialDaySchedule = (DaySheduleModel)comSchedule.SelectedItem;

                        if (temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate == null)
                        {
                            temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate = new List<string>();
                        }

                        List<string> tempDateList = new List<string>();
                        if (temp_special_assignment.SpecialDayDate.Count != 0)
                        {
                            foreach (string date in temp_special_assignment.SpecialDayDate)
                            {
                                tempDateList.Add(date);
                            }
                        }
                        else
                        {
                            tempDateList.Add(selectedDateNumbers_NoZero_NoYear);
                        }

                        // Every entry date missing from the new schedule's yearly list is added.
                        // SpecialDayDate gains it only if it is not already listed. For example,
                        // entry dates 3/7 and 4/1 with an empty new list end with both in the list
                        // and SpecialDayDate unchanged.
                        foreach (string date in tempDateList)
                        {
                            if (!temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate.Contains(date))
                            {
                                temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate.Add(date);

                                if (!temp_special_assignment.SpecialDayDate.Contains(date))
                                {
                                    temp_special_assignment.SpecialDayDate.Add(date);
                                }
                            }
                        }

                        if (!temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                        {
                            temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun + 
                                " " + temp_special_assignment.SpecialDayName + ". ";
                        }
                    }
                    // This is a separate if, not an else, so both blocks run if both radios read
                    // true. Each block is guarded by its own IsChecked test.
                    if (onetime.IsChecked == true) // Set To Onetime
                    {
                        if (_oriAssignedSpecialScheduel != null)
                        {
                            if (_oriAssignedSpecialScheduel.DayScheduleOnetimeDate != null)
                            {
                                List<string> list = new List<string>();
                                foreach (string date in temp_special_assignment.SpecialDayDate)
                                {
                                    list.Add(date);
                                }

                                foreach (string date in list)
                                {
                                    _oriAssignedSpecialScheduel.DayScheduleOnetimeDate.Remove(date);

                                    if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + date + ". "))
                                    {
                                        _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + date + ". ", "");
                                    }
                                }

                                // As in the Annual switch, the entry's recurrence group is dropped
                                // only when more than one date was listed. Here the group is
                                // looked up on the entry's schedule before that schedule is
                                // reassigned below.
                                if (list.Count > 1 && temp_special_assignment.SpecialDaySchedule.RecurrenceGroups != null &&
                                    temp_special_assignment.SpecialDaySchedule.RecurrenceGroups.ContainsKey(temp_special_assignment.SpecialDayRecurrenceID))
                                {
                                    temp_special_assignment.SpecialDaySchedule.RecurrenceGroups.Remove(temp_special_assignment.SpecialDayRecurrenceID);
                                }
                            }

                            if (_oriAssignedSpecialScheduel.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                            {
                                _oriAssignedSpecialScheduel.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + temp_special_assignment.SpecialDayName + ". ", "");
                            }
                        }

                        temp_special_assignment.SpecialDaySchedule = (DaySheduleModel)comSchedule.SelectedItem;

                        if (temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate == null)
                        {
                            temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate = new List<string>();
                        }

                        List<string> tempDateList = new List<string>();
                        if (temp_special_assignment.SpecialDayDate.Count != 0)
                        {
                            foreach (string date in temp_special_assignment.SpecialDayDate)
                            {
                                tempDateList.Add(date);
                            }
                        }
                        else
                        {
                            tempDateList.Add(selectedDateNumbers_NoZero);
                        }

                        // When the entry has no dates, the full unpadded month/day/year form is
                        // used instead, so the new schedule always receives at least one one-time
                        // date.
                        foreach (string date in tempDateList)
                        {
                            if (!temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate.Contains(date))
                            {
                                temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate.Add(date);

                                if (!temp_special_assignment.SpecialDayDate.Contains(date))
                                {
                                    temp_special_assignment.SpecialDayDate.Add(date);
                                }
                            }
                        }

                        if (!temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                        {
                            temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun + 
                                " " + temp_special_assignment.SpecialDayName + ". ";
                        }
                    }

                    // After either block, the clicked schedule is cleared and the dialog closes
                    // with Yes.
                    scheduleViewModel.CalendarClickedSpecialSchedule = null;

                    Result = MessageBoxResult.Yes;
                    this.Close();

                    return;
                }
            }

            // This is the fall-through for unmet preconditions or an unchanged recurrence and
            // schedule. The dialog still closes with Yes.
            Result = MessageBoxResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Deletes the special-day entry whose name matches the name box and detaches its dates and
        /// name token from its schedule. The dialog always closes with No, whether or not anything
        /// matched.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            ScheduleViewModel scheduleViewModel = (ScheduleViewModel)DataContext;

            if (scheduleViewModel != null)
            {
                ObservableCollection<SpecialAssignItemModel> oriSpecialAssignmentTable = 
                    scheduleViewModel.SpecialAssignmentTable;

                // An empty name box skips the search entirely, so nothing is removed.
                if (oriSpecialAssignmentTable != null && dayname.Text != "")
                {
                    SpecialAssignItemModel temp_special_assignment = null;

                    // Entries are matched by name, not by the picked date. This pass takes the
                    // first Annual entry with the name, and the pass below overwrites it with the
                    // first Onetime one when present, so Onetime wins when both exist.
                    foreach (SpecialAssignItemModel item in oriSpecialAssignmentTable)
                    {
                        if (item.SpecialDayName == dayname.Text && item.SpecialDayRecurrenceDisp == "Annual")
                        {
                            temp_special_assignment = item;

                            break;
                        }
                    }

                    foreach (SpecialAssignItemModel item in oriSpecialAssignmentTable)
                    {
                        if (item.SpecialDayName == dayname.Text && item.SpecialDayRecurrenceDisp == "Onetime")
                        {
                            temp_special_assignment = item;

                            break;
                        }
                    }

                    // The schedule's one-time list and yearly list are each cleaned when non-null,
                    // so one removal clears the entry's dates from both lists of its schedule.
                    if (temp_special_assignment != null && temp_special_assignment.SpecialDaySchedule != null)
                    {
                        if (temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate != null)
                        {
                            List<string> list = new List<string>();
                            // A copy is taken because SpecialDayDate is the list being enumerated;
                            // this loop only reads it, but the copy is also what sets the
                            // group-removal count below.
                            foreach (string date in temp_special_assignment.SpecialDayDate)
                            {
                                list.Add(date);
                            }

                            foreach (string date in list)
                            {
                                if (temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate.Contains(date))
                                {
                                    temp_special_assignment.SpecialDaySchedule.DayScheduleOnetimeDate.Remove(date);
                                }

                                if (temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + date + ". "))
                                {
                                    temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + date + ". ", "");
                                }
                            }

                            // This drops the recurrence group keyed by the entry's
                            // SpecialDayRecurrenceID when the entry held more than one date.
                            if (list.Count > 1 && temp_special_assignment.SpecialDaySchedule.RecurrenceGroups != null &&
                                temp_special_assignment.SpecialDaySchedule.RecurrenceGroups.ContainsKey(temp_special_assignment.SpecialDayRecurrenceID))
                            {
                                temp_special_assignment.SpecialDaySchedule.RecurrenceGroups.Remove(temp_special_assignment.SpecialDayRecurrenceID);
                            }

                            if (temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                            {
                                temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + temp_special_assignment.SpecialDayName + ". ", "");
                            }

                            // The entry leaves the table here. Result is set, but the dialog stays
                            // open so the yearly list can also be cleaned below.
                            oriSpecialAssignmentTable.Remove(temp_special_assignment);

                            Result = MessageBoxResult.No;
                        }

                        // The entry is already out of the table when this runs.
                        // ObservableCollection.Remove then returns false and raises no change
                        // notification, so the second Remove is harmless.
                        if (temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate != null)
                        {
                            List<string> list = new List<string>();
                            foreach (string date in temp_special_assignment.SpecialDayDate)
                            {
                                list.Add(date);
                            }

                            foreach (string date in list)
                            {
                                if (temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate.Contains(date))
                                {
                                    temp_special_assignment.SpecialDaySchedule.DayScheduleYearlyDate.Remove(date);
                                }

                                if (temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + date + ". "))
                                {
                                    temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + date + ". ", "");
                                }
                            }

                            if (temp_special_assignment.SpecialDaySchedule.DateRun.Contains(" " + temp_special_assignment.SpecialDayName + ". "))
                            {
                                temp_special_assignment.SpecialDaySchedule.DateRun = temp_special_assignment.SpecialDaySchedule.DateRun.Replace(" " + temp_special_assignment.SpecialDayName + ". ", "");
                            }

                            // This is the same table removal as above, and it covers entries whose
                            // schedule had no one-time list.
                            oriSpecialAssignmentTable.Remove(temp_special_assignment);

                            Result = MessageBoxResult.No;
                            this.Close();

                            return;
                        }
                    }
                }
            }

            // This is reached when no view model, no table, an empty name or no matching entry was
            // found, or when the schedule had no yearly list. The dialog closes with No.
            Result = MessageBoxResult.No;
            this.Close();
        }

        /// <summary>
        /// Closes without touching the table or any schedule, since those are only changed by the
        /// add, save and remove handlers. The clicked schedule is cleared, but
        /// CalendarClickedSpecialDay is left as SetScheduleDetails set it.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;

            ScheduleViewModel scheduleViewModel = (ScheduleViewModel)DataContext;

            if (scheduleViewModel != null)
            {
                scheduleViewModel.CalendarClickedSpecialSchedule = null;     
            }

            this.Close();
        }

        /// <summary>
        /// Creates a new special-day entry for the picked date on the selected schedule and appends
        /// it to the table. It needs a view model, a table, a non-empty name, a selected schedule
        /// and one ticked radio. Otherwise the dialog stays open and Result is not touched.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ScheduleViewModel scheduleViewModel = (ScheduleViewModel)DataContext;

            if (scheduleViewModel != null)
            {
                ObservableCollection<SpecialAssignItemModel> oriSpecialAssignmentTable = scheduleViewModel.SpecialAssignmentTable;

                if (oriSpecialAssignmentTable != null)
                {
	                // This stays 0 unless a recurrence group is created below, and the new entry
	                // stores whatever value it ends with.
	                ushort recurrenceID = 0;

                    if (dayname.Text != "" && comSchedule.SelectedItem != null)
                    {
                        if (annual.IsChecked == true || onetime.IsChecked == true)
                        {
                            DaySheduleModel scheduleModel = (DaySheduleModel)comSchedule.SelectedItem;
                            List<string> selectedDateList = new List<string>();
                            List<string> selectedDateList_NoZero = new List<string>();

                            schedule_type_t tempScheduleType = schedule_type_t.SCHEDULE_TYPE_LAST;
                            string tempScheduleTypeDisp = "";

                            // Onetime entries store the full unpadded month/day/year on the
                            // schedule's one-time list. Annual entries store only month/day on its
                            // yearly list.
                            if (onetime.IsChecked == true)
                            {
                                // Two separate lists with the same content are built. The schedule
                                // and any recurrence group get selectedDateList, while the entry
                                // gets its own list, so later removals from the entry's dates
                                // leave the group's list alone.
                                selectedDateList.Add(selectedDateNumbers_NoZero);
                                selectedDateList_NoZero.Add(selectedDateNumbers_NoZero);

                                tempScheduleType = schedule_type_t.SCHEDULE_TYPE_ONETIME;
                                tempScheduleTypeDisp = "Onetime";

                                if (scheduleModel.DayScheduleOnetimeDate == null)
                                {
                                    scheduleModel.DayScheduleOnetimeDate = new List<string>();
                                }

                                // AddRange copies the elements into the schedule's list and adds
                                // without checking for duplicates. Adding the same date twice
                                // leaves it listed twice.
                                scheduleModel.DayScheduleOnetimeDate.AddRange(selectedDateList);

                                // A recurrence group is made only when more than one date is
                                // listed.
                                if (selectedDateList.Count > 1)
                                {
	                                if (scheduleModel.RecurrenceGroups == null)
	                                {
                                        scheduleModel.RecurrenceGroups = new Dictionary<Int32, List<string>>();
	                                }

                                    List<int> usedRecurrenceIds = new List<int>();
                                    for (int i = 0; i < oriSpecialAssignmentTable.Count; i++)
                                    {
		                                usedRecurrenceIds.Add(oriSpecialAssignmentTable[i].SpecialDayRecurrenceID);
                                    }

	                                // This takes the lowest ID from 1 to 65535 that no table entry
	                                // already uses. For example, used IDs 0, 1 and 2 yield 3.
	                                // First throws InvalidOperationException if all 65535 are
	                                // taken.
	                                recurrenceID = (ushort)Enumerable.Range(1, 65535).Except(usedRecurrenceIds).First();
                                    scheduleModel.RecurrenceGroups.Add(recurrenceID, selectedDateList);
                                }

                                // The name is appended as a " name. " token only when absent,
                                // matching the token format the save and remove handlers strip.
                                if (!scheduleModel.DateRun.Contains(" " + dayname.Text + ". "))
                                {
                                    scheduleModel.DateRun = scheduleModel.DateRun + " " + dayname.Text + ". ";
                                }
                            }
                            else
                            {
                                // Annual entries use the month/day form, such as 3/7 for month 03
                                // and day 07, so they match every year.
                                selectedDateList.Add(selectedDateNumbers_NoZero_NoYear);
                                selectedDateList_NoZero.Add(selectedDateNumbers_NoZero_NoYear);

                                tempScheduleType = schedule_type_t.SCHEDULE_TYPE_ANNUAL;
                                tempScheduleTypeDisp = "Annual";

                                if (scheduleModel.DayScheduleYearlyDate == null)
                                {
                                    scheduleModel.DayScheduleYearlyDate = new List<string>();
                                }

                                scheduleModel.DayScheduleYearlyDate.AddRange(selectedDateList);

                                if (!scheduleModel.DateRun.Contains(" " + dayname.Text + ". "))
                                {
                                    scheduleModel.DateRun = scheduleModel.DateRun + " " + dayname.Text + ". ";
                                }
                            }

                            // The new entry holds the name, its own date list, the schedule type
                            // and display text ("Onetime" or "Annual"), the schedule object and
                            // the recurrence ID.
                            oriSpecialAssignmentTable.Add(new SpecialAssignItemModel(dayname.Text, selectedDateList_NoZero, 
                                tempScheduleType, tempScheduleTypeDisp, scheduleModel, recurrenceID));

                            Result = MessageBoxResult.OK;
                            this.Close();

                            return;
                        }
                    }
                }
            }
        }

        #endregion

        private void AllCheckBoxes_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButton currentRadioBtn = (RadioButton)sender;
            }
        }

        /// <summary>
        /// Lets the user drag the window by pressing the left button anywhere on it that passes the
        /// event up.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so this
            // check is needed.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Accepts only the ASCII characters '0' to '9', so other Unicode digits fail. An empty
        /// string returns true, because the loop never runs.
        /// </summary>
        private static bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the button states after a radio change. If the radios, schedule and name all
        /// equal their opening values, only btnNo is enabled. Otherwise btnNo is disabled and
        /// btnYes is enabled unless the dialog opened with no entry. btnOk is enabled only when a
        /// radio differs from its opening state.
        /// </summary>
        private void One_Time_Checked(object sender, RoutedEventArgs e)
        {
            // This skips events raised while InitializeComponent and SetScheduleDetails set up the
            // controls, before the baselines exist.
            if (b_firstLoad == false)
            {
                // Named elements can still be null while the XAML is loading, and any event
                // reaching here then is ignored.
                if (onetime != null && annual != null && comSchedule != null && dayname != null)
                {
                    // The schedule is compared by reference to the object recorded at open.
                    // Reselecting that same object counts as unchanged.
                    if (onetime.IsChecked == b_onetimeIsChecked && annual.IsChecked == b_annualIsChecked && 
                        comSchedule.SelectedItem == _oriAssignedSpecialScheduel && dayname.Text == _oriDayName)
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = true;
                            btnYes.IsEnabled = false;
                            btnOk.IsEnabled = false;

                            return;
                        }
                    }
                    else
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = false;

                            // For a date that had no entry, nothing can be saved, so btnYes never
                            // turns on here.
                            if (!b_startNoSchedule)
                            {
                                btnYes.IsEnabled = true;
                            }

                            // For example, ticking onetime when annual was ticked at open makes
                            // both tests differ, so btnOk turns on. Changing only the name or
                            // schedule leaves btnOk off.
                            if (onetime.IsChecked != b_onetimeIsChecked ||
                                annual.IsChecked != b_annualIsChecked)
                            {
                                btnOk.IsEnabled = true;

                                return;
                            }

                            btnOk.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This applies the same button rules as One_Time_Checked to the annual radio. Any change
        /// to these rules has to be made in all four change handlers to keep them consistent.
        /// </summary>
        private void Yearly_Checked(object sender, RoutedEventArgs e)
        {
            if (b_firstLoad == false)
            {
                if (onetime != null && annual != null && comSchedule != null && dayname != null)
                {
                    if (onetime.IsChecked == b_onetimeIsChecked && annual.IsChecked == b_annualIsChecked && 
                        comSchedule.SelectedItem == _oriAssignedSpecialScheduel && dayname.Text == _oriDayName)
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = true;
                            btnYes.IsEnabled = false;
                            btnOk.IsEnabled = false;

                            return;
                        }
                    }
                    else
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = false;

                            if (!b_startNoSchedule)
                            {
                                btnYes.IsEnabled = true;
                            }

                            if (onetime.IsChecked != b_onetimeIsChecked ||
                                annual.IsChecked != b_annualIsChecked)
                            {
                                btnOk.IsEnabled = true;

                                return;
                            }

                            btnOk.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This applies the same button rules after the combo selection changes. The schedule read
        /// into selectedSchedule is not used by the comparisons.
        /// </summary>
        private void comSchedule_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (b_firstLoad == false)
            {
                DaySheduleModel selectedSchedule = (DaySheduleModel)comSchedule.SelectedItem;

                if (onetime != null && annual != null && comSchedule != null && dayname != null)
                {
                    if (onetime.IsChecked == b_onetimeIsChecked && annual.IsChecked == b_annualIsChecked && 
                        comSchedule.SelectedItem == _oriAssignedSpecialScheduel && dayname.Text == _oriDayName)
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = true;
                            btnYes.IsEnabled = false;
                            btnOk.IsEnabled = false;

                            return;
                        }
                    }
                    else
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = false;

                            if (!b_startNoSchedule)
                            {
                                btnYes.IsEnabled = true;
                            }

                            if (onetime.IsChecked != b_onetimeIsChecked ||
                                annual.IsChecked != b_annualIsChecked)
                            {
                                btnOk.IsEnabled = true;

                                return;
                            }

                            btnOk.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This applies the same button rules after each keystroke in the name box. Restoring the
        /// original text exactly brings the buttons back to the opening state.
        /// </summary>
        private void dayname_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (b_firstLoad == false)
            {
                if (onetime != null && annual != null && comSchedule != null && dayname != null)
                {
                    if (onetime.IsChecked == b_onetimeIsChecked && annual.IsChecked == b_annualIsChecked && 
                        comSchedule.SelectedItem == _oriAssignedSpecialScheduel && dayname.Text == _oriDayName)
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = true;
                            btnYes.IsEnabled = false;
                            btnOk.IsEnabled = false;
                        }
                    }
                    else
                    {
                        if (btnNo != null)
                        {
                            btnNo.IsEnabled = false;

                            if (!b_startNoSchedule)
                            {
                                btnYes.IsEnabled = true;
                            }

                            if (onetime.IsChecked != b_onetimeIsChecked ||
                                annual.IsChecked != b_annualIsChecked)
                            {
                                btnOk.IsEnabled = true;

                                return;
                            }

                            btnOk.IsEnabled = false;
                        }
                    }
                }
            }
        }
    }

}
