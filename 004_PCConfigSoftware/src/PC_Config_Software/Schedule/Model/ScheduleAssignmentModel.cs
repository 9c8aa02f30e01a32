/*
 * A plain data holder for one schedule assignment. It holds its type, ids, a date given as year,
 * month and day, a week day, and raw bytes. A new instance starts with AssignmentType None.
 */
namespace PC_Config_Software.Schedule.Model
{
    public class ScheduleAssignmentModel
    {
        public ScheduleAssignmentModel()
        {
            AssignmentType = AssignmentTypes.None;
        }

        public ushort AssignmentID { get; set; }

        /// <summary>The firmware's schedule_type_t; Holiday is a dated day of this program only.</summary>
        public enum AssignmentTypes : byte
        {
            None = 0x00,
            OneTime = 0x01,
            Annual = 0x02,
            Weekly = 0x03,
            Holiday = 0x04
        }
        public AssignmentTypes AssignmentType { get; set; }

        public enum DaysOfWeek : byte
        {
            /// <summary>
            /// Numbered from Sunday = 0 to Saturday = 6, stored as a byte.
            /// </summary>
            Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday
        }

        public byte ScheduleID { get; set; }

        /// <summary>
        /// Kept as a separate ushort id, next to ScheduleID and AssignmentID.
        /// </summary>
        public ushort RecurrenceID { get; set; }

        public ushort Year { get; set; }

        public byte Month { get; set; }

        public byte Day { get; set; }

        public DaysOfWeek WeekDay { get; set; }

        public byte[] UndefinedData { get; set; }
    }
}
