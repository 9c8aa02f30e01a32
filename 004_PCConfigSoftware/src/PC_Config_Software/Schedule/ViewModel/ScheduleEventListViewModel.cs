using System;
using System.ComponentModel;
using System.Xml;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Schedule.ViewModel
{
    /// <summary>
    /// One schedule: a numbered, named list of events. Changes to the list or the name are raised
    /// as PropertyChanged, which SchedulesViewModel passes on.
    /// </summary>
    public class ScheduleEventListViewModel : INotifyPropertyChanged
    {
        public const string XmlNodeName = "SCHEDULE_EVENT_LIST_VIEW_MODEL";

        public event PropertyChangedEventHandler PropertyChanged;

        private string scheduleName;

        public ScheduleEventListViewModel() : this(0)
        {
        }

        public ScheduleEventListViewModel(byte scheduleId)
        {
            ScheduleID = scheduleId;
            Collection.ListChanged += (sender, e) => NotifyPropertyChanged(e.ListChangedType.ToString());
        }

        public SortableBindingList<ScheduleEventViewModel> Collection { get; } = new SortableBindingList<ScheduleEventViewModel>();

        public int Count => Collection.Count;

        public byte ScheduleID { get; set; }

        /// <summary>An unnamed schedule shows as "Schedule " and its id.</summary>
        public string ScheduleName
        {
            get { return string.IsNullOrEmpty(scheduleName) ? "Schedule " + ScheduleID : scheduleName; }
            set
            {
                if (scheduleName == value) return;
                scheduleName = value;
                NotifyPropertyChanged(nameof(ScheduleName));
            }
        }

        /// <summary>False when the event is null or already in this schedule.</summary>
        public bool Add(ScheduleEventViewModel scheduleEvent)
        {
            if (scheduleEvent == null || Collection.Contains(scheduleEvent)) return false;
            Collection.Add(scheduleEvent);
            return true;
        }

        public bool Delete(ScheduleEventViewModel scheduleEvent) => Collection.Remove(scheduleEvent);

        /// <summary>False when the id is missing or not a number; an event that fails to load is skipped.</summary>
        public bool LoadFromXml(XmlNode node, SchedulesViewModel schedulesViewModel)
        {
            if (!byte.TryParse(node.Attributes?["ScheduleID"]?.Value, out var id)) return false;
            ScheduleID = id;
            scheduleName = node.Attributes["Name"]?.Value;

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != ScheduleEventViewModel.XmlNodeName) continue;
                Add(ScheduleEventViewModel.LoadFromXml(child, schedulesViewModel));
            }
            return true;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("ScheduleID", ScheduleID.ToString());
            if (!string.IsNullOrEmpty(scheduleName)) writer.WriteAttributeString("Name", scheduleName);
            foreach (var scheduleEvent in Collection) scheduleEvent.SaveToXml(writer);
            writer.WriteEndElement();
        }

        private void NotifyPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
