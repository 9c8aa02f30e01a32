namespace PC_Config_Software.Model
{
    public class ScheduleEventModel
    {
        /// <summary>
        /// Byte values are fixed because the enum is backed by byte; changing a value changes what
        /// gets stored for an event.
        /// </summary>
        public enum EventTimeTypeEnum : byte
        {
            TimeClock = 0x00,
            Sunrise = 0x01,
            Sunset = 0x02
        }

        public EventTimeTypeEnum TimeType { get; set; }
        public ushort EventID { get; set; }

        /// <summary>
        /// Values 0x01 and 0x02 are not used here, so the numbering jumps from None to Enabled at
        /// 0x03.
        /// </summary>
        public enum ActionTypeEnum : byte
        {
            None = 0x00,
            Enabled = 0x03,
            Disabled = 0x04,
            Adjust = 0x05,
            AutoMode = 0x06,
            SetLevel = 0x07,
            SetColor = 0x08,
            SetColorTemp = 0x09,
            SetDeltaUV = 0x0A,
            SetPan = 0x0B,
            SetTilt = 0x0C,
            SetZoom = 0x0D,
            SetFocus = 0x0E,
            SendCmdString = 0x0F,
            SetLink = 0x10,
            Occupancy = 0x11,
            ButtonEvent = 0x12,
            SetLevelUnscaled = 0x13,
            Mask = 0x14,
            UnMask = 0x15,
            SetShade = 0x16,
            SetBlink = 0x17
        }
        public ActionTypeEnum Action { get; set; }

        /// <summary>
        /// Says what kind of thing ObjectId refers to; None pairs with ActionTypeEnum.None.
        /// </summary>
        public enum ObjectTypeEnum : byte
        {
            None = 0x00,
            Zone = 0x01,
            Group = 0x02,
            Channel = 0x03,
            Scene = 0x04,
            Input = 0x05,
            Link = 0x06,
            Room = 0x07,
            Slider = 0x08,
            Area = 0x09,
            Output = 0x0a,
            DmxOutput = 0x0b,
            Device = 0x0c,
            Schedule = 0x0d
        }

        public ObjectTypeEnum ObjectType { get; set; }

        public byte WarnTime { get; set; }

        public uint ObjectId { get; set; }

        public uint Parameter { get; set; }

        public ushort Time { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Holds bytes that are not mapped to any named property.
        /// </summary>
        public byte[] UndefinedData { get; set; }
    }
}
