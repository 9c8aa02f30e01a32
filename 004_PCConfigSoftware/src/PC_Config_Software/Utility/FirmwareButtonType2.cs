/*
 * Defines button behavior codes stored in one byte, 0x00 through 0x07, each with a Description
 * text. The TypeConverter attribute attaches EnumDescriptionTypeConverter, which is used whenever
 * this enum is converted through TypeDescriptor.
 */
using System.ComponentModel;
using FrescoUI.Utility;

namespace PC_Config_Software.Utility
{
    // ReSharper disable once InconsistentNaming
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FirmwareButtonType2 : byte
    {
        [Description("On")]
        On                                  = 0x00,

        [Description("Off")]
        Off                                 = 0x01,

        [Description("Toggle")]
        Toggle                              = 0x02,

        [Description("Raise")]
        Raise                               = 0x03,

        [Description("Lower")]
        Lower                               = 0x04,

        [Description("Maintained")]
        Maintained                          = 0x05,

        [Description("Inverted Maintained")]
        InvertedMaintained                  = 0x06,

        /// <summary>
        /// ToggleRaiseLower 0x07 is the highest code, so every defined value fits in the low three
        /// bits.
        /// </summary>
        [Description("Toggle/Raise/Lower")]
        ToggleRaiseLower                    = 0x07
    }
}
