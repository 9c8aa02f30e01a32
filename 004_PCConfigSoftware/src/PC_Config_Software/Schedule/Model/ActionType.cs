/*
 * Defines byte-sized action and object type codes for schedules, where every member has an
 * explicit value, so the codes stay fixed whatever the member order.
 */
namespace PC_Config_Software.Schedule.Model
{
    // ReSharper disable once InconsistentNaming
    public enum ActionType : byte
    {
        /// <summary>
        /// Values 1 and 2 have no member, so an ActionType cast from those bytes prints as a bare
        /// number.
        /// </summary>
        None = 0,
        Enabled = 3,
        Disabled = 4,
        Adjust = 5,
        AutoMode = 6,
        SetLevel = 7,
        SetColor = 8,
        SetColorTemp = 9,
        SetDeltaUV = 10,
        SetPan = 11,
        SetTilt = 12,
        SetZoom = 13,
        SetFocus = 14,
        SendCmdString = 15,
        SetLink = 16,
        Occupancy = 17,
        ButtonEvent = 18,
       SetLevelUnscaled = 19,
        Mask = 20,
        UnMask = 21,
        SetShade = 22,
        SetBlink = 23,
        Start = 24,
        Stop = 25
    }

    /// <summary>
    /// Values 1 through 13 and 25 equal the matching FirmwareObjType codes, for example Script 25
    /// and OBJ_TYPE_SCRIPT 0x19.
    /// </summary>
    public enum ObjectType : byte
    {
        None = 0,
        Zone = 1,
        Group = 2,
        Channel = 3,
        Scene = 4,
        Input = 5,
        Link = 6,
        Room = 7,
        Slider = 8,
        Area = 9,
        Output = 10,
        DmxOutput = 11,
        Device = 12,
        Schedule = 13,
        Script = 25
    }
}
