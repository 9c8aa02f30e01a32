/*
 * Keeps the project's schedules and schedule assignments for the configuration screens, and
 * re-raises changes from them as PropertyChanged on this object so one subscriber sees edits made
 * anywhere. The constructor wires listeners on the schedule list, on the assignments and on the
 * system's hardware nodes. List changes are re-raised under the change type's name; assignment and
 * schedule changes keep their own property names. Choosing a schedule also chooses its first
 * event. Loading from XML reads all schedules before assignments, while saving writes assignments
 * first, all inside one Schedules element.
 */
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.Inputs;
using PC_Config_Software.Schedule;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;
using PC_Config_Software.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Xml;

namespace PC_Config_Software.Schedule.ViewModel
{
    public class SchedulesViewModel : INotifyPropertyChanged
    {
        private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Name of the element that SaveToXml wraps everything in; LoadFromXml does not compare the
        /// node it is given against this name.
        /// </summary>
        public const string XmlNodeName = "Schedules";
        private ScheduleAssignmentsViewModel assignments;
        private ScheduleEventListViewModel selectedSchedule;
        private ScheduleEventViewModel selectedEvent;
        private ScheduleAssignmentViewModel selectedAssignment;

        public SchedulesViewModel(SystemDataModel systemData )
        {
            this.SystemData = systemData;
            // Only a GeographicLocation change on the hardware nodes is passed on; see
            // HardwareNodes_PropertyChanged.
            this.SystemData.HardwareNodes.PropertyChanged += new PropertyChangedEventHandler(HardwareNodes_PropertyChanged);

            this.ScheduleCollection = new BindingList<ScheduleEventListViewModel>();            
            // Removing before adding leaves exactly one subscription, because delegates with the
            // same target and method compare equal.
            this.ScheduleCollection.ListChanged -= new ListChangedEventHandler(ScheduleCollection_CollectionChanged);
            this.ScheduleCollection.ListChanged += new ListChangedEventHandler(ScheduleCollection_CollectionChanged);

            this.Assignments = new ScheduleAssignmentsViewModel();
            this.Assignments.PropertyChanged -= new PropertyChangedEventHandler(Assignments_PropertyChanged);
            this.Assignments.PropertyChanged += new PropertyChangedEventHandler(Assignments_PropertyChanged);

            // A project starts as new; LoadFromXml clears this flag and Clear sets it again.
            NewProject = true;
        }

        public SystemDataModel SystemData { get; }

        /// <summary>
        /// Backing field for NewProject.
        /// </summary>
        private bool apl;
        public bool NewProject
        {
            get { return this.apl; }
            set
            {
                if (this.apl == value)
                    return;

                this.apl = value;
                NotifyPropertyChanged("NewProject");
            }
        }

        public BindingList<ScheduleEventListViewModel> ScheduleCollection { get; }

        /// <summary>
        /// Derived from SelectedSchedule, so the SelectedSchedule setter raises this name as well;
        /// false when nothing is selected.
        /// </summary>
        public bool IsCurrentScheduleCurrentlyBeingSorted
        {
            get
            {
                if(SelectedSchedule == null)
                {
                    return false;
                }

                return this.SelectedSchedule.Collection.IsSorting;
            }
        }

        public ScheduleAssignmentsViewModel Assignments
        {
            get { return this.assignments; }
            set
            {
                // Compared with object.Equals, so a value equal to the current one raises nothing.
                if (object.Equals(this.assignments, value))
                    return;

                this.assignments = value;
                NotifyPropertyChanged("Assignments");
            }
        }

        public ScheduleEventListViewModel SelectedSchedule
        {
            get { return this.selectedSchedule; }
            set
            {
                // Compared by reference: choosing the same schedule again does not reset
                // SelectedEvent to the first event.
                if (!object.ReferenceEquals(this.selectedSchedule, value))
                {
                    this.selectedSchedule = value;
                    
                    // Both notifications go out before SelectedEvent changes, so listeners see the
                    // new schedule before the event selection follows it.
                    NotifyPropertyChanged("IsCurrentScheduleCurrentlyBeingSorted");
                    NotifyPropertyChanged("SelectedSchedule");

                    // A schedule with events chooses its first, for example Collection[0] of a
                    // three-event schedule; an empty schedule or null clears the event selection.
                    if (value != null && value.Count > 0)
                    {
                        this.SelectedEvent = value.Collection[0];
                    }
                    else
                    {
                        this.SelectedEvent = null;
                    }
                }
            }
        }

