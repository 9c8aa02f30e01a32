/*
 * A plain data holder for one schedule event. It holds how its time is given, the action and the
 * object it targets, a time, a warn time, a name and raw bytes.
 */
namespace PC_Config_Software.Schedule.Model
{
    public class ScheduleEventModel
    {
        /// <summary>
        /// TimeClock events use a clock time, while Sunrise and Sunset events are tied to the sun.
        /// None, value 0, is the default of a new instance.
        /// </summary>
        public enum EventTimeType : byte
        {
            None = 0x00,
            TimeClock = 0x01,
            Sunrise = 0x02,
            Sunset = 0x03
        }

        public EventTimeType TimeType { get; set; }
        public ushort EventID { get; set; }

        /// <summary>Parameter of a SetLink event (the firmware's action_set_link_status_e).</summary>
        public enum LinkOptions
        {
            Link = 1,
            NoLink = 2
        }

        /// <summary>Parameter of a Mask event (the firmware's inputmask_ctrl_type_e).</summary>
        public enum MaskOptions
        {
            MaskOn = 1,
            MaskOff = 2,
            MaskTimeout = 3
        }

        public ActionType ActionType { get; set; }

        public ObjectType ObjectType { get; set; }

        public byte WarnTime { get; set; }

        public uint ObjectId { get; set; }

        /// <summary>
        /// For SetLink and Mask events this holds a LinkOptions or MaskOptions value as a number.
        /// Both enums start at 1, so 0 matches neither.
        /// </summary>
        public uint Parameter { get; set; }

        public ushort Time { get; set; }

        public string Name { get; set; }

        public byte[] UndefinedData { get; set; }
    }
}
