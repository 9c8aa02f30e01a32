/*
 * Provides the code-behind for a WPF user control that edits day schedules and the timed events
 * inside each schedule. The schedules come from scheduleComboBox's ItemsSource, and the events
 * come from the ScheduleViewModel set as eventListView's DataContext. The add and copy handlers
 * pick the lowest unused id, append to those observable collections and set Dirty on the shared
 * MainDocumentClass. Text and selection handlers check the hour, minute, AM/PM and offset fields,
 * then recompute the selected event's stored minutes through Utilities.GetEventTimeInMinutes and
 * refresh the list view. The parameter buttons first resolve an output capability for the chosen
 * zone, group or channel, and only then open the color, color temperature or delta UV dialogs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using PC_Config_Software.App;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using PC_Config_Software.Group;
using PC_Config_Software.Scene;
using PC_Config_Software.Room;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Inputs;
using PC_Config_Software.Scheduler.ScheduleCreator;
using Fresco.Utils;
using Fresco.Utils.ViewModel;
using Fresco.Utils.SettingsDlg;
namespace Fresco.ScheduleCreator
{
    /// <summary>
    /// Interaction logic for ScheduleCreator.xaml
    /// </summary>
    public partial class ScheduleCreator : UserControl
    {
        /// <summary>
        /// Index of the schedule last chosen in scheduleComboBox, or -1 before any choice.
        /// ScheduleCreator_IsVisibleChanged puts it back into the combo box each time the control
        /// is shown again.
        /// </summary>
        private int _selectedSchedule = -1;
        /// <summary>
        /// Raised through OnExecuteMethod whenever RefreshSmCalendar is called. In this control
        /// that call happens after a schedule and its assignments have been deleted.
        /// </summary>
        public event EventHandler ExecuteMethod = null;

        /// <summary>
        /// Selects the time field that the Up/Down buttons change: 0 is the hour, 1 the minute, 3
        /// AM/PM and 4 the offset. The mouse-up handlers on those fields set it. In time-clock mode
        /// only 0, 1 and 3 have an effect.
        /// </summary>
        int curFocusItem = 0;

        protected virtual void OnExecuteMethod()
        {

            // Checks for subscribers first, because invoking a delegate with no handlers attached
            // would throw NullReferenceException.
            if (ExecuteMethod != null)
                ExecuteMethod(this, EventArgs.Empty);
        }

        public void RefreshSmCalendar()
        {
            OnExecuteMethod();
        }


        /// <summary>
        /// Becomes true once the missing-location message for sunrise/sunset has been shown, so
        /// that message appears at most once while this control exists.
        /// </summary>
        private bool warningShown = false;
        bool selectionwarn = true;
        /// <summary>
        /// The shared document. It supplies system data, sunrise and sunset times, inputs and the
        /// color selector, and holds the Dirty flag that the edit handlers set.
        /// </summary>
        private MainDocumentClass mainDocument_Creator;

        public ScheduleCreator(PC_Config_Software.App.MainDocumentClass mainDocument)
        {
            // Assigned before InitializeComponent so the document is already set if a handler
            // wired in XAML runs while the control loads.
            mainDocument_Creator = mainDocument;
            // Required to initialize variables
            InitializeComponent();
        }
        #region graphics

        /// <summary>
        /// Plays the "sb" storyboard resource each time the control becomes visible; hiding the
        /// control does nothing here.
        /// </summary>
        private void ScheduleAssignmentwindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == true)
            {
                Storyboard sb = (Storyboard)this.TryFindResource("sb");
                sb.Begin();
            }
        }
        #endregion


        /// <summary>
        /// Steps the schedule selection back by one. With no selection (index -1) it jumps to the
        /// first entry, and at index 0 it stays where it is. Example: index 2 becomes 1, and
        /// _selectedSchedule follows.
        /// </summary>
        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            if (scheduleComboBox.SelectedIndex < 0)
            {
                scheduleComboBox.SelectedIndex = 0;
                _selectedSchedule = scheduleComboBox.SelectedIndex;
            }
            else if (scheduleComboBox.SelectedIndex >= 1)
            {
                scheduleComboBox.SelectedIndex--;
                _selectedSchedule = scheduleComboBox.SelectedIndex;
            }
        }

        /// <summary>
        /// Steps forward unless the last entry is already selected. With 3 items, index 2 stays at
        /// 2. With no selection (-1) and at least two items, -1 is less than Count-1, so the index
        /// becomes 0.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (scheduleComboBox.SelectedIndex < scheduleComboBox.Items.Count - 1)
            {
                scheduleComboBox.SelectedIndex++;
                _selectedSchedule = scheduleComboBox.SelectedIndex;
            }
        }

        #region  event editing

        private void btnSaveConfirm_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result =
              MessageBox.Show(
              "Save changes to the selected event?", "",
              MessageBoxButton.YesNo);

        }

        #endregion
        /// <summary>
        /// Appends a default event to the selected schedule: a time-clock event at 12:00 PM that
        /// sets a zone to level 100, using the lowest id not yet used in that event list. The new
        /// row is then scrolled into view, selected and focused. With no schedule selected, the
        /// user is asked to pick or create one instead.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // A null DataContext passes this cast and is caught by the check below; a DataContext
            // of any other type would make the cast throw.
            ScheduleViewModel scheduleView = (ScheduleViewModel)eventListView.DataContext;
            if (scheduleView != null)
            {
                if (scheduleView.CreatorSelectedSchedule != null)
                {
                    if (scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel != null)
                    {
                        EventListViewModel evListModel = scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel;
                        // Collects every id already in the event list so the first free id can be
                        // found.
                        List<int> temp = new List<int>();

                        for (int i = 0; i < evListModel.EventListCollection.Count; i++)
                        {
                            temp.Add((int)evListModel.EventListCollection[i].Event_id_id);
                        }

                        // Finds the lowest positive id missing from the list: ids {1, 2, 4} give
                        // 3, and an empty list gives 1. First throws InvalidOperationException if
                        // all ids from 1 to 65535 are taken.
                        ushort nextAvailableEventListId = (ushort)Enumerable.Range(1, 65535).Except(temp).First();

                        // Precomputes the stored minutes for the default 12:00 PM so the new
                        // event's minutes field agrees with its hour, minute and AM/PM text from
                        // the start.
                        ushort eventTime = Utilities.GetEventTimeInMinutes(event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK, mainDocument_Creator.SunriseMinutes, mainDocument_Creator.SunsetMinutes, "after", "12", "00", "PM");

                        // The arguments are positional, in the order the copy handler names them:
                        // time type, id, action, object type, warn, object id, parameter, hour,
                        // minute, AM/PM, name, five show-name fields, minutes, lower-byte object
                        // id, upper-byte room id, offset and a final null.
                        evListModel.EventListCollection.Add(
                            new EventListModel(
                            event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK,
                            nextAvailableEventListId,
                            action_type_t.ACTION_SET_LEVEL,
                            obj_type_t.OBJ_TYPE_ZONE,
                            0,
                            1, //Second to last char is the id for the parameter editor
                            100,//Needs to be set to level amount to start
                            "12",
                            "00",
                            "PM",
                            "",
                            null,
                            null,
                            null,
                            null,
                            null,
                            eventTime,
                            1,
                            1,
                            "after", null)
                        );

                        // The new event was appended, so it sits at index Count-1; prototypeIndex
                        // holds Count, and prototypeIndex-1 addresses the new row.
                        int prototypeIndex = eventListView.Items.Count;
                        if (prototypeIndex >= 1)
                        {
                            // UpdateLayout after ScrollIntoView makes the list build the row
                            // container for the last item. Without it, ContainerFromItem below may
                            // return null in a virtualized list, and the row would not get focus.
                            eventListView.ScrollIntoView(eventListView.Items[eventListView.Items.Count - 1]);
                            eventListView.UpdateLayout();
                            mainDocument_Creator.Dirty = true;
                            eventListView.SelectedItem = eventListView.Items[prototypeIndex - 1];

                            // If the container still does not exist, item stays null and only the
                            // list itself receives focus at the end.
                            ListViewItem item = (ListViewItem)eventListView.ItemContainerGenerator.ContainerFromItem(eventListView.SelectedItem);
                            if (item != null)
                                item.Focus();

                        }
                    }
                }
                else
                {
                    MessageBoxResult result =
                       MessageBox.Show(
                       "Please select or create a schedule to add events to.", "",
                       MessageBoxButton.OK);
                }
            }
            // Runs on every path, including when the DataContext is null or no schedule is
            // selected.
            eventListView.Focus();
        }

        /// <summary>
        /// Duplicates the selected event into the same schedule. The copy gets the next free id and
        /// an empty name, and every other field is taken from the view model's
        /// CreatorSelectedEvent. With no event selected nothing is added, but the list is still
        /// scrolled to its end and Dirty is set when it has rows.
        /// </summary>
        private void btnEventCopy_Click(object sender, RoutedEventArgs e)
        {
            ScheduleViewModel scheduleView = (ScheduleViewModel)eventListView.DataContext;
            if (scheduleView != null)
            {
                if (scheduleView.CreatorSelectedSchedule != null)
                {
                    if (scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel != null)
                    {
                        EventListViewModel evListModel = scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel;
                        List<int> temp = new List<int>();

                        for (int i = 0; i < evListModel.EventListCollection.Count; i++)
                        {
                            temp.Add((int)evListModel.EventListCollection[i].Event_id_id);
                        }

                        // Same lowest-free-id rule as in btnAdd_Click: existing ids {1, 3} give 2
                        // for the copy.
                        ushort nextAvailableEventListId = (ushort)Enumerable.Range(1, 65535).Except(temp).First();

                        if (eventListView.SelectedItem != null)
                        {
                            EventListModel selEv = scheduleView.CreatorSelectedEvent;
                            // The copy takes the new id; the selected event keeps its own id.
                            EventListModel ev = new EventListModel(
                                selEv.Event_id_time_type,
                                nextAvailableEventListId, //set next avialable id
                                selEv.Event_ActionType,
                                selEv.Event_Obj_type,
                                selEv.Event_Warn,
                                selEv.Event_Obj_id,
                                selEv.Event_Parameter,
                                selEv.Event_Time_Hr,
                                selEv.Event_Time_Min,
                                selEv.Event_Time_Ampm,
                                "", // leave blank, resets to autogenerated name
                                selEv.Event_lowerByteObjID_showName_zone,
                                selEv.Event_lowerByteObjID_showName_group,
                                selEv.Event_lowerByteObjID_showName_channel,
                                selEv.Event_lowerByteObjID_showName_scene,
                                selEv.Event_lowerByteObjID_showName_input,
                                selEv.Event_time_in_minutes,
                                selEv.Event_lowerByteObjID,
                                selEv.Event_upperByteRoomID,
                                selEv.Event_time_offset,
                                null);

                            // Appends the copy to the end of the list, so it appears below all
                            // existing events rather than next to the original.
                            evListModel.EventListCollection.Add(ev);
                        }

                        if (eventListView.Items.Count >= 1)
                        {
                            eventListView.ScrollIntoView(eventListView.Items[eventListView.Items.Count - 1]);
                            eventListView.UpdateLayout();
                            mainDocument_Creator.Dirty = true;
                        }
                    }
                }
                else
                {
                    MessageBoxResult result =
                       MessageBox.Show(
                       "Please select or create a schedule to add events to.", "",
                       MessageBoxButton.OK);
                }
            }
            eventListView.Focus();
        }

        /// <summary>
        /// Deletes the selected event after a Yes answer in ChangeSchNameDlg. With nothing
        /// selected, the message depends on the list: "No event to delete." when it is empty,
        /// otherwise a request to select an event.
        /// </summary>
        private void btnDeleteConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (eventListView.SelectedItem != null)
            {
                Boolean dX = Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Remove this event from the event list?", " ",
                   MessageBoxButton.YesNo) == MessageBoxResult.Yes;

                if (dX == true)
                {
                    ScheduleViewModel scheduleView = (ScheduleViewModel)eventListView.DataContext;
                    if (scheduleView != null)
                    {
                        if (scheduleView.CreatorSelectedSchedule != null)
                        {
                            if (scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel != null)
                            {
                                EventListViewModel evListModel = scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel;

                                if (eventListView.SelectedItem != null)
                                {
                                    // Remove matches by object reference on the selected row, and
                                    // on success the document is marked changed.
                                    evListModel.EventListCollection.Remove((EventListModel)eventListView.SelectedItem);
                                    mainDocument_Creator.Dirty = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (eventListView.Items.Count == 0)
                {
                    MessageBoxResult result =
                        MessageBox.Show(
                        "No event to delete.", "",
                        MessageBoxButton.OK);
                }
                else
                {
                    MessageBoxResult result =
                        MessageBox.Show(
                        "Please select an event to delete.", "",
                        MessageBoxButton.OK);
                }
            }
            eventListView.Focus();
        }

        #region schedule editing
        /// <summary>
        /// Deletes the selected schedule after a Yes answer. It removes the schedule from
        /// DayScheduleCollection, then removes each DailyAssignmentTable entry that carries the
        /// same Schedule_EventListID, marks the document dirty and calls RefreshSmCalendar so
        /// ExecuteMethod subscribers are notified.
        /// </summary>
        private void btnScheduleDeleteConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (scheduleComboBox.SelectedItem != null)
            {
                Boolean dX = Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Delete this schedule? Any related assignments will also be deleted.", " ",
                   MessageBoxButton.YesNo) == MessageBoxResult.Yes;

                if (dX == true)
                {
                    ScheduleViewModel scheduleView = (ScheduleViewModel)eventListView.DataContext;
                    if (scheduleView != null)
                    {
                        // The id is read before removal, because removing the selected item from
                        // the bound collection changes or clears SelectedItem.
                        ushort scheduleIDtoRemove = ((DaySheduleModel)scheduleComboBox.SelectedItem).Schedule_EventListID;
                        try
                        {
                            scheduleView.DayScheduleCollection.Remove((DaySheduleModel)scheduleComboBox.SelectedItem);
                        }
                        catch (Exception)
                        {
                            
                        }

                        // Every assignment that points at this event-list id is removed; the loop
                        // runs over a snapshot because removing from the collection while a
                        // foreach is running over it would throw.
                        if (scheduleView.DailyAssignmentTable.Count > 0 && scheduleView.DailyAssignmentTable.Where(ds => ds.Schedule_EventListID == scheduleIDtoRemove).FirstOrDefault() != null)
                        {
                            // Example: assignments with list ids 3, 5 and 3, and a removed id of
                            // 3, leave only the entry with 5.
                            foreach (DaySheduleModel dl in scheduleView.DailyAssignmentTable.ToList())
                            {
                                if (dl.Schedule_EventListID == scheduleIDtoRemove)
                                {
                                    scheduleView.DailyAssignmentTable.Remove(dl);
                                }
                            }
                            
                            mainDocument_Creator.Dirty = true;
                        }
                        // Set even when no assignment matched, because the schedule itself was
                        // removed.
                        mainDocument_Creator.Dirty = true;
                        RefreshSmCalendar();
                    }
                }
                else
                {
                    // Reached on a No answer; in that case nothing is removed.
                    if (scheduleComboBox.Items.Count == 0)
                    {
                        MessageBoxResult result =
                            MessageBox.Show(
                            "No schedule to delete.", "",
                            MessageBoxButton.OK);
                    }
                }
            }
            // Focus returns to the schedule combo box whatever the user answered.
            scheduleComboBox.Focus();
        }

        /// <summary>
        /// Creates a schedule after an OK answer. It builds a fresh event list with one default
        /// 12:00 PM zone-level event (id 1) and gives the schedule the lowest unused
        /// DaySchedule_id_id and Schedule_EventListID. The schedule is appended with the name in
        /// Utilities.ScheduleName and selected. ScheduleName is cleared afterwards on both the OK
        /// and Cancel paths.
        /// </summary>
        private void btnScheduleAddConfirm_Click(object sender, RoutedEventArgs e)
        {
            Boolean fX =
               Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Create a new schedule", " ",
               MessageBoxButton.OKCancel) ==
               MessageBoxResult.OK;

            if (fX == true)
            {
                // The cast reads the combo box's bound collection directly, so adding to it
                // updates the combo box and the model together; a null ItemsSource skips creation.
                ObservableCollection<DaySheduleModel> schedules = (ObservableCollection<DaySheduleModel>)scheduleComboBox.ItemsSource;
                if (schedules != null)
                {
                    EventListViewModel evListModel = new EventListViewModel();
                    ushort eventTime = Utils.Utilities.GetEventTimeInMinutes(event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK, mainDocument_Creator.SunriseMinutes, mainDocument_Creator.SunsetMinutes, "after", "12", "00", "PM");

                    // Id 1 is always free here, because this event list was created empty just
                    // above.
                    evListModel.EventListCollection.Add(
                        new EventListModel(
                        event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK,
                        1,
                        action_type_t.ACTION_SET_LEVEL,
                        obj_type_t.OBJ_TYPE_ZONE,
                        0,
                        1, //Second to last char is the id for the parameter editor
                        100,//Needs to be set to level amount to start
                        "12",
                        "00",
                        "PM",
                        "",
                        null,
                        null,
                        null,
                        null,
                        null,
                        eventTime,
                        1,
                        1,
                        "after", null)
                        );

                    List<int> temp = new List<int>();

                    for (int i = 0; i < schedules.Count; i++)
                    {
                        temp.Add((int)schedules[i].DaySchedule_id_id);
                    }

                    // Schedule ids are searched in 1 to 65535: existing ids {1, 2, 3} give 4.
                    ushort nextAvailableSchealeId = (ushort)Enumerable.Range(1, 65535).Except(temp).First();

                    temp.Clear();

                    for (int i = 0; i < schedules.Count; i++)
                    {
                        temp.Add((int)schedules[i].Schedule_EventListID);
                    }

                    // Event-list ids are limited to 1 to 255 so the value fits the byte cast:
                    // existing list ids {1, 3} give 2. First throws InvalidOperationException when
                    // all 255 are in use.
                    byte nextAvailableEventListId = (byte)Enumerable.Range(1, 255).Except(temp).First();

                    // The new schedule starts with type SCHEDULE_TYPE_NONE, zeroed numeric fields
                    // and an empty string field, and holds the event list built above.
                    schedules.Add(new DaySheduleModel(nextAvailableSchealeId, nextAvailableEventListId, evListModel, Utilities.ScheduleName, schedule_type_t.SCHEDULE_TYPE_NONE, 0, 0, null, null, "", null, null));
                    // The new schedule is the last item, so Count-1 selects it; _selectedSchedule
                    // is updated so the choice survives hiding the control.
                    scheduleComboBox.SelectedIndex = scheduleComboBox.Items.Count - 1;
                    _selectedSchedule = scheduleComboBox.SelectedIndex;
                    mainDocument_Creator.Dirty = true;
                }
            }

            // Cleared so the next create or copy dialog does not reuse the previous name.
            Utilities.ScheduleName = "";
            scheduleComboBox.Focus();
        }

        /// <summary>
        /// Copies the selected schedule after an OK answer. The new schedule gets fresh schedule
        /// and event-list ids, chosen the same way as in btnScheduleAddConfirm_Click. Its events
        /// are field-by-field copies that keep the original event ids and names. With no schedule
        /// selected, the copy is created with an empty event list.
        /// </summary>
        private void btnScheduleCopy_Click(object sender, RoutedEventArgs e)
        {

            Boolean fX =
               Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Copy the selected schedule", " ",
               MessageBoxButton.OKCancel) ==
               MessageBoxResult.OK;

            if (fX == true)
            {
                ObservableCollection<DaySheduleModel> schedules = (ObservableCollection<DaySheduleModel>)scheduleComboBox.ItemsSource;
                if (schedules != null)
                {
                    ScheduleViewModel scheduleView = (ScheduleViewModel)eventListView.DataContext;
                    // Starts empty and stays empty when no schedule or event list is selected.
                    EventListViewModel evListModel = new EventListViewModel();
                    EventListViewModel evListModelSelected = new EventListViewModel();

                    if (scheduleView != null)
                    {
                        if (scheduleView.CreatorSelectedSchedule != null)
                        {
                            if (scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel != null)
                            {
                                evListModelSelected = scheduleView.CreatorSelectedSchedule.ScheduleEventListViewModel;

                                ObservableCollection<EventListModel> events = evListModelSelected.EventListCollection;
                                for (int i = 0; i < evListModelSelected.EventListCollection.Count; i++)
                                {

                                    // Each event is rebuilt as a new EventListModel, so the copy's
                                    // events are separate objects from the originals. Keeping
                                    // Event_id_id is fine because ids only need to be distinct
                                    // within one list.
                                    evListModel.EventListCollection.Add(
                                        new EventListModel(
                                        events[i].Event_id_time_type,
                                        events[i].Event_id_id,
                                        events[i].Event_ActionType,
                                        events[i].Event_Obj_type,
                                        events[i].Event_Warn,
                                        events[i].Event_Obj_id,
                                        events[i].Event_Parameter,
                                        events[i].Event_Time_Hr,
                                        events[i].Event_Time_Min,
                                        events[i].Event_Time_Ampm,
                                        events[i].EventNameString,
                                        events[i].Event_lowerByteObjID_showName_zone,
                                        events[i].Event_lowerByteObjID_showName_group,
                                        events[i].Event_lowerByteObjID_showName_channel,
                                        events[i].Event_lowerByteObjID_showName_scene,
                                        events[i].Event_lowerByteObjID_showName_input,
                                        events[i].Event_time_in_minutes,
                                        events[i].Event_lowerByteObjID,
                                        events[i].Event_upperByteRoomID,
                                        events[i].Event_time_offset,
                                        null)
                                        );
                                }
                            }
                        }
                    }

                    List<int> temp = new List<int>();

                    for (int i = 0; i < schedules.Count; i++)
                    {
                        temp.Add((int)schedules[i].DaySchedule_id_id);
                    }

                    ushort nextAvailableSchealeId = (ushort)Enumerable.Range(1, 65535).Except(temp).First();

                    temp.Clear();

                    for (int i = 0; i < schedules.Count; i++)
                    {
                        temp.Add((int)schedules[i].Schedule_EventListID);
                    }

                    byte nextAvailableEventListId = (byte)Enumerable.Range(1, 255).Except(temp).First();

                    schedules.Add(new DaySheduleModel(nextAvailableSchealeId, nextAvailableEventListId, evListModel, Utilities.ScheduleName, schedule_type_t.SCHEDULE_TYPE_NONE, 0, 0, null, null, "", null, null));
                    scheduleComboBox.SelectedIndex = scheduleComboBox.Items.Count - 1;
                    _selectedSchedule = scheduleComboBox.SelectedIndex;
                    mainDocument_Creator.Dirty = true;
                }
            }

            Utilities.ScheduleName = "";
            scheduleComboBox.Focus();
        }

        /// <summary>
        /// Tests bit pos of b: for b = 5 (binary 101), pos 0 and pos 2 return true and pos 1
        /// returns false.
        /// </summary>
        public static bool IsFlagSet(uint b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }
        #endregion
        /// <summary>
        /// Runs when the control becomes visible. It restores _selectedSchedule, falls back to
        /// index 0 when nothing was chosen yet, and raises newSchButton's Click when there are no
        /// schedules. It then reorders the selected schedule's DateRun text, reselects the schedule
        /// and refreshes the combo box view.
        /// </summary>
        private void ScheduleCreator_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                if (this.IsVisible == true)
                {
                    // A stored index of -1 passes this test and clears the selection, and the next
                    // block then picks 0. An index past the end, such as 5 with 3 items, leaves
                    // the selection as it is.
                    if (_selectedSchedule < scheduleComboBox.Items.Count)
                    {
                        scheduleComboBox.SelectedIndex = _selectedSchedule;
                    }

                    if (scheduleComboBox.Items.Count > 0 && _selectedSchedule == -1)
                    {
                        _selectedSchedule = 0;
                        scheduleComboBox.SelectedIndex = _selectedSchedule;
                    }
                        

                }
                if (!scheduleComboBox.HasItems)
                {
                    // Raises the button's Click routed event as a user click would, so the handler
                    // attached to newSchButton runs when the list is empty.
                    newSchButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }

                // Called before the reselect below, so the reordered DateRun text is what the
                // refreshed view shows.
                SortRunsOnDate();

                // This is to fix an issue where the selection would change to schedule id 0
                // when scheduleCreator window is hidden
                int indexSel = scheduleComboBox.SelectedIndex;
                // Assigning the same index alone raises no change. Going through -1 makes
                // SelectionChanged and the bindings run again for the restored index.
                scheduleComboBox.SelectedIndex = -1;
                scheduleComboBox.SelectedIndex = indexSel;
                
                // End fix issue

                ICollectionView view = CollectionViewSource.GetDefaultView(scheduleComboBox.ItemsSource);
                if (view != null)
                    view.Refresh();
            }
        }



        #region event time logic
        /// <summary>
        /// Binds the object picker that matches comboObjType's index: 0 zones, 1 groups, 2 channels
        /// of the selected room, 3 scenes of the selected room, 4 inputs. roomID is then bound to
        /// the rooms of the first area. Channels and scenes are only loaded once a room is
        /// selected.
        /// </summary>
        private void LoadWindowsFormsData()
        {
            switch (comboObjType.SelectedIndex)
            {
                case 0:
                    comboBox_id_zone.ItemsSource = new BindingList<ZoneModel>(mainDocument_Creator.SystemData.Zones.Collection);
                    comboBox_id_zone.DisplayMemberPath = "FormattedName";
                    break;

                case 1:
                    comboBox_id_group.ItemsSource = mainDocument_Creator.SystemData.Groups.Collection;
                    comboBox_id_group.DisplayMemberPath = "FormattedName";
                    break;

                case 2:
                    // roomID.SelectedIndex indexes the same RoomCollection that roomID is bound to
                    // below, so the chosen room and the loaded channels stay aligned.
                    if (roomID.SelectedIndex >= 0)
                    {
                        lowerByteObjID_channel.ItemsSource = mainDocument_Creator.SystemData.Areas.Collection[0].RoomCollection[roomID.SelectedIndex].ChannelAssignmentCollection;
                        lowerByteObjID_channel.DisplayMemberPath = "Name";
                    }
                    break;

                case 3:
                    if (roomID.SelectedIndex >= 0)
                    {
                        lowerByteObjID_scene.ItemsSource = mainDocument_Creator.SystemData.Areas.Collection[0].RoomCollection[roomID.SelectedIndex].Scenes.Collection;
                        lowerByteObjID_scene.DisplayMemberPath = "Name";
                    }
                    break;

                case 4:
                    // Inputs are bound only when the document has an input collection; otherwise
                    // the input picker keeps its earlier source.
                    if (mainDocument_Creator.Inputs.Collection != null)
                    {
                        comboBox_id_input.ItemsSource = mainDocument_Creator.Inputs.Collection;
                        comboBox_id_input.DisplayMemberPath = "Name";
                    }
                    break;
            }


            // The room list is bound after the switch. On the first call for channel or scene, no
            // room is selected yet; RoomID_SelectionChanged calls this method again once one is
            // picked.
            if (mainDocument_Creator.SystemData.Areas.Collection.Count > 0)
            {
                roomID.ItemsSource = mainDocument_Creator.SystemData.Areas.Collection[0].RoomCollection;
            }
        }



        #region time changing controls
        /// <summary>
        /// In time-clock mode (comTimeType index 0), steps the focused field up with wrap-around.
        /// For any other time type, it flips the offset between before and after and writes the new
        /// value to the selected event.
        /// </summary>
        private void Up_Click(object sender, RoutedEventArgs e)
        {
            if (comTimeType.SelectedIndex == 0)
            {
                if (curFocusItem == 0)
                {
                    //hour
                    if (HrTxt.Text != "")
                    {
                        int iHour = int.Parse(HrTxt.Text);
                        // Wraps 12 to 1: 12 becomes 0 and then 1. Any other hour, such as 5, just
                        // becomes 6.
                        if (iHour == 12)
                        {
                            iHour = iHour - iHour;
                        }

                        iHour++;
                        HrTxt.Text = iHour.ToString();
                    }
                }
                else if (curFocusItem == 1)
                {
                    //minute
                    if (MinTxt.Text != "")
                    {
                        int iMin = int.Parse(MinTxt.Text);
                        // Wraps 59 to 00: 59 becomes -1, then 0, which is padded to "00". An 8
                        // becomes "09".
                        if (iMin == 59)
                        {
                            iMin = iMin - 60;
                        }
                        iMin++;

                        // Minutes are kept two characters wide by padding a single digit with a
                        // leading zero.
                        if (iMin.ToString().Length == 1)
                        {
                            MinTxt.Text = "0" + iMin.ToString();
                        }
                        else
                        {
                            MinTxt.Text = iMin.ToString();
                        }
                    }
                }
                else if (curFocusItem == 3)
                {
                    // Up and Down both toggle AM/PM, since there are only two values.
                    if (AmPmTxt.Text != "")
                    {
                        if (AmPmTxt.Text == "AM")
                        {
                            AmPmTxt.Text = "PM";
                        }
                        else
                        {
                            AmPmTxt.Text = "AM";
                        }
                    }
                }
            }
            else
            {
                // Any non-empty text other than "before", including "after", becomes "before", so
                // both arrows act as a toggle in offset mode.
                if (offsetType.Text != "")
                {
                    if (offsetType.Text == "before")
                    {
                        offsetType.Text = "after";
                    }
                    else
                    {
                        offsetType.Text = "before";
                    }

                    // The new offset is copied straight to the selected event, so the model
                    // changes even if the text binding has not pushed the value yet.
                    if (eventListView.SelectedItem != null)
                    {

                        EventListModel ev = (EventListModel)eventListView.SelectedItem;
                        if (offsetType.Text == "before")
                        {
                            ev.Event_time_offset = "before";
                        }

                        if (offsetType.Text == "after")
                        {
                            ev.Event_time_offset = "after";
                        }
                    }

                }
            }


        }

        /// <summary>
        /// Mirrors Up_Click: in time-clock mode it steps the focused field down with wrap-around;
        /// for other time types it toggles the offset.
        /// </summary>
        private void Dn_Click(object sender, RoutedEventArgs e)
        {
            if (comTimeType.SelectedIndex == 0)
            {
                if (curFocusItem == 0)
                {
                    //hour
                    if (HrTxt.Text != "")
                    {
                        int iHour = int.Parse(HrTxt.Text);
                        // Wraps 1 to 12: 1 becomes 13 and then 12. A 7 becomes 6.
                        if (iHour == 1)
                        {
                            iHour = iHour + 12;
                        }

                        iHour--;
                        HrTxt.Text = iHour.ToString(); ;
                    }
                }
                else if (curFocusItem == 1)
                {
                    //minute
                    if (MinTxt.Text != "")
                    {
                        int iMin = int.Parse(MinTxt.Text);
                        // Wraps 00 to 59: 0 becomes 60 and then 59. A 10 becomes 9, shown as "09".
                        if (iMin == 0)
                        {
                            iMin = iMin + 60;
                        }
                        iMin--;

                        if (iMin.ToString().Length == 1)
                        {
                            MinTxt.Text = "0" + iMin.ToString();
                        }
                        else
                        {
                            MinTxt.Text = iMin.ToString();
                        }
                    }
                }
                else if (curFocusItem == 3)
                {
                    if (AmPmTxt.Text != "")
                    {
                        if (AmPmTxt.Text == "AM")
                        {
                            AmPmTxt.Text = "PM";
                        }
                        else
                        {
                            AmPmTxt.Text = "AM";
                        }
                    }
                }
            }
            else
            {
                // Same before/after toggle as in Up_Click, so the two buttons behave alike in
                // offset mode.
                if (offsetType.Text != "")
                {

                    if (offsetType.Text == "before")
                    {
                        offsetType.Text = "after";
                    }
                    else
                    {
                        offsetType.Text = "before";
                    }

                    if (eventListView.SelectedItem != null)
                    {

                        EventListModel ev = (EventListModel)eventListView.SelectedItem;
                        if (offsetType.Text == "before")
                        {
                            ev.Event_time_offset = "before";
                        }

                        if (offsetType.Text == "after")
                        {
                            ev.Event_time_offset = "after";
                        }
                    }

                }


            }

        }

        private void HrTxt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            curFocusItem = 0;
        }

        private void MinTxt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            curFocusItem = 1;
        }

        private void AmPmTxt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            curFocusItem = 3;
        }

        /// <summary>
        /// Value 4 marks the offset field. Up/Down in time-clock mode do not act on it, and in
        /// offset mode they toggle regardless of curFocusItem.
        /// </summary>
        private void offsetType_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            curFocusItem = 4;
        }

        /// <summary>
        /// Checks AM/PM text as it is typed. A lone "A" or "P" is expanded to AM or PM, and valid
        /// text triggers a time recalculation. Any other one-, two- or longer-character text is
        /// cleared. The comparisons are case-sensitive, so "a" and "am" are cleared.
        /// </summary>
        private void AmPmTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
            String am_pm = AmPmTxt.Text;
            // Setting Text here raises TextChanged again with "AM", which takes the valid branch,
            // so EventTimeChanged runs twice for one keystroke.
            if (am_pm == "A")
            {
                AmPmTxt.Text = "AM";
                EventTimeChanged();
            }
            else if (am_pm == "P")
            {
                AmPmTxt.Text = "PM";
                EventTimeChanged();
            }
            else if (am_pm == "AM" || am_pm == "PM")
            {
                EventTimeChanged();
            }
            else if (am_pm.Length == 1 && (am_pm != "A" && am_pm != "P"))
            {
                // Clearing re-raises TextChanged with an empty string, which matches no branch, so
                // the recursion stops there.
                AmPmTxt.Text = "";
            }
            else if (am_pm.Length == 2 && (am_pm != "AM" && am_pm != "PM"))
            {
                AmPmTxt.Text = "";
            }
            else if (am_pm.Length > 2)
            {
                AmPmTxt.Text = "";
            }
        }

        /// <summary>
        /// Checks hour text as it is typed. Text over two characters, containing non-digits or
        /// above 12 is cleared; "0" and "00" are accepted. Example: "13" is cleared, while "7"
        /// triggers a recalculation.
        /// </summary>
        private void HrTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
            String hour = HrTxt.Text;


            if (hour != "")
            {
                if (hour.Length > 2)
                {
                    HrTxt.Text = "";
                    return;
                }
                else if (!IsDigitsOnly(hour))
                {
                    HrTxt.Text = "";
                    return;
                }
                else if (Convert.ToInt32(hour) > 12)
                {
                    HrTxt.Text = "";
                    return;
                }
                else
                {
                    // Skipped while the pointer is over the event list, so text that arrives by
                    // clicking a row does not force AM onto that event.
                    if (!eventListView.IsMouseOver)
                    {
                        // A time of 0:00 or 00:00 sets AM.
                        if (HrTxt.Text == "00" ||
                            HrTxt.Text == "0")
                        {
                            if (MinTxt.Text == "00" ||
                                MinTxt.Text == "0")
                            {
                                AmPmTxt.Text = "AM";
                            }
                        }
                    }

                    EventTimeChanged();
                }
            }
        }

        /// <summary>
        /// Applies the same checks as HrTxt_TextChanged to the minute text, with an upper limit of
        /// 59: "60" is cleared, while "05" triggers a recalculation.
        /// </summary>
        private void MinTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
            String minute = MinTxt.Text;

            if (minute != "")
            {
                if (minute.Length > 2)
                {
                    MinTxt.Text = "";
                    return;
                }
                else if (!IsDigitsOnly(minute))
                {
                    MinTxt.Text = "";
                    return;
                }
                else if (Convert.ToInt32(minute) > 59)
                {
                    MinTxt.Text = "";
                    return;
                }
                else
                {
                    if (!eventListView.IsMouseOver)
                    {
                        if (HrTxt.Text == "00" ||
                            HrTxt.Text == "0")
                        {
                            if (MinTxt.Text == "00" ||
                                MinTxt.Text == "0")
                            {
                                AmPmTxt.Text = "AM";
                            }
                        }
                    }

                    EventTimeChanged();
                }
            }
        }

        // This function lets us change the      
        //Order the runs are displayed in
        private void SortRunsOnDate()
        {
            if (scheduleComboBox.SelectedItem != null)
            {
                DaySheduleModel scheduleSelected = (DaySheduleModel)scheduleComboBox.SelectedItem;

                if (scheduleSelected != null)
                {
                    string dates = scheduleSelected.DateRun;
                    scheduleSelected.DateRun = "";

                    var split = new[] { ". " };
                    // The weekday names carry a leading space, so only parts that had a space
                    // before them match. A first part with no leading space, such as "Monday" at
                    // the very start, is treated as a remaining part and goes last.
                    string[] words = { " Sunday", " Monday", " Tuesday", " Wednesday", " Thursday", " Friday", " Saturday" };

                    string[] lines = dates.Split(split, StringSplitOptions.RemoveEmptyEntries);



                    foreach (var word in words)
                    {
                        int index = Array.IndexOf(lines, word);
                        if (index >= 0)
                        {
                            scheduleSelected.DateRun += lines[index] + String.Join("", split);
                            // Drops every part equal to the matched weekday, so a weekday listed
                            // twice is written back once.
                            lines = lines.Where(w => w != lines[index])
                                   .ToArray();
                        }
                    }
                    // Non-weekday parts keep their original relative order and come after the
                    // weekdays.
                    if (lines.Length != 0)
                    {
                        foreach (var w in lines)
                        {
                            scheduleSelected.DateRun += w + String.Join("", split);
                        }
                    }
                }
            }
        }





        /// <summary>
        /// Recomputes the selected event's Event_time_in_minutes from its time type, offset, hour,
        /// minute and AM/PM and the document's sunrise and sunset minutes. This happens only when
        /// the hour and minute parse as integers and AM/PM is exactly "AM" or "PM". The list view
        /// is refreshed in every case.
        /// </summary>
        private void EventTimeChanged()
        {
            if (eventListView.SelectedItem != null)
            {

                EventListModel ev = (EventListModel)eventListView.SelectedItem;


                // Skipped while the pointer is over the list, matching the time text handlers, so
                // selecting a row does not rewrite its stored minutes.
                if (ev != null && !eventListView.IsMouseOver)
                {
                    int outint;
                    // Reads the event's own hour and minute fields, which carry the validated text
                    // only once the bindings have pushed it into the event.
                    bool isTimeHrInt = int.TryParse(ev.Event_Time_Hr, out outint);
                    bool isTimeMinInt = int.TryParse(ev.Event_Time_Min, out outint);
                    bool isTimeAmPm = ev.Event_Time_Ampm == "AM" || ev.Event_Time_Ampm == "PM";

                    if (isTimeHrInt && isTimeMinInt && isTimeAmPm)
                    {
                        ev.Event_time_in_minutes = Utils.Utilities.GetEventTimeInMinutes(ev.Event_id_time_type, mainDocument_Creator.SunriseMinutes,
                    mainDocument_Creator.SunsetMinutes, ev.Event_time_offset, ev.Event_Time_Hr, ev.Event_Time_Min, ev.Event_Time_Ampm);
                    }

                }
            }
            // The refresh runs even with no selection, so rows redraw after any time change.
            ICollectionView view = CollectionViewSource.GetDefaultView(eventListView.ItemsSource);
            if (view != null)
                view.Refresh();
        }

        /// <summary>
        /// Accepts only the ASCII digits 0 to 9. An empty string returns true, which is why every
        /// caller checks for empty text first.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
        #endregion

        #endregion

        /// <summary>
        /// Opens SettingsDlg with OK and Cancel buttons under the "Time and Location" caption.
        /// </summary>
        private void HolidayAssignGear_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SettingsDlg.Show("Time and Location ", " ",
                   MessageBoxButton.OKCancel);
        }

        #region event parameters
        /// <summary>
        /// Replaces "0" with "1", so the box never reads 0. RoomID_TextChanged and
        /// lowerByteObjID_TextChanged apply the same rule.
        /// </summary>
        private void comboBox_ObjID_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = ((TextBox)sender);
            if (txtBox != null)
            {
                if (txtBox.Text == "0")
                {
                    //if we collapse 'no entries' is 0 and we need to have it reset when it isn't selected

                    txtBox.Text = "1";
                }
            }
        }



        /// <summary>
        /// Limits the event parameter to 100 while parameterLevel shows "Level". Example: typing
        /// "250" becomes "100"; in other modes the value is left as typed. The reset re-enters this
        /// handler with "100", which passes unchanged.
        /// </summary>
        private void txtEventParameter_TextChanged(object sender, TextChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
            TextBox txtBox = ((TextBox)sender);
            if (txtBox != null)
            {
                if (txtBox.Text != "")
                {
                    if (IsDigitsOnly(txtBox.Text))
                    {
                        try
                        {
                            if (Convert.ToInt64(txtBox.Text) > 100 &&
                                parameterLevel.Text == "Level")
                            {
                                txtBox.Text = "100";
                            }
                        }
                        catch (InvalidCastException ex)
                        {
                            ErrorHandler.ErrorMessage("Error converting data types.", ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                        }
                    }
                }
            }
        }
        #endregion

        private void RoomID_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = ((TextBox)sender);
            if (txtBox != null)
            {
                if (txtBox.Text == "0")
                {
                    //if we collapse 'no entries' is 0 and we need to have it reset when it isn't selected

                    txtBox.Text = "1";
                }
            }



        }

        private void lowerByteObjID_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = ((TextBox)sender);
            if (txtBox != null)
            {
                if (txtBox.Text == "0")
                {
                    //if we collapse 'no entries' is 0 and we need to have it reset when it isn't selected

                    txtBox.Text = "1";
                }
            }



        }

        /// <summary>
        /// Returns the lowercase word used in "not supported by the selected ..." messages. Any
        /// type not listed falls back to "Object".
        /// </summary>
        private string getObjType(obj_type_t Type)
        {
            string objName;
            switch (Type)
            {
                case obj_type_t.OBJ_TYPE_CHANNEL:
                    objName = "channel";
                    break;
                case obj_type_t.OBJ_TYPE_DMX_OUTPUT:
                    objName = "DMX output";
                    break;
                case obj_type_t.OBJ_TYPE_GROUP:
                    objName = "group";
                    break;
                case obj_type_t.OBJ_TYPE_INPUT:
                    objName = "input";
                    break;
                case obj_type_t.OBJ_TYPE_OUTPUT:
                    objName = "output";
                    break;
                case obj_type_t.OBJ_TYPE_ROOM:
                    objName = "room";
                    break;
                case obj_type_t.OBJ_TYPE_SCENE:
                    objName = "scene";
                    break;
                case obj_type_t.OBJ_TYPE_ZONE:
                    objName = "zone";
                    break;
                default:
                    objName = "Object";
                    break;
            }

            return objName;
        }

        /// <summary>
        /// With exactly one schedule, invokes NextButton through its UI automation peer, which runs
        /// NextButton_Click as a click would. From no selection (-1) this selects index 0 and
        /// stores it in _selectedSchedule.
        /// </summary>
        public void setCombo()
        {
            if (scheduleComboBox.Items.Count == 1){
                ButtonAutomationPeer peer = new ButtonAutomationPeer(NextButton);
                IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                invokeProv.Invoke();
            }
        }

        /// <summary>
        /// Reloads the object pickers for the new type and marks the document dirty. Only when the
        /// change happens under the mouse does it reset the action: the normal action combo is
        /// cleared, or for index 5 the link action combo is set to its first entry. Selection
        /// changes that arrive through binding when another event is shown leave the actions alone.
        /// </summary>
        private void comboObjType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadWindowsFormsData();
            mainDocument_Creator.Dirty = true;
            if (comboObjType.IsMouseOver == true)
            {
                if (comboObjType.SelectedIndex != 5)
                {
                    comboActionType.SelectedIndex = -1;
                }
                else
                {
                    comboActionTypeLink.SelectedIndex = 0;
                }
            }
        }

        private void RoomID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadWindowsFormsData();
            mainDocument_Creator.Dirty = true;
        }

        private void comTimeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
            EventTimeChanged();
        }

        /// <summary>
        /// When the user picks an action with the mouse, gives the selected event that action's
        /// default parameter. Set Color is 16777215, Set Level is 100 (with an input check), Set
        /// ColorTemp is 4000, Set DeltaUV is 0, and Mask or Unmask is 1. The matching button's
        /// display is updated, and then the list view is refreshed.
        /// </summary>
        private void comboActionType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
            if (eventListView.SelectedItem != null)
            {
                EventListModel ev = (EventListModel)eventListView.SelectedItem;


                ComboBox comboBox = (ComboBox)sender;
                if (comboBox != null)
                {
                    if (comboBox.IsMouseOver == true)
                    {
                        if (comboBox.SelectedItem != null)
                        {
                            String combText = comboBox.SelectedItem.ToString();
                            // "Set ColorTemp" also contains "Set Color", so it is excluded here
                            // and handled by its own branch further down.
                            if (combText.Contains("Set Color") && !combText.Contains("Set ColorTemp"))
                            {
                                // 16777215 is 0xFFFFFF. With the R + (G << 8) + (B << 16) packing
                                // used in parameterRGB_Click, every channel is 255, matching the
                                // white brush set below.
                                ev.Event_Parameter = 16777215;
                                SolidColorBrush defaultBrush = new SolidColorBrush(
                                Color.FromArgb(255, 255, 255, 255));

                                btncolor.Background = defaultBrush;


                            }
                            else if (combText.Contains("Set Level"))
                            {
                                // For an input target the level is only set when an input is
                                // chosen and it is not one of the two sensor switch types below;
                                // otherwise the input action combo is cleared.
                                if (comboObjType.SelectedItem.ToString().Contains("Input"))
                                {
                                    if (comboBox_id_input.SelectedIndex != -1)
                                    {
                                        PC_Config_Software.Inputs.ViewModel.InputViewModel temp = (PC_Config_Software.Inputs.ViewModel.InputViewModel)comboBox_id_input.SelectedItem;
                                        if (temp != null)
                                        {
                                            // dalriRio occupancy and daylight inputs can't take a
                                            // level, so the input action choice is cleared
                                            // instead.
                                            if (temp.SwitchType == PC_Config_Software.Utility.FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor ||
                                                temp.SwitchType == PC_Config_Software.Utility.FrescoFileUtilities.FirmwareInputType.dalriRioDaylight)
                                            {
                                                Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Cannot set level for the selected input.", " ",
                                                MessageBoxButton.OK);
                                                comboActionTypeInputMask.SelectedIndex = -1;
                                            }
                                            else
                                            {
                                                ev.Event_Parameter = 100;
                                                if (txtEventParameter != null)
                                                {
                                                    txtEventParameter.Text = ev.Event_Parameter.ToString();
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select an input first.", " ",
                                                MessageBoxButton.OK);
                                        comboActionTypeInputMask.SelectedIndex = -1;
                                    }

                                }
                                else
                                {
                                    ev.Event_Parameter = 100;
                                    if (txtEventParameter != null)
                                    {
                                        txtEventParameter.Text = ev.Event_Parameter.ToString();
                                    }
                                }
                            }
                            else if (combText.Contains("Set ColorTemp"))
                            {

                                // The parameter holds the temperature in kelvin, shown on the
                                // button as "4000K".
                                ev.Event_Parameter = 4000;
                                if (btncolorTemp != null)
                                {
                                    btncolorTemp.Content = "4000K";
                                }



                            }
                            else if (combText.Contains("Set DeltaUV"))
                            {

                                ev.Event_Parameter = 0;
                                if (btnDeltaUV != null)
                                {
                                    btnDeltaUV.Content = "0";
                                }
                            }
                            else if (combText.Contains("Mask"))
                            {
                                ev.Event_Parameter = 1;
                            }
                            else if (combText.Contains("Unmask"))
                            {
                                ev.Event_Parameter = 1;
                            }
                            // Refresh makes the rows re-read the parameter that was just changed.
                            ICollectionView view = CollectionViewSource.GetDefaultView(eventListView.ItemsSource);
                            if (view != null)
                                view.Refresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This handler and the other one-line selection handlers below only mark the document as
        /// changed.
        /// </summary>
        private void txtWarn_SelectionChanged(object sender, RoutedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        private void txtEventName_SelectionChanged(object sender, RoutedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        private void offsetType_SelectionChanged(object sender, RoutedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        private void comboBox_id_zone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        private void comboBox_id_group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        private void lowerByteObjID_scene_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        private void lowerByteObjID_channel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        /// <summary>
        /// Lets the user pick a color for the selected event when the target's capability reports
        /// ColorSupported. The shared ColorSelector is shown modally, and the chosen R, G and B are
        /// packed into Event_Parameter as R + (G &lt;&lt; 8) + (B &lt;&lt; 16). Example: R 255, G
        /// 128, B 0 give 255 + 32768 + 0 = 33023.
        /// </summary>
        private void parameterRGB_Click(object sender, RoutedEventArgs e)
        {
            EventListModel selectedEvent = (EventListModel)eventListView.SelectedItem;
            if (selectedEvent != null)
            {
                // A null capability means GetOutputCapability has already shown its own message or
                // logged an error, so nothing else happens here.
                PC_Config_Software.LibraryLoaders.ViewModel.OutputCapabilityViewModel outCap = GetOutputCapability();

                if (outCap != null)
                {
                    String objName = "control object";
                    objName = getObjType(selectedEvent.Event_Obj_type);

                    if (outCap.ColorSupported == true)
                    {
                        try
                        {
                            mainDocument_Creator.ColorSelector.ShowDialog();
                            mainDocument_Creator.ColorSelector.Visible = false;
                            // When withColor returns false, the event keeps its old parameter and
                            // the method returns after refocusing the list.
                            if (!mainDocument_Creator.ColorSelector.withColor())
                            {
                                eventListView.Focus();
                                return;
                            }
                            uint R = (uint)mainDocument_Creator.ColorSelector.returnColor().red;
                            uint G = (uint)mainDocument_Creator.ColorSelector.returnColor().green;
                            uint B = (uint)mainDocument_Creator.ColorSelector.returnColor().blue;
                            uint colorvalue = R + (G << 8) + (B << 16);
                            selectedEvent.Event_Parameter = colorvalue;

                            SolidColorBrush sampleBrush = new SolidColorBrush(
                                Color.FromArgb(255,
                                (byte)R,
                                (byte)G,
                                (byte)B));

                            btncolor.Background = sampleBrush;
                            ICollectionView view = CollectionViewSource.GetDefaultView(eventListView.ItemsSource);
                            if (view != null)
                                view.Refresh();
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorMessage("Failed loading color picker", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                        }
                    }
                    else
                    {
                        Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Color is not supported by the selected " + objName + ".", " ",
                            MessageBoxButton.OK);
                    }
                }
            }
            eventListView.Focus();
        }

        /// <summary>
        /// Syncs the editor with the newly selected event. For a set-color event it decodes the
        /// parameter into btncolor's background. For sunrise or sunset timing it shows today's time
        /// in sunRiseSetTime, or shows the missing-location warning once when that time is unknown.
        /// </summary>
        private void eventListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (eventListView.SelectedItem != null)
            {
                EventListModel selectedEvent = (EventListModel)eventListView.SelectedItem;
                if (selectedEvent.Event_ActionType == action_type_t.ACTION_SET_COLOR)
                {
                    uint colorvalue = selectedEvent.Event_Parameter;
                    // Reverses the packing in parameterRGB_Click: 33023 gives R 255, G 128 and B
                    // 0.
                    uint R = colorvalue & 0xFF;
                    uint G = (colorvalue >> 8) & 0xFF;
                    uint B = (colorvalue >> 16) & 0xFF;

                    SolidColorBrush sampleBrush = new SolidColorBrush(
                    Color.FromArgb(255, (byte)R, (byte)G, (byte)B));

                    btncolor.Background = sampleBrush;
                }
                
                if (selectedEvent.Event_id_time_type == event_time_type_t.EVENT_TIME_TYPE_SUNRISE)
                {
                    if (mainDocument_Creator.Sunrise == null)
                    {
                        if (!warningShown)
                        {
                            Boolean winShown =
                                Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a Fresco station in hardware tree and set geographic location before using sunrise/sunset.", " ",
                                MessageBoxButton.OK) == MessageBoxResult.OK;
                            
                            warningShown = true;
                        }
                        // Returns without updating sunRiseSetTime; the sunset block below cannot
                        // apply to a sunrise event anyway.
                        return;
                    }
                    else
                        sunRiseSetTime.Text = "Sunrise (" + mainDocument_Creator.Sunrise + " today)";
                }

                if (selectedEvent.Event_id_time_type == event_time_type_t.EVENT_TIME_TYPE_SUNSET)
                {
                    if( mainDocument_Creator.Sunset == null )
                    {
                        if( !warningShown )
                        {
                            Boolean winShown =
                                Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a Fresco station in hardware tree and set geographic location before using sunrise/sunset.", "",
                                MessageBoxButton.OK) == MessageBoxResult.OK;
                            
                            warningShown = true;
                        }
                        return;
                    }
                    else
                        sunRiseSetTime.Text = "Sunset (" + mainDocument_Creator.Sunset + " today)";
                }
            }
        }

        /// <summary>
        /// Opens ColorTempDialog modally for the selected event when the target supports color
        /// temperature. The dialog is given the event, this control and the capability's DisplayLow
        /// to DisplayHigh range, and the list is refreshed afterwards. Otherwise the button text is
        /// cleared and a not-supported message names the object type.
        /// </summary>
        private void btncolorTemp_Click(object sender, RoutedEventArgs e)
        {
            EventListModel selectedEvent = (EventListModel)eventListView.SelectedItem;
            if (selectedEvent != null)
            {
                PC_Config_Software.LibraryLoaders.ViewModel.OutputCapabilityViewModel outCap = GetOutputCapability();

                if (outCap != null)
                {
                    String objName = "Object";
                    objName = getObjType(selectedEvent.Event_Obj_type);
                    if (outCap.ColorTempSupported == true)
                    {
                        int low = outCap.ColorTempRange.DisplayLow;
                        int high = outCap.ColorTempRange.DisplayHigh;
                        ColorTempDialog colorTempWindow = new ColorTempDialog(selectedEvent, this, low, high);

                        
                        colorTempWindow.ShowDialog();
                        ICollectionView view = CollectionViewSource.GetDefaultView(eventListView.ItemsSource);
                        if (view != null)
                            view.Refresh();
                    }
                    else
                    {
                        btncolorTemp.Content = "";
                        Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Color temperature is not supported by the selected " + objName + ".", " ",
                            MessageBoxButton.OK);
                    }
                }
            }

            eventListView.Focus();
        }

        /// <summary>
        /// Works like btncolorTemp_Click, but checks DeltaUVSupported and passes the DeltaUVRange
        /// display limits, plus 0 as the last dialog argument.
        /// </summary>
        private void btnDeltaUV_Click(object sender, RoutedEventArgs e)
        {
            EventListModel selectedEvent = (EventListModel)eventListView.SelectedItem;
            if (selectedEvent != null)
            {
                PC_Config_Software.LibraryLoaders.ViewModel.OutputCapabilityViewModel outCap = GetOutputCapability();

                if (outCap != null)
                {
                    String objName = "Object";
                    objName = getObjType(selectedEvent.Event_Obj_type);
                    if (outCap.DeltaUVSupported == true)
                    {
                        int low = outCap.DeltaUVRange.DisplayLow;
                        
                        int high = outCap.DeltaUVRange.DisplayHigh;
                        int temp = 0;
                        DeltaUVDialog DeltaUVWindow = new DeltaUVDialog(selectedEvent, this, low , high, temp);

                        DeltaUVWindow.ShowDialog();

                        ICollectionView view = CollectionViewSource.GetDefaultView(eventListView.ItemsSource);
                        if (view != null)
                            view.Refresh();
                    }
                    else
                    {
                        btnDeltaUV.Content = "";
                        Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Delta UV is not supported by the selected " + objName + ".", " ",
                            MessageBoxButton.OK);
                    }
                }
            }

            eventListView.Focus();
        }

        /// <summary>
        /// Resolves the output capability for the object chosen in the editor. Zone (index 0) and
        /// group (1) are looked up by id. A channel (2) is followed to its zone or group target. A
        /// scene (3) shows a message and returns null. Any other index returns null without a
        /// message. A missing selection shows a prompt and returns null, and a failed lookup is
        /// logged and returns null.
        /// </summary>
        private PC_Config_Software.LibraryLoaders.ViewModel.OutputCapabilityViewModel GetOutputCapability()
        {
            PC_Config_Software.LibraryLoaders.ViewModel.OutputCapabilityViewModel outCap = null;
            if (comboObjType.SelectedIndex == 0)
            {
                if (comboBox_id_zone.SelectedIndex == -1)
                {
                    Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a zone.", " ",
                            MessageBoxButton.OK);
                    return null;
                }
                uint ObjId = ((ZoneModel)comboBox_id_zone.SelectedItem).Id;

                try
                {
                    outCap = mainDocument_Creator.SystemData.GetZoneOutputCapability(ObjId);
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorMessage("Error looking up zone record for id: " + ObjId, ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    return null;
                }
            }
            else if (comboObjType.SelectedIndex == 1)
            {
                if (comboBox_id_group.SelectedIndex == -1)
                {
                    Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a group.", " ",
                           MessageBoxButton.OK);
                    return null;
                }
                uint ObjId = ((PC_Config_Software.Group.ViewModel.GroupModel)comboBox_id_group.SelectedItem).Id;
                try
                {
                    outCap = mainDocument_Creator.SystemData.Groups.GetGroup(ObjId).OutputCapability(mainDocument_Creator.SystemData);
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorMessage("Error looking up group record for id: " + ObjId, ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    return null;
                }
            }
            else if (comboObjType.SelectedIndex == 2)
            {
                if (roomID.SelectedIndex == -1 || lowerByteObjID_channel.SelectedIndex == -1)
                {
                    Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a channel.", " ",
                           MessageBoxButton.OK);
                    return null;
                }
                // The channel assignment is looked up by the channel combo box's position, cast to
                // byte, within the selected room.
                ChannelAssignmentModel ca = ((RoomModel)roomID.SelectedItem).GetChannelAssignment((byte)lowerByteObjID_channel.SelectedIndex);
                if( ca.TargetType == Constants.ChannelTargetTypeEnum.Zone )
                {
                    try
                    {
                        outCap = mainDocument_Creator.SystemData.GetZoneOutputCapability(ca.TargetId);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up zone record for id: " + ca.TargetId, ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                        return null;
                    }

                }
                if( ca.TargetType == Constants.ChannelTargetTypeEnum.Group )
                {
                    try
                    {
                        outCap = mainDocument_Creator.SystemData.Groups.GetGroup(ca.TargetId).OutputCapability(mainDocument_Creator.SystemData);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up group record for id: " + ca.TargetId, ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                        return null;
                    }
                }
                // A channel with no target shows a message and returns the still-null capability,
                // so callers stop there.
                if (ca.TargetType == Constants.ChannelTargetTypeEnum.NA)
                {
                    Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("The selected control object doesn't support color, color temperature or delta UV.", " ",
                            MessageBoxButton.OK);
                }

            }
            else if (comboObjType.SelectedIndex == 3)
            {
                if (roomID.SelectedIndex == -1 || lowerByteObjID_scene.SelectedIndex == -1)
                {
                    Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a control object.", " ",
                           MessageBoxButton.OK);
                    return null;
                }
                // The color temperature button text is cleared before the message explaining that
                // scenes cannot change these values.
                btncolorTemp.Content = "";
                Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Scenes don't change color, color temperature or delta UV.", " ",
                           MessageBoxButton.OK);
                return null;
            }
            return outCap;
        }

        #region automatic sorting setting of run display order
        /// <summary>
        /// On load, selects the first schedule when any exist, and records that index in
        /// _selectedSchedule.
        /// </summary>
        private void scheduleCreatorwindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (scheduleComboBox != null && scheduleComboBox.Items.Count > 0)
            {
                scheduleComboBox.SelectedIndex = 0;
                _selectedSchedule = scheduleComboBox.SelectedIndex;
            }
        }
        #endregion

        /// <summary>
        /// Keeps _selectedSchedule in step with the combo box. The temporary -1 set in
        /// ScheduleCreator_IsVisibleChanged passes through here too, but the immediate reselect
        /// writes the real index back.
        /// </summary>
        private void scheduleComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (scheduleComboBox != null)
            {
                _selectedSchedule = scheduleComboBox.SelectedIndex;
            }
        }



        /// <summary>
        /// When the user picks another input, the input action choice is cleared, since the
        /// previous action may not suit the new input.
        /// </summary>
        private void comboBox_id_input_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


            if (comboBox_id_input.IsMouseOver == true)
            {
                comboActionTypeInputMask.SelectedIndex = -1;
            }

            mainDocument_Creator.Dirty = true;
        }

        private void comboparameterInputMaskType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainDocument_Creator.Dirty = true;
        }

        /// <summary>
        /// When the time-type drop-down closes with an event selected, shows today's sunrise (index
        /// 1) or sunset (index 2) in sunRiseSetTime. If the document has no such time, it shows the
        /// missing-location warning at most once. Index 0, time clock, needs nothing here.
        /// </summary>
        private void comTimeType_DropDownClosed(object sender, EventArgs e)
        {
            if (comTimeType.SelectedIndex == 0)
            {
                //do nothing
            }
            else if (comTimeType.SelectedIndex == 1)
            {
                if (eventListView.SelectedIndex >= 0)
                {
                    if (mainDocument_Creator.Sunrise == null)
                    {
                        if (!warningShown)
                        {
                            Boolean winShown =
                                Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a Fresco station in hardware tree and set geographic location before using sunrise/sunset.", " ",
                                MessageBoxButton.OK) == MessageBoxResult.OK;
                            
                            warningShown = true;
                        }
                    }
                    else
                    {
                        sunRiseSetTime.Text = "Sunrise (" + mainDocument_Creator.Sunrise + " today)";
                        return;
                    }
                }
            }
            else if (comTimeType.SelectedIndex == 2)
            {
                if (eventListView.SelectedIndex >= 0)
                {
                    if (mainDocument_Creator.Sunset == null)
                    {
                        if (!warningShown)
                        {
                            Boolean winShown =
                                Utils.ChangeSchNameDlg.ChangeSchNameDlg.Show("Please select a Fresco station in hardware tree and set geographic location before using sunrise/sunset.", "",
                                MessageBoxButton.OK) == MessageBoxResult.OK;
                            
                            warningShown = true;
                        }	
                    }
                    else
                        sunRiseSetTime.Text = "Sunset (" + mainDocument_Creator.Sunset + " today)";
                }
            }
        }


        /// <summary>
        /// This overload takes TextChangedEventArgs, unlike the RoutedEventArgs version above. It
        /// recalculates the event time when the offset text changes, so a before/after flip updates
        /// the stored minutes.
        /// </summary>
        private void offsetType_SelectionChanged(object sender, TextChangedEventArgs e)
        {
            EventTimeChanged();
        }


        /// <summary>
        /// Opens the Windows Forms AddRoomFormLink dialog for the selected event. On OK, the chosen
        /// RoomId is stored as the event's object id and RoomName is shown on the button. The using
        /// block disposes the dialog afterwards, and errors while showing it are logged.
        /// </summary>
        private void btnRoomLink_Click(object sender, RoutedEventArgs e)
        {
            EventListModel selectedEvent = (EventListModel)eventListView.SelectedItem;

            if (selectedEvent != null)
            {
                try
                {
                    using (AddRoomFormLink linkedRoomModal = new AddRoomFormLink())
                    {
                        if (linkedRoomModal.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            selectedEvent.Event_Obj_id = linkedRoomModal.RoomId;
                            btnRoomLink.Content = linkedRoomModal.RoomName;
                        }
                    }

                    ICollectionView view = CollectionViewSource.GetDefaultView(eventListView.ItemsSource);
                    if (view != null)
                        view.Refresh();

                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorMessage("Failed loading room selector", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                }

            }
            eventListView.Focus();
        }




    }
}