        public ScheduleEventViewModel SelectedEvent
        {
            get { return this.selectedEvent; }
            set
            {
                if (object.ReferenceEquals(this.selectedEvent, value))
                    return;

                this.selectedEvent = value;
                NotifyPropertyChanged("SelectedEvent");
            }
        }
 
        public ScheduleAssignmentViewModel SelectedAssignment
        {
            get { return this.selectedAssignment; }
            set
            {
                if (object.Equals(this.selectedAssignment, value))
                    return;

                this.selectedAssignment = value;
                NotifyPropertyChanged("SelectedAssignment");
            }
        }

        public UInt16 SunriseMinutes
        {
            get
            {                
                // Recomputed from the master controller on every read, with no cached value;
                // Master may be null when no suitable node exists.
                return SunRiseAndSet.CalculateSunRiseSet(Master).Sunrise;                
            }
        }

        public UInt16 SunsetMinutes
        {
            get
            {                
                // Same calculation as SunriseMinutes, reading the Sunset part of the result.
                return SunRiseAndSet.CalculateSunRiseSet(Master).Sunset;                
            }
        }

        /// <summary>The master controller's location, which the sunrise and sunset times follow.</summary>
        public string GeographicLocation => Master?.GeographicLocation;

        public InputCollection Inputs
        {
            get
            {
                // Passes through the inputs held by the shared system data.
                return this.SystemData.Inputs;
            }
        }

        //================================
        // Master Frescos PC config Interface 
        //================================ 
        private FrescoModel Master
        {
            get
            {
                // Master is only the first hardware node, and only when that node is an
                // ZENROTROController with a data object. Otherwise it is null.
                if (SystemData != null &&
                    SystemData.HardwareNodes                                                       != null &&
                    SystemData.HardwareNodes.Count                                                 >  0    &&
                    SystemData.HardwareNodes[0].NodeType                                           == HardwareNodeType.ZENROTROController &&
                    SystemData.HardwareNodes[0].DataObject                                         != null)
                {
                    // The cast assumes that a ZENROTROController node's DataObject is a
                    // FrescoModel; any other type would throw InvalidCastException here.
                    return (FrescoModel)SystemData.HardwareNodes[0].DataObject;
                }
                return null;
            }
        }
        
        /// <summary>
        /// Returns null when the ID is already in use. The schedule it builds is not added to
        /// ScheduleCollection, so the caller must add it; its property changes are already relayed.
        /// </summary>
        public ScheduleEventListViewModel NewSchedule(byte scheduleId)
        {
            if (GetSchedule(scheduleId) == null)
            {
                ScheduleEventListViewModel newSchedule = new ScheduleEventListViewModel(scheduleId);
                newSchedule.PropertyChanged += new PropertyChangedEventHandler(Schedule_PropertyChanged);

                return newSchedule;
            }

            return null;
        }
        
        /// <summary>
        /// Counts up from 1 and restarts the scan whenever an existing schedule holds the
        /// candidate. With IDs {2, 1, 4}: 1 matches at index 1, the scan restarts with 2, which
        /// matches at index 0, then 3 finds no match and is returned.
        /// </summary>
        public byte GetNewScheduleUniqueId()
        {
            byte id = 1;

            for (int i = 0; i < ScheduleCollection.Count; i++)
            {
                if (ScheduleCollection[i].ScheduleID == id)
                {
                    i = -1;
                    id++;
                }
            }

            return id;
        }

        /// <summary>
        /// Linear search; the first schedule with the ID wins and null means none.
        /// </summary>
        public ScheduleEventListViewModel GetSchedule(byte scheduleId)
        {
            foreach (ScheduleEventListViewModel schedule in ScheduleCollection)
            {
                if (schedule.ScheduleID == scheduleId)
                {
                    return schedule;
                }
            }

            return null;
        }

        /// <summary>
        /// Unknown IDs give an empty string instead of null.
        /// </summary>
        public string GetScheduleName(byte scheduleId)
        {
            foreach (ScheduleEventListViewModel schedule in ScheduleCollection)
            {
                if (schedule.ScheduleID == scheduleId)
                {
                    return schedule.ScheduleName;
                }
            }

            return string.Empty;
        }
               
