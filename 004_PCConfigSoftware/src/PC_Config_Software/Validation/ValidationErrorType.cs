/*
 * Names validation error kinds, with Description text reached through the attached
 * EnumDescriptionTypeConverter. Members take implicit values from zero, so their order sets their
 * numbers.
 */
using System.ComponentModel;
using FrescoUI.Utility;

namespace PC_Config_Software.Validation
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ValidationErrorType
    {
        [Description("Duplicate Serial Number")]
        DalriRioDuplicateSerialNumber,
        [Description("Scene/Channel Overlap")]
        ChannelOverlap,
        [Description("dalriRio Device ID Greater Than 127")]
        DalriRioDeviceIdOverMax,
        [Description("Invalid ARP Panel Configuration")]
        InvalidArpPanel,
        [Description("Invalid ARP Panel Configuration")]
        InvalidDc2Dc,
        [Description("Invalid ADR Configuration")]
        InvalidAdr,
        [Description("Invalid User Name(s)")]
        UserModelName,
        /// <summary>
        /// UserModelPassword and UserModelPasswordConfirmation have no Description attribute, so a
        /// lookup of their description finds none.
        /// </summary>
        UserModelPassword,
        UserModelPasswordConfirmation,
        [Description("Invalid Access Level(s)")]
        UserModelAccessLevel
    }
}
