/*
 * Lets the user list special days and assign a day schedule to each. Each row of the view model's
 * SpecialAssignmentTable holds a day name, its dates, a one-time or annual recurrence, the chosen
 * DaySheduleModel and a recurrence-group ID. Adding a row, choosing a schedule in a row's combo
 * box, clearing it with Image7 and deleting a row all keep that schedule's bookkeeping in step
 * with the row. That bookkeeping covers the schedule's yearly or one-time date lists, its
 * RecurrenceGroups keyed by ID, and the " Name. " tokens in its DateRun text. Every change sets
 * the main document's Dirty flag, and most changes raise ExecuteMethod so listeners can redraw a
 * calendar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using System.Collections.ObjectModel;
using PC_Config_Software.App;
using Fresco.Utils.ViewModel;
using Fresco.Utils;



namespace Fresco.AssignSpecial
{
    public static class CollectionData
    {
        /// <summary>
        /// Builds a new dictionary on every call, keyed 1 to 4 with no 0 key, so a caller that
        /// edits the result does not change what the next caller gets.
        /// </summary>
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>()
            {
                {1, "Weekday Schedule"},
                {2, "Weekend Schedule"},
                {3, "Holiday Schedule"},
                {4, "Christmas Schedule"}
            };
        }
    }

    /// <summary>
    /// Interaction logic for AssignSpecial.xaml
    /// </summary>
    public partial class AssignSpecial : UserControl
    {
        /// <summary>
        /// The schedule a row was assigned before its combo box selection changed.
        /// SpecialCom_SelectionChanged strips the row's dates and name from this schedule before
        /// adding them to the new one.
        /// </summary>
        private DaySheduleModel _previousSpecialSchedule;
        /// <summary>
        /// Index into SpecialAssignmentTable of the selected row, or -1 when no row is selected.
        /// Delete and Image7 index the table with it directly.
        /// </summary>
        private int _currentSelectedDayindex = -1;
        /// <summary>
        /// Row selected when the control was last hidden, so the selection can be restored when it
        /// is shown again.
        /// </summary>
        private SpecialAssignItemModel _selectedSpecailAssignItem;
        /// <summary>
        /// Document whose Dirty flag is set after every change this control makes to the table or
        /// to a schedule.
        /// </summary>
        private MainDocumentClass mainDocument_Special;
 

        /// <summary>
        /// The control keeps the document so that later edits can mark it dirty.
        /// </summary>
        public AssignSpecial(MainDocumentClass mainDocument)
        {
            mainDocument_Special = mainDocument;
            this.InitializeComponent();
            // Runs after InitializeComponent because PreBindDays reads DataContext. Seeding only
            // happens if a ScheduleViewModel is already set at this point.
            PreBindDays();
        }


      
        /// <summary>
        /// Appends six preset holidays to the table, each with no schedule and recurrence ID 0. It
        /// runs once from the constructor, and calling it again would add duplicate rows.
        /// </summary>
        private void PreBindDays()
        {
            // A hard cast, so a DataContext of any other type throws InvalidCastException, while
            // null skips the seeding.
            ScheduleViewModel spVM = (ScheduleViewModel)this.DataContext;
            if (spVM != null)
            {
                 //pre set display

                
                List<string> op = new List<string>() { { "1/1" } };
                // Annual rows store month/day without a year, so the same string matches every
                // year in the yearly date list.
                spVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                    "New Year",
                    op,
                    schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                    "Annual",
                    null,0));

                // One explicit month/day/year date per year, eleven in all, for a holiday whose
                // date moves from year to year.
                List<string> op2 = new List<string>() {{"5/26/2014"},{"5/25/2015"},{"5/30/2016"},{"5/29/2017"},
                    {"5/28/2018"},{"5/27/2019"},{"5/25/2020"},{"5/31/2021"},{"5/30/2022"},
                    {"5/29/2023"},{"5/27/2024"}  
                };

                // The stored type is ONETIME while the display text says "Annual". Every branch in
                // this class tests SpecialDayRecurrence, so this row is handled as one-time, and
                // its eleven dates become one recurrence group once a schedule is chosen.
                spVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                    "Memorial",
                    op2,
                    schedule_type_t.SCHEDULE_TYPE_ONETIME,
                    "Annual",
                    null,0));
                

                 List<string> op3 = new List<string>() { { "7/4" } };
                spVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                    "Independence",
                    op3,
                    schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                    "Annual",
                    null,0));

                    List<string> op4 = new List<string>() { { "11/11" } };
                    spVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "Veterans",
                        op4,
                        schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                        "Annual",
                        null,0));

                    List<string> op5 = new List<string>() { {"11/27/2014"},{"11/26/2015"},{"11/24/2016"},{"11/23/2017"},
                    {"11/22/2018"},{"11/28/2019"},{"11/26/2020"},{"11/25/2021"},{"11/24/2022"},
                    {"11/23/2023"},{"11/28/2024"} 
                };
                // Like Memorial: a one-time row with eleven dated entries that is treated as a
                // group when assigned.
                spVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                    "Thanksgiving",
                    op5,
                    schedule_type_t.SCHEDULE_TYPE_ONETIME,
                    "Annual",
                    null,0));

                    List<string> op6 = new List<string>() { { "12/25" } };
                    // Fixed-date holiday seeded as annual with a single month/day entry.
                    spVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                        "Christmas",
                        op6,
                        schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                        "Annual",
                        null,0));
                   

                
                
               
            }
        }



       

         /// <summary>
         /// Adds a row from values staged in Utilities static fields, then attaches the dates to
         /// the pending NewSpecialSchedule. A row is only added when that schedule is non-null, and
         /// it is then cleared so each pending schedule is used once.
         /// </summary>
         private void btnDayAdd_Click(object sender, RoutedEventArgs e)
        {
            // Marks the click handled so the routed event does not bubble further.
            e.Handled = true;
            MessageBoxResult R1 =  Fresco.Utils.CustomDialog.schedulerMessageBox.Show("Add a new special day", " ",
                      MessageBoxButton.OKCancel);
            if (R1 == MessageBoxResult.OK)
            {
                String dayOftheDay = Utilities.SpecialNameOfDay;
                schedule_type_t recurrenceIndex = schedule_type_t.SCHEDULE_TYPE_LAST;
                String strrecurrenceIndex = "";
                // Maps the staged index to a recurrence type. For example, 1 gives ONETIME with
                // text "Onetime" and 2 gives ANNUAL with "Annual". 0 gives NONE with empty text,
                // and any other value, including the reset value -1, leaves SCHEDULE_TYPE_LAST.
                switch(Utilities.SpecialRecurrenceIndex)
                {
                case 0:
                    recurrenceIndex = schedule_type_t.SCHEDULE_TYPE_NONE;
                    break;
                case 1:
                    recurrenceIndex = schedule_type_t.SCHEDULE_TYPE_ONETIME;
                    strrecurrenceIndex = "Onetime";
                    break;
                case 2:
                    recurrenceIndex = schedule_type_t.SCHEDULE_TYPE_ANNUAL;
                    strrecurrenceIndex = "Annual";
                    break;
                default:
                    break;
                }

                List<String> dateOftheDay = new List<string>();
                List<string> sDates = new List<string>();
                // A typed date wins. With no typed date, the dates and display text come from the
                // holiday chosen in the context menu, looked up by name in HolidayData.
                if (Utilities.SpecialDateOfDay != "")
                {
                    dateOftheDay.Add(Utilities.SpecialDateOfDay);
                    sDates.Add(Utilities.SpecialDateOfDay);
                }
                else
                {
                    dateOftheDay = HolidayData.Getdates()[Utilities.ContextMenuHoliday];
                    sDates = HolidayData.Getdates()[Utilities.ContextMenuHoliday];
                    strrecurrenceIndex = Utilities.RecurrenceIndexDisp;
                }

                // The staged values are reset before the view model is checked, so they are
                // consumed even when no row ends up being added.
                Utilities.ContextMenuHoliday = "";
                Utilities.RecurrenceIndexDisp = "";
                Utilities.SpecialNameOfDay = "";
                Utilities.SpecialDateOfDay = "";
                Utilities.SpecialRecurrenceIndex = -1;

                 ScheduleViewModel spVM = (ScheduleViewModel)this.DataContext;
            if(spVM !=null)
             {
              if(spVM.NewSpecialSchedule !=null)
              {
                // 0 means the row belongs to no recurrence group. It stays 0 for annual days and
                // for single-date one-time days.
                UInt16 recurrenceID = 0;
                if (recurrenceIndex == schedule_type_t.SCHEDULE_TYPE_ONETIME)
                {
                    if (spVM.NewSpecialSchedule.DayScheduleOnetimeDate == null)
                    {
                        spVM.NewSpecialSchedule.DayScheduleOnetimeDate = new List<string>();
                    }
                    // AddRange copies the dates into the schedule's own list, creating that list
                    // on first use.
                    spVM.NewSpecialSchedule.DayScheduleOnetimeDate.AddRange(dateOftheDay);
                    
                    // Only a one-time day with several dates gets a group, so that all of its
                    // dates can later be found and removed together.
                    if(dateOftheDay.Count()>1)
                    {
                       if (spVM.NewSpecialSchedule.RecurrenceGroups == null)
                       {
                           spVM.NewSpecialSchedule.RecurrenceGroups = new Dictionary<int, List<string>>();
                       }
                    
                       List<Int32> IDs = new List<Int32>();
                       for (int i = 0; i < spVM.SpecialAssignmentTable.Count; i++)
                        {
                           IDs.Add(spVM.SpecialAssignmentTable[i].SpecialDayRecurrenceID);
                        }

                       // Picks the smallest ID from 1 to 65535 not used by any row. For example,
                       // existing IDs {0, 0, 1, 3} give 2. The range starts at 1 so an ID is never
                       // 0, and First throws InvalidOperationException if every value is taken.
                       recurrenceID = (UInt16)Enumerable.Range(1, 65535).Except(IDs).First();

                       // The group's key is the new ID and its value is the same date list that
                       // was added to the one-time dates.
                       spVM.NewSpecialSchedule.RecurrenceGroups.Add((Int32)recurrenceID, dateOftheDay);
                    }
                
                }

                // Annual dates go to the yearly list instead of the one-time list, and no group is
                // made for them.
                if (recurrenceIndex == schedule_type_t.SCHEDULE_TYPE_ANNUAL)
                {
                    if (spVM.NewSpecialSchedule.DayScheduleYearlyDate == null)
                    {
                        spVM.NewSpecialSchedule.DayScheduleYearlyDate = new List<string>();
                    }
                    
                    spVM.NewSpecialSchedule.DayScheduleYearlyDate.AddRange(dateOftheDay); 
                }

                // For a typed date, sDates is a separate list from dateOftheDay, so the row's
                // dates and the group's dates are distinct list objects.
                spVM.SpecialAssignmentTable.Add(new SpecialAssignItemModel(
                    dayOftheDay,
                    sDates,
                    recurrenceIndex,
                    strrecurrenceIndex,
                    spVM.NewSpecialSchedule,recurrenceID));
                spVM.NewSpecialSchedule = null;
                mainDocument_Special.Dirty = true;
              }
                
             }
            }
            // Focus goes back to the day list whether or not a row was added.
            specialDayList.Focus();
        }

        /// <summary>
        /// After a Yes answer, removes the selected row and first undoes its effect on its assigned
        /// schedule. The row's dates, its recurrence group and its DateRun name token all leave
        /// that schedule.
        /// </summary>
        private void btnDayDeleteConfirm_Click(object sender, RoutedEventArgs e)
        {
           
            MessageBoxResult R1 =  Fresco.Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Delete the selected day?", " ",
                      MessageBoxButton.YesNo);
            if (R1 == MessageBoxResult.Yes)
            {
                ScheduleViewModel spVM = (ScheduleViewModel)this.DataContext;
                if (spVM != null)
                {
                    ObservableCollection<SpecialAssignItemModel> specialAssignmentTable = spVM.SpecialAssignmentTable;
                    // Requires a selected row. The index comes from the day list's SelectedIndex,
                    // so the list must show the table in the same order.
                    if (specialAssignmentTable != null && specialAssignmentTable.Count > 0 && _currentSelectedDayindex >= 0)
                    {
                        DaySheduleModel daySheduleSelected = specialAssignmentTable[_currentSelectedDayindex].SpecialDaySchedule;
                        if (daySheduleSelected != null)
                        {
                            {
                                if (specialAssignmentTable[_currentSelectedDayindex].SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ANNUAL && daySheduleSelected.DayScheduleYearlyDate != null)
                                {
                                    // Copying the row's dates first means the loop enumerates a
                                    // snapshot, so removing from the schedule's list cannot break
                                    // the enumeration even if both are the same list.
                                    List<string> dateList = new List<string>();
                                    foreach (var item in specialAssignmentTable[_currentSelectedDayindex].SpecialDayDate)
                                    {
                                        dateList.Add(item);
                                    }

                                    foreach (var item in dateList)
                                    {
                                        daySheduleSelected.DayScheduleYearlyDate.Remove(item);
                                    }
                                }

                              
                                // One-time rows remove their dates from the one-time list and,
                                // when there are several dates, also drop their group.
                                if (specialAssignmentTable[_currentSelectedDayindex].SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ONETIME && daySheduleSelected.DayScheduleOnetimeDate != null)
                                {
                                    List<string> dateList = new List<string>();
                                    foreach (var item in specialAssignmentTable[_currentSelectedDayindex].SpecialDayDate)
                                    {
                                        dateList.Add(item);
                                    }

                                    foreach (var item in dateList)
                                    {
                                        daySheduleSelected.DayScheduleOnetimeDate.Remove(item);
                                    }

                                    
                                   //delete group memeber
                                    if(dateList.Count >1)
                                    {

                                    if (daySheduleSelected.RecurrenceGroups == null)
                                    {
                                        daySheduleSelected.RecurrenceGroups = new Dictionary<Int32, List<string>>();
                                    }
                                     // Finds the group by its first date. If none matches,
                                     // FirstOrDefault yields a pair with Key 0, and since
                                     // allocated IDs start at 1, the Remove below then removes
                                     // nothing.
                                     KeyValuePair<Int32, List<string>> result1 = daySheduleSelected.RecurrenceGroups.Where(ds =>
                                        ds.Value.Contains(dateList[0])).FirstOrDefault();
 			                         // The key is narrowed to UInt16 and widened back to int for
 			                         // the Int32-keyed dictionary. This round trip keeps values
 			                         // from 0 to 65535 unchanged.
 			                         daySheduleSelected.RecurrenceGroups.Remove((UInt16)result1.Key);
                                      
                                     // Resets the row's ID so the number can be reused by the next
                                     // allocation.
                                     specialAssignmentTable[_currentSelectedDayindex].SpecialDayRecurrenceID = 0;
                                     
                                    }
                                    
                                }
                                // DateRun lists assigned days as " Name. " tokens. For example, "
                                // Veterans.  Christmas. " becomes " Christmas. " after Veterans is
                                // removed. Replace removes every occurrence of the token.
                                if (daySheduleSelected.DateRun.Contains(" " + specialAssignmentTable[_currentSelectedDayindex].SpecialDayName + ". "))
                                {
                                    daySheduleSelected.DateRun = daySheduleSelected.DateRun.Replace(" " + specialAssignmentTable[_currentSelectedDayindex].SpecialDayName + ". ", "");
                                }
                            }
                        }

                         // Dirty is set and the row is removed even when the row had no schedule.
                         mainDocument_Special.Dirty = true;
                        specialAssignmentTable.RemoveAt(_currentSelectedDayindex);
                        // Raises ExecuteMethod so listeners can redraw after the row is gone.
                        RefreshDockCalendarDockSpecial();
                    }
                }
            }
            specialDayList.Focus();
        }

        /// <summary>
        /// The index is kept only while an item is selected. When the selection is cleared, the
        /// index is reset to -1 so Delete and Image7 do nothing.
        /// </summary>
        private void specialDayList_SelectionChanged(object sender, SelectionChangedEventArgs e)  
        {
            if(specialDayList.SelectedItem!=null)
            {
                // SelectedIndex is used as a table index by the Delete and Image7 handlers, which
                // assumes the list is not sorted or filtered.
                _currentSelectedDayindex = specialDayList.SelectedIndex;
            }
            else
            {
                _currentSelectedDayindex = -1;
            }
        }

        /// <summary>
        /// Runs when a row's combo box picks a schedule. The row's dates and name token are moved
        /// from the schedule it had before to the newly chosen one, the row's recurrence group is
        /// rebuilt there, and the row's recurrence ID is updated.
        /// </summary>
        private void SpecialCom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScheduleViewModel spVM = (ScheduleViewModel)this.DataContext;
            if (spVM != null)
            {
                ObservableCollection<SpecialAssignItemModel> specialTable = spVM.SpecialAssignmentTable;
                bool groupexisted = false;
                UInt16 recurrenceID = 0; 
                ComboBox combox = (ComboBox)sender;
                if (combox != null && combox.DataContext != null)
                {
                    // WPF sets a detached item container's DataContext to its DisconnectedItem
                    // sentinel, whose type is MS.Internal.NamedObject. Such a call is ignored.
                    if (combox.DataContext.GetType().FullName == "MS.Internal.NamedObject")
                    {
                        return;
                    }
                    SpecialAssignItemModel spSelected = (SpecialAssignItemModel)combox.DataContext;
                    // The combo box's DataContext is the row itself, so its position in the table
                    // is found by reference.
                    int index = specialTable.IndexOf(spSelected);
                    DaySheduleModel daySheduleSelected = (DaySheduleModel)combox.SelectedItem;
                    // The schedule being replaced is taken from RemovedItems. This overwrites the
                    // value captured on mouse down and is null when nothing was removed.
                    _previousSpecialSchedule = e.RemovedItems.Count > 0 ? e.RemovedItems[0] as DaySheduleModel : null;
                    specialTable[index].SpecialDaySchedule = daySheduleSelected;

                    // One-time branch: remove from the previous schedule, then add to the new one.
                    if (specialTable[index].SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ONETIME)
                    {
                        //delet existed date and datesring
                        if (_previousSpecialSchedule != null)
                        {
                            // Dates are copied to a snapshot before the schedule lists are
                            // changed.
                            List<string> dateList = new List<string>();
                            foreach (var item in spSelected.SpecialDayDate)
                            {
                                dateList.Add(item);
                            }
                                                       
                            foreach (var item in dateList)
                            {
                                if(_previousSpecialSchedule.DayScheduleOnetimeDate!=null)
                                {
                                 _previousSpecialSchedule.DayScheduleOnetimeDate.Remove(item);
                                }
                            }
                            
                            //delete group memeber
                            if(dateList.Count>1)
                            {
                             if (_previousSpecialSchedule.RecurrenceGroups == null)
                             {
                                 _previousSpecialSchedule.RecurrenceGroups = new Dictionary<Int32, List<string>>();
                             }
                             // Drops the previous schedule's group containing the first date. No
                             // match gives Key 0, and removing key 0 has no effect.
                             KeyValuePair<Int32, List<string>> result1 = _previousSpecialSchedule.RecurrenceGroups.Where(ds =>
                                ds.Value.Contains(dateList[0])).FirstOrDefault();
 			                 _previousSpecialSchedule.RecurrenceGroups.Remove((UInt16)result1.Key);

                            }

                            // Strips the row's name token from the previous schedule's DateRun.
                            if (_previousSpecialSchedule.DateRun.Contains(" " + spSelected.SpecialDayName + ". "))
                            {
                                _previousSpecialSchedule.DateRun = _previousSpecialSchedule.DateRun.Replace(" " + spSelected.SpecialDayName + ". ", "");
                            }
                        }
                        //add new date and datesring to new schedule
                        if (specialTable[index].SpecialDaySchedule != null)
                        {
                            if (specialTable[index].SpecialDaySchedule.DayScheduleOnetimeDate == null)
                            {
                                specialTable[index].SpecialDaySchedule.DayScheduleOnetimeDate = new List<string>();
                            }
                            List<string> dateList = new List<string>();
                            foreach (var item in spSelected.SpecialDayDate)
                            {
                                dateList.Add(item);
                            }
                            foreach (var item in dateList)
                            {
                                // Dates already in the new schedule's one-time list are skipped,
                                // so choosing the same schedule again adds no duplicates.
                                if (!(specialTable[index].SpecialDaySchedule.DayScheduleOnetimeDate.Contains(item)))
                                {
                                    specialTable[index].SpecialDaySchedule.DayScheduleOnetimeDate.Add(item);
                                }
                            }


                            // Only multi-date one-time rows get a group.
                            if(dateList.Count>1)
                            {
                                if (specialTable[index].SpecialDaySchedule.RecurrenceGroups == null)
                                {
                                    specialTable[index].SpecialDaySchedule.RecurrenceGroups = new Dictionary<Int32, List<string>>();
                                }

                               // If any existing group already contains the first date,
                               // groupexisted is set, and neither a new group nor a new ID is
                               // created.
                               foreach(var item in specialTable[index].SpecialDaySchedule.RecurrenceGroups)
                               {
                                if(item.Value.Contains(dateList[0]))
                                {
                                    groupexisted = true;
                                    break;
                                }
                               }
                              
                               if(!groupexisted)
                               {
                                 if (specialTable[index].SpecialDaySchedule.RecurrenceGroups == null)
                                    {
                                        specialTable[index].SpecialDaySchedule.RecurrenceGroups = new Dictionary<Int32, List<string>>();
                                    }
                                 List<Int32> IDs = new List<Int32>();
                                 for (int i = 0; i < specialTable.Count; i++)
                                 {
                                    IDs.Add(specialTable[i].SpecialDayRecurrenceID);
                                 }

                                 // Smallest free ID among all rows. The current row's own old ID
                                 // is still in IDs at this point, so it is not reused. For
                                 // example, if this row holds 2 and others hold 1, the result is
                                 // 3.
                                 recurrenceID = (UInt16)Enumerable.Range(1, 65535).Except(IDs).First();

                                 // The group value is the snapshot list, so it is not the row's
                                 // own SpecialDayDate list.
                                 specialTable[index].SpecialDaySchedule.RecurrenceGroups.Add((Int32)recurrenceID, dateList);
                               }
                            }

                            // Appends the name token once. For example, " Memorial. " is added
                            // only if it is not already in DateRun.
                            if (!specialTable[index].SpecialDaySchedule.DateRun.Contains(" " + spSelected.SpecialDayName + ". "))
                            {
                                specialTable[index].SpecialDaySchedule.DateRun += " " + spSelected.SpecialDayName + ". ";
                            }
                        }
                    }

                    // Annual branch: there are no groups. Besides the name token, " date. " tokens
                    // for each of the row's dates are also stripped from the previous schedule's
                    // DateRun.
                    if (specialTable[index].SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ANNUAL)
                    {
                        //delet existed date and datesring
                        if (_previousSpecialSchedule != null)
                        {
                            List<string> dateList = new List<string>();
                            foreach (var item in spSelected.SpecialDayDate)
                            {
                                dateList.Add(item);
                            }
                            foreach (var item in dateList)
                            {
                                if (_previousSpecialSchedule.DayScheduleYearlyDate != null)
                                {
                                    _previousSpecialSchedule.DayScheduleYearlyDate.Remove(item);
                                }

                                // Removes tokens such as " 12/25. " that name a date rather than a
                                // day.
                                if (_previousSpecialSchedule.DateRun.Contains(" " + item + ". ")) 
                                {
                                    _previousSpecialSchedule.DateRun = _previousSpecialSchedule.DateRun.Replace(" " + item + ". ", "");
                                }
                            }

                            if (_previousSpecialSchedule.DateRun.Contains(" " + spSelected.SpecialDayName + ". "))
                            {
                                _previousSpecialSchedule.DateRun = _previousSpecialSchedule.DateRun.Replace(" " + spSelected.SpecialDayName + ". ", "");
                            }
                        }
                        //add new date and datesring to new schedule
                        if (specialTable[index].SpecialDaySchedule != null)
                        {
                            if (specialTable[index].SpecialDaySchedule.DayScheduleYearlyDate == null)
                            {
                                specialTable[index].SpecialDaySchedule.DayScheduleYearlyDate = new List<string>();
                            }
                            List<string> dateList = new List<string>();
                            foreach (var item in spSelected.SpecialDayDate)
                            {
                                dateList.Add(item);
                            }
                            foreach (var item in dateList)
                            {
                                if (!(specialTable[index].SpecialDaySchedule.DayScheduleYearlyDate.Contains(item)))
                                {
                                    specialTable[index].SpecialDaySchedule.DayScheduleYearlyDate.Add(item);
                                }
                            }

                            // The new schedule gains only the name token, not date tokens.
                            if (!specialTable[index].SpecialDaySchedule.DateRun.Contains(" " + spSelected.SpecialDayName + ". "))
                            {
                                specialTable[index].SpecialDaySchedule.DateRun += (" " + spSelected.SpecialDayName + ". ");
                            }
                        }
                    }

                     // When no existing group was found, the row takes recurrenceID. That is 0 for
                     // annual rows, for single-date rows, and when the new selection is null, and
                     // it is a fresh ID when a group was just created. An existing group leaves
                     // the row's ID unchanged.
                     if(!groupexisted)
                     {
                         spSelected.SpecialDayRecurrenceID = recurrenceID;
                     }
                    mainDocument_Special.Dirty = true;
                    RefreshDockCalendarDockSpecial();
                }
            }
        }

       
   
       
         /// <summary>
         /// Public entry point that raises ExecuteMethod, so outside code and the handlers here
         /// trigger the same listeners.
         /// </summary>
         public void RefreshDockCalendarDockSpecial()
        {
            OnExecuteMethod();
        }



        //Should other classes be able to listen to events?
        //  Make this public. Otherwise, keep it protected.
        public event EventHandler ExecuteMethod;

        //If the ExecuteMethod event is null, then nobody
        //  is listening, and we can't raise.
        //By making a separate protected virtual method, derived
        //  classes can override the event invocation behavior
        protected virtual void OnExecuteMethod()
        {
           if (ExecuteMethod != null)
           {
               ExecuteMethod(this, EventArgs.Empty);
           }
       }

        /// <summary>
        /// Re-reads the event list's default view, but only while a day is selected.
        /// </summary>
        public void Refresh()
        {
            
            if ( specialDayList.SelectedItem!=null)
            {
                
                ICollectionView view2 = CollectionViewSource.GetDefaultView(specialEventList.ItemsSource);
                if (view2 != null)
                {
                    view2.Refresh();
                }
            }
           
        }

        /// <summary>
        /// Clears the selected row's schedule assignment but keeps the row. The schedule loses the
        /// row's dates, date tokens, group and name token, then the row's schedule is set to null
        /// and both lists are redrawn.
        /// </summary>
        private void Image7_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ScheduleViewModel spVM = (ScheduleViewModel)this.DataContext;
            if (spVM != null)
            {
                ObservableCollection<SpecialAssignItemModel> specialTable = spVM.SpecialAssignmentTable;
                if (specialTable != null && specialTable.Count > 0 && _currentSelectedDayindex >= 0)
                {
                    DaySheduleModel daySheduleSelected = specialTable[_currentSelectedDayindex].SpecialDaySchedule;
                    if (daySheduleSelected != null)
                    {
                        if (specialTable[_currentSelectedDayindex].SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ANNUAL && daySheduleSelected.DayScheduleYearlyDate != null)
                            {
                                List<string> dateList = new List<string>();
                                foreach (var item in specialTable[_currentSelectedDayindex].SpecialDayDate)
                                {
                                    dateList.Add(item);
                                }

                                foreach (var item in dateList)
                                {
                                    daySheduleSelected.DayScheduleYearlyDate.Remove(item);

                                    // Unlike Delete, the " date. " tokens are also removed from
                                    // DateRun, in both the annual and one-time branches.
                                    if (daySheduleSelected.DateRun.Contains(" " + item + ". "))
                                    {
                                        daySheduleSelected.DateRun = daySheduleSelected.DateRun.Replace(" " + item + ". ", "");
                                    } 
                                }
                            }


                        if (specialTable[_currentSelectedDayindex].SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ONETIME && daySheduleSelected.DayScheduleOnetimeDate != null)
                            {
                                List<string> dateList = new List<string>();
                                foreach (var item in specialTable[_currentSelectedDayindex].SpecialDayDate)
                                {
                                    dateList.Add(item);
                                }
                                //delete group memeber
                                if(dateList.Count >1)
                                {

                                if (daySheduleSelected.RecurrenceGroups == null)
                                {
                                    daySheduleSelected.RecurrenceGroups = new Dictionary<Int32, List<string>>();
                                }
                                 // The group is looked up by the first date. A miss gives Key 0,
                                 // and removing key 0 has no effect.
                                 KeyValuePair<Int32, List<string>> result1 = daySheduleSelected.RecurrenceGroups.Where(ds =>
                                    ds.Value.Contains(dateList[0])).FirstOrDefault();
                                 daySheduleSelected.RecurrenceGroups.Remove((UInt16)result1.Key);
                                  
                                 specialTable[_currentSelectedDayindex].SpecialDayRecurrenceID = 0;
                                 
                                }
                                
                                foreach (var item in dateList)
                                {
                                    daySheduleSelected.DayScheduleOnetimeDate.Remove(item);

                                    if (daySheduleSelected.DateRun.Contains(" " + item + ". "))
                                    {
                                        daySheduleSelected.DateRun = daySheduleSelected.DateRun.Replace(" " + item + ". ", "");
                                    }
                                }
                            }

                        if (daySheduleSelected.DateRun.Contains(" " + specialTable[_currentSelectedDayindex].SpecialDayName + ". "))
                            {
                                daySheduleSelected.DateRun = daySheduleSelected.DateRun.Replace(" " + specialTable[_currentSelectedDayindex].SpecialDayName + ". ", "");
                            }
                      }

                    // Runs even when the row had no schedule, so the row always ends up
                    // unassigned.
                    specialTable[_currentSelectedDayindex].SpecialDaySchedule = null;

                    // Both default views are refreshed so the row and the event list show the
                    // cleared assignment.
                    ICollectionView view1 = CollectionViewSource.GetDefaultView(specialDayList.ItemsSource);
                    if (view1 != null)
                    {
                        view1.Refresh();
                    }

                    ICollectionView view = CollectionViewSource.GetDefaultView(specialEventList.ItemsSource);
                    if (view != null)
                    {
                        view.Refresh();
                    }

                    // Marks the document dirty, then notifies listeners.
                    mainDocument_Special.Dirty = true;

                    RefreshDockCalendarDockSpecial();
                }
            }
        }

        /// <summary>
        /// Records the row's current schedule before the combo box opens.
        /// SpecialCom_SelectionChanged later replaces this value with the one from RemovedItems.
        /// </summary>
        private void specialCom_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ComboBox combox = (ComboBox)sender;
            if (combox != null)
            {
                SpecialAssignItemModel spSelected = (SpecialAssignItemModel)combox.DataContext;
                // Only a non-null schedule is recorded, so a row without one leaves the earlier
                // value in place.
                if (spSelected.SpecialDaySchedule != null)
                {
                   _previousSpecialSchedule = spSelected.SpecialDaySchedule; 
                }

            }
        }

        #region Event Handlers ////////////////////////////////////


        /// <summary>
        /// The dialog's return value is discarded, so OK and Cancel take the same path here.
        /// </summary>
        private void HolidayAssignGear_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // invoke the dialog to change location and date format
            Fresco.Utils.SettingsDlg.SettingsDlg.Show("Time and Location ", " ", MessageBoxButton.OKCancel);
        }

        #endregion ///////////////////////////////////////////////////



       /// <summary>
       /// Refreshes the day list's default view when the view model and its table exist, so rows
       /// are rebuilt from the current table.
       /// </summary>
       public void UpdateSpecialDayList()
        {
            ScheduleViewModel spVM = (ScheduleViewModel)this.DataContext;
            if (spVM != null)
            {
                if (spVM.SpecialAssignmentTable != null)
                {
                   ICollectionView view = CollectionViewSource.GetDefaultView(specialDayList.ItemsSource);
                    if (view != null)
                    {
                        view.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the selection across hide and show. On hide the selected row is remembered. On
        /// show a lost selection is restored and the event list is refreshed.
        /// </summary>
        private void AssignSpecialwindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                if (specialDayList.SelectedItem == null)
                {
                    // Only restores when something was remembered. Otherwise the list stays
                    // unselected and Refresh is not called.
                    if (_selectedSpecailAssignItem != null)
                    {
                        specialDayList.SelectedItem = _selectedSpecailAssignItem;
                        Refresh();
                    }
                }
                else
                {
                    Refresh();
                }
            }
            else
            {
                // A hidden control with no selection keeps the previously remembered row.
                if (specialDayList.SelectedItem != null)
                {
                    _selectedSpecailAssignItem = (SpecialAssignItemModel)specialDayList.SelectedItem;
                }
            }
        }

        /// <summary>
        /// Marks the tunnelling left-button press handled, so left clicks never reach the event
        /// list or its items, and the list cannot be selected with the left mouse button.
        /// </summary>
        private void specialEventList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
             e.Handled = true;
        }







    }
}