        /// <summary>
        /// Clears the selection first so that SelectedEvent is reset too, then removes the
        /// schedule's assignments by ID. Returns true even when the schedule was not in the list; a
        /// null schedule skips the assignment cleanup.
        /// </summary>
        public bool DeleteSchedule(ScheduleEventListViewModel schedule)
        {
            if (schedule == this.SelectedSchedule)
            {
                this.SelectedSchedule = null;
            }

            // Remove All Schedule Assignments from ScheduleAssignmentsViewModel
            if (schedule != null)
            {
                Assignments.RemoveScheduleAssignments(schedule.ScheduleID);
            }

            this.ScheduleCollection.Remove(schedule);
            return true;
        }

        /// <summary>
        /// An existing schedule with the ID takes the event and its Add result is returned.
        /// Otherwise a schedule is created, its property changes are relayed, the event goes in,
        /// the schedule is appended, and "Add" is raised after the ItemAdded relay. That path
        /// returns true whatever the new schedule's Add returned.
        /// </summary>
        public bool AddEvent(byte scheduleID, ScheduleEventViewModel scheduleEvent)
        {
            if (this.ScheduleCollection != null)
            {
                // search for exsitng shcedules and add
                foreach (var schedule in this.ScheduleCollection)
                {
                    if (schedule.ScheduleID == scheduleID)
                    {
                        return schedule.Add(scheduleEvent);
                    }
                }

                // create new schedule and add
                ScheduleEventListViewModel newSchedule = new ScheduleEventListViewModel(scheduleID);
                newSchedule.PropertyChanged += new PropertyChangedEventHandler(Schedule_PropertyChanged);
                
                newSchedule.Add(scheduleEvent);
                this.ScheduleCollection.Add(newSchedule);

                this.NotifyPropertyChanged("Add");
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Removes every Input event whose packed ObjectId belongs to the component, across all
        /// schedules.
        /// </summary>
        public void DeleteInputsForDevice(ComponentViewModel component)
        {
            foreach (ScheduleEventListViewModel schedule in this.ScheduleCollection)
            {
                int eventInd = 0;
                while (eventInd < schedule.Collection.Count)
                {
                    if (schedule.Collection[eventInd].ObjectType == ObjectType.Input)
                    {
                        // ObjectId packs the network in bits 24 to 31, the controller in 16 to 23
                        // and the device in 9 to 15. For 0x02030400 this gives network 2,
                        // controller 3 and device 0x400 >> 9 = 2.
                        byte networkId = (byte)((schedule.Collection[eventInd].ObjectId >> 24) & 0x00ff);
                        byte controllerId = (byte)((schedule.Collection[eventInd].ObjectId >> 16) & 0x00ff);
                        int deviceId = (int)((schedule.Collection[eventInd].ObjectId >> 9) & 0x007f);
                        
                        if(networkId == component.NetworkId && controllerId == component.ControllerId && deviceId == component.DeviceId)
                        {
                            // The index is not advanced after a removal, because RemoveAt moves
                            // the next event into this slot.
                            schedule.Collection.RemoveAt(eventInd);
                        }
                        else
                        {
                            eventInd++;
                        }
                    }
                    else
                    {
                        eventInd++;
                    }
                }
            }
        }

        /// <summary>
        /// Retargets Group events from the old group ID to the new one; other object types are left
        /// alone even if their ObjectId matches.
        /// </summary>
        public void ChangeGroupId(uint oldGroupID, uint newGroupID)
        {
            if(oldGroupID == newGroupID)
            {
                return;
            }

            foreach (ScheduleEventListViewModel schedule in this.ScheduleCollection)
            {
                for (int eventInd = 0; eventInd < schedule.Collection.Count; eventInd++)
                {
                    if (schedule.Collection[eventInd].ObjectType == ObjectType.Group &&
                        schedule.Collection[eventInd].ObjectId == oldGroupID)
                    {                        
                        schedule.Collection[eventInd].ObjectId = newGroupID;
                    }
                }                
            }
        }

        /// <summary>
        /// Rewrites the Controller string of Script events only, comparing with ordinal string
        /// equality.
        /// </summary>
        public void ChangeHotelNumberOfAssignment(string originalHotel, string newHotel)
        {
            if (originalHotel == newHotel)
            {
                return;
            }

            foreach (ScheduleEventListViewModel schedule in this.ScheduleCollection)
            {
                for (int eventInd = 0; eventInd < schedule.Collection.Count; eventInd++)
                {
                    if (schedule.Collection[eventInd].ObjectType == ObjectType.Script &&
                        schedule.Collection[eventInd].Controller == originalHotel)
                    {
                        schedule.Collection[eventInd].Controller = newHotel;
                    }
                }
            }
        }

        public void Clear()
        {
            // Set even when ScheduleCollection is null, so a cleared model always counts as a new
            // project.
            this.NewProject = true;

            if (this.ScheduleCollection != null)
            {
                // Selections are dropped before the lists empty, so nothing stays selected that is
                // no longer in the collection.
                this.SelectedAssignment = null;
                this.SelectedSchedule = null;
                this.SelectedEvent = null;

                // BindingList.Clear raises a Reset list change, relayed as "Reset" before the
                // "Clear" notification.
                this.ScheduleCollection.Clear();
                this.Assignments.Clear();

                this.NotifyPropertyChanged("Clear");
            }
        }
        
        /// <summary>
        /// Adds to whatever schedules already exist and does not clear them first. The list relay
        /// is detached so that each loaded schedule does not raise its own ItemAdded.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            ScheduleCollection.ListChanged -= new ListChangedEventHandler(ScheduleCollection_CollectionChanged);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("SCHEDULE_EVENT_LIST_VIEW_MODEL"))
                {
                    Log.Debug(" Load Schedule event list");

                    ScheduleEventListViewModel schedule = new ScheduleEventListViewModel();

                    // A schedule is kept only when its own loader reports success; failed entries
                    // are skipped silently.
                    if (schedule.LoadFromXml(childNode, this))
                    {
                        this.ScheduleCollection.Add(schedule);
                    }
                }
                // Any child element, recognized or not, marks the project as loaded; a node with
                // no children leaves NewProject as it was.
                this.NewProject = false;
            }

            // Execute After all Devices are Configured and have been Loaded
            ScheduleCollection.ListChanged += new ListChangedEventHandler(ScheduleCollection_CollectionChanged);

            // Check if Assignment Tag is detected
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Assignments are read in a second pass, so every schedule from this node is
                // already in the collection when the assignment loader is handed this view model.
                if (childNode.Name.Equals("ScheduleAssignments"))
                {
                    Log.Debug(" Load Schedule assignments");
                    Assignments.LoadFromXml(childNode, this);
                }
                this.NewProject = false;
            }

