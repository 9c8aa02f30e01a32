/*
 * Holds the header text for the columns of the input configuration grids as string constants, so
 * each grid column and any code that finds a column by its header share one spelling. Several
 * headers come in two forms: one with an embedded newline that splits the header over two lines,
 * and a Single form with the same words on one line. Because these are const fields, their values
 * are copied into the calling code at compile time.
 */
using System;

namespace PC_Config_Software.Inputs.Utility
{
    public static class InputGridConstants
    {
        public const string HotelHeaderName = "Number";
        public const string DeviceTypeHeaderName = "Device Type";
        public const string DeviceNameHeaderName = "Device Name";
        public const string InputTypeHeaderName = "Input Type";
        public const string InputNameHeaderName = "Name";
        public const string ControlTypeHeaderName = "Control Type";
        /// <summary>
        /// The two-line room or controller header; ControlParentSingleHeaderName below holds the
        /// same words with no line break.
        /// </summary>
        public const string ControlParentHeaderName = "Room/\nController";
        public const string ControlParentSingleHeaderName = "Room/Controller";
        public const string ControlIDHeaderName = "Control ID";
        public const string AnalogInputModeHeaderName = "Input Mode";
        /// <summary>
        /// The leading spaces are part of the header text, so a lookup by this constant must match
        /// them exactly.
        /// </summary>
        public const string AnalogInputLowSetpointHeaderName = "    Low End\nInput Trim (1%)";
        public const string AnalogInputLowSetpointSingleHeaderName = "Low End Input Trim (1%)";
        public const string AnalogInputMidSetpointHeaderName = "       Middle\nInput Trim (50%)";
        public const string AnalogInputMidSetpointSingleHeaderName = "Middle Input Trim (50%)";
        public const string AnalogInputHighSetpointHeaderName = "       High End\nInput Trim (100%)";
        public const string AnalogInputHighSetpointSingleHeaderName = "High End Input Trim (100%)";
        public const string AnalogDeadbandHeaderName = "      Deadband\nExternal Photocell";
        public const string AnalogDeadbandSingleHeaderName = "Deadband External Photocell";
        public const string SetpointHeaderName = "Setpoint";
        /// <summary>
        /// AttributeType and AttributeTypeHeaderName hold the same text, so a comparison against
        /// either matches the same header.
        /// </summary>
        public const string AttributeType = "Attribute";
        public const string AttributeTypeHeaderName = "Attribute";
        public const string ButtonTypeHeaderName = "Button Type";
        public const string BACnetObjectInstanceHeaderName = "BACnet Object\nInstance";
        public const string BACnetSubscriptionTypeHeaderName = "BACnet\nRead Mode";
        public const string BACnetAttributeTypeHeaderName = "BACnet\nObject Type";
        public const string BACnetPollingRateHeaderName = "Polling Rate\n(Seconds)";
        public const string BACnetThresholdHeaderName = "Threshold";
        public const string BACnetCOVTimeoutHeaderName = "COV Timeout\n(Seconds)";
        public const string TimeoutInMinutesHeaderName = "Timeout\n(Minutes)";
        public const string WarnTimeInMinutesHeaderName = "Warn Time\n (Minutes)";
        public const string DimWarnHeaderName = "Dim\nWarn";
    }
}
