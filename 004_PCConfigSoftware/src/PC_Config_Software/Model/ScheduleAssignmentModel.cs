namespace PC_Config_Software.Model
{
    public class ScheduleAssignmentModel
    {
        public ScheduleAssignmentModel()
        {
            // Starts as None so a new assignment has no recurrence kind until one is chosen.
            ScheduleType = ScheduleTypes.None;
        }

        public ushort AssignmentID { get; set; }

        public enum ScheduleTypes : byte
        {
            None = 0x00,
            OneTime = 0x01,
            Annual = 0x02,
            Weekly = 0x03
        }
        public ScheduleTypes ScheduleType { get; set; }

        public byte ScheduleID { get; set; }

        public ushort RecurrenceID { get; set; }

        public ushort Year { get; set; }

        public byte Month { get; set; }

        public byte Day { get; set; }

        public byte WeekDay { get; set; }

        /// <summary>
        /// Holds bytes with no named property.
        /// </summary>
        public byte[] UndefinedData { get; set; }
    }
}