            // One notification stands in for the per-schedule list events suppressed above.
            NotifyPropertyChanged("LoadFromXml");
            
        }

        /// <summary>
        /// Assignments are written before schedules; LoadFromXml finds both by element name, so it
        /// does not rely on this order.
        /// </summary>
        public void SaveToXml(XmlWriter writer)
        {           
            writer.WriteStartElement(XmlNodeName);
            {
                // Save assignments
                Assignments.SaveToXml(writer);

                // Save Schedules
                foreach (ScheduleEventListViewModel scheduleEvent in this.ScheduleCollection)
                {
                    scheduleEvent.SaveToXml(writer);
                }
            }
            writer.WriteEndElement();
        }
        
        protected void NotifyPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void ScheduleCollection_CollectionChanged(object sender, EventArgs e)
        {
            // The sender is ignored and the notification name is the list change type, such as
            // "ItemAdded", "ItemDeleted" or "Reset". The cast assumes only ListChanged events
            // reach this handler.
            NotifyPropertyChanged(((ListChangedEventArgs)e).ListChangedType.ToString());
        }

        private void Assignments_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relays the assignments' property names unchanged, so a name used by both objects
            // reaches listeners as one name.
            NotifyPropertyChanged(e.PropertyName);
        }
        private void Schedule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }        

        private void HardwareNodes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only GeographicLocation is passed on, matching this class's own GeographicLocation
            // property; other node changes are not relayed.
            if (e.PropertyName == "GeographicLocation")
            {
                NotifyPropertyChanged(e.PropertyName);                
            }            
        }
    }
}
