/*
 * Wraps a ScheduleAssignmentModel, which holds the stored fields, and adds a name and a linked
 * schedule object. Date combines Year, Month and Day, and treats Year 0 as the current year.
 * DayText shows either the weekday or that date, depending on AssignmentType. LoadFromXml fills
 * every field from attributes, falling back to defaults for missing ones, and resolves the
 * schedule id through SchedulesViewModel. SaveToXml writes the same attributes, using the raw
 * Year, so a yearless date is saved as Year 0.
 */
using System;
using System.Globalization;
using System.Xml;
using PC_Config_Software.Schedule.Model;

namespace PC_Config_Software.Schedule.ViewModel
{
    /// <summary>
    /// One assignment of a schedule: to a weekday (Weekly) or to a date (OneTime, Annual, Holiday).
    /// Dated assignments of one series share a RecurrenceID above 0.
    /// </summary>
    public class ScheduleAssignmentViewModel
    {
        public const string XmlNodeName = "ScheduleAssignment";

        private readonly ScheduleAssignmentModel model = new ScheduleAssignmentModel();
        /// <summary>
        /// Null means the assignment has no name of its own, and AssignmentName then falls back to
        /// a default.
        /// </summary>
        private string assignmentName;

        public ScheduleAssignmentViewModel(ushort assignmentId)
        {
            model.AssignmentID = assignmentId;
            // A new assignment is dated January 1 of the current year.
            model.Year = (ushort)DateTime.Today.Year;
            model.Month = 1;
            model.Day = 1;
        }

        public ushort AssignmentID { get => model.AssignmentID; set => model.AssignmentID = value; }

        public ScheduleAssignmentModel.AssignmentTypes AssignmentType { get => model.AssignmentType; set => model.AssignmentType = value; }

        /// <summary>A weekly assignment without a name of its own is named after its weekday.</summary>
        public string AssignmentName
        {
            // For an unnamed Weekly assignment on Monday this returns "Monday"; other unnamed
            // types return an empty string.
            get => assignmentName ?? (AssignmentType == ScheduleAssignmentModel.AssignmentTypes.Weekly ? WeekDay.ToString() : string.Empty);
            set => assignmentName = value;
        }

        /// <summary>A date without a year (Year 0) falls in the current year.</summary>
        public DateTime Date
        {
            // Year 0 with Month 3 and Day 5 gives March 5 of the current year. Out-of-range parts
            // make the DateTime constructor throw.
            get => new DateTime(Year == 0 ? DateTime.Today.Year : Year, model.Month, model.Day);
            set
            {
                // The setter always stores the year it is given, so a yearless date becomes tied
                // to one year.
                model.Year = (ushort)value.Year;
                model.Month = (byte)value.Month;
                model.Day = (byte)value.Day;
            }
        }

        public ushort Year { get => model.Year; set => model.Year = value; }
        public byte Month { get => model.Month; set => model.Month = value; }
        public byte Day { get => model.Day; set => model.Day = value; }

        public ScheduleAssignmentModel.DaysOfWeek WeekDay { get => model.WeekDay; set => model.WeekDay = value; }

        public string DayText => AssignmentType == ScheduleAssignmentModel.AssignmentTypes.Weekly
            ? WeekDay.ToString()
            : Date.ToString("d", CultureInfo.InvariantCulture);

        public ushort RecurrenceID { get => model.RecurrenceID; set => model.RecurrenceID = value; }

        /// <summary>The schedule run on this day; null when none is assigned.</summary>
        public ScheduleEventListViewModel Schedule { get; set; }

        /// <summary>
        /// 0 stands for no schedule, both in the UI and in the saved file.
        /// </summary>
        public byte ScheduleId => Schedule?.ScheduleID ?? 0;

        public byte[] UndefinedData { get => model.UndefinedData; set => model.UndefinedData = value; }

        public bool LoadFromXml(XmlNode node, SchedulesViewModel schedulesViewModel)
        {
            try
            {
                var a = node.Attributes;
                // A missing attribute falls back to a default: id 0, type None, Sunday, no
                // recurrence, Year 0 and January 1.
                AssignmentID = Convert.ToUInt16(a["AssignmentID"]?.Value ?? "0");
                AssignmentType = (ScheduleAssignmentModel.AssignmentTypes)Enum.Parse(typeof(ScheduleAssignmentModel.AssignmentTypes), a["AssignmentType"]?.Value ?? "None");
                WeekDay = (ScheduleAssignmentModel.DaysOfWeek)Enum.Parse(typeof(ScheduleAssignmentModel.DaysOfWeek), a["WeekDay"]?.Value ?? "Sunday");
                RecurrenceID = Convert.ToUInt16(a["RecurrenceID"]?.Value ?? "0");
                model.Year = Convert.ToUInt16(a["Year"]?.Value ?? "0");
                model.Month = Convert.ToByte(a["Month"]?.Value ?? "1");
                model.Day = Convert.ToByte(a["Day"]?.Value ?? "1");
                assignmentName = a["Name"]?.Value;
                if (a["UndefinedData"] != null) UndefinedData = Convert.FromBase64String(a["UndefinedData"].Value);
                // The id is resolved to the schedule object through SchedulesViewModel, so
                // schedules must be loaded before assignments.
                Schedule = schedulesViewModel.GetSchedule(Convert.ToByte(a["ScheduleID"]?.Value ?? "0"));
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                // Only format, overflow and argument errors (including unknown enum names) are
                // caught. Any field set before the error keeps its new value.
                Utility.ErrorHandler.ErrorMessage("Error loading a schedule assignment from the project file.", Utility.ErrorTypes.FileError,
                    nameof(LoadFromXml), ex, System.Diagnostics.TraceEventType.Error);
                return false;
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("AssignmentID", AssignmentID.ToString());
            writer.WriteAttributeString("AssignmentType", AssignmentType.ToString());
            writer.WriteAttributeString("ScheduleID", ScheduleId.ToString());
            writer.WriteAttributeString("RecurrenceID", RecurrenceID.ToString());
            // This writes the raw year rather than Date's year, so Year 0 is saved as 0.
            writer.WriteAttributeString("Year", model.Year.ToString());
            writer.WriteAttributeString("Month", model.Month.ToString());
            writer.WriteAttributeString("Day", model.Day.ToString());
            writer.WriteAttributeString("WeekDay", WeekDay.ToString());
            // The name is written only when one was set, so a weekday's default name is not saved.
            if (assignmentName != null) writer.WriteAttributeString("Name", assignmentName);
            // The bytes are saved as Base64 and decoded again in LoadFromXml.
            if (UndefinedData != null) writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            writer.WriteEndElement();
        }
    }
}
