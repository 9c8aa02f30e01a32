using System;
using System.Collections.Generic;


// Constant for response result
// PanelStatus.Status

namespace FrescoService.Legacy
{
    /// <summary>
    /// Values are set explicitly, so reordering members does not change them.
    /// </summary>
    public enum FSPanelStatus
    {
        Okay = 0,
        Pending = 1,
        Error = 2
    }

    /// <summary>
    /// List of module characters to add to parameter for
    /// OemResponse.Module
    /// </summary>
    public static class ModuleIds
    {
        /// <summary>
        /// Slot codes are the digits 0 to 9, with 0 for the controller; the type codes below are
        /// single letters.
        /// </summary>
        public const String Controller = "0";
        public const String Module1 = "1";
        public const String Module2 = "2";
        public const String Module3 = "3";
        public const String Module4 = "4";
        public const String Module5 = "5";
        public const String Module6 = "6";
        public const String Module7 = "7";
        public const String Module8 = "8";
        public const String Module9 = "9";

        /// <summary>
        /// These letter codes differ from the digit codes in ModuleType. ModuleType "1" to "3"
        /// equal the slot codes Module1 to Module3, so the field a value came from decides its
        /// meaning.
        /// </summary>
        public const String ModuleTypeLoEnd = "L";
        public const String ModuleTypeHiEnd = "H";
        public const String ModuleTypeRelay = "R";
        public const String ModuleTypeRelayDimmer = "Z";
        public const String ModuleTypeDALI = "D";
    }


    /// <summary>
    /// Define module types for OemResponse.ModuleType
    /// </summary>
    public static class ModuleType
    {
        /// <summary>
        /// Only three types here; the relay and relay-dimmer letters in ModuleIds have no digit
        /// counterpart.
        /// </summary>
        public const String ModuleLoEnd = "1";
        public const String ModuleHiEnd = "2";
        public const String ModuleDALI = "3";
    }

    /// <summary>
    /// List of parameters shown in PanelStatus.Parameter
    /// </summary>
    public static class PanelParameters
    {
        /// <summary>
        ///     List of supported parameters sent back by the panel.
        /// </summary>
        // System values.
        public const String Version = "VERSION"; // Module Version - Firmware Version
        public const String Temperature = "TEMP"; // Module temperature - not Implemented.
        public const String Current = "CURRENT"; // Module current - not Implemented.
        public const String Voltage = "VOLTAGE"; // Module Voltage - not Implemented.

        // Local (Panel) Properties.
        public const String DimmingCurve = "CURVE"; // Dimming Curve
        public const String Reset = "RESET";
        public const String Fade = "FADE";

        // Panel Properties
        public const String Level = "LEVEL";
        public const String HoldTime = "HOLDTIME";
        public const String Start = "START";
        public const String LoTrim = "LOTRIM";
        public const String HiTrim = "HITRIM";
        public const String Rate = "RATE";
        public const String Default = "DEFAULT";

        /// <summary>
        ///     Sent by the panel as a response to the GETINFO request.
        /// </summary>
        public const String Subdevices = "SUBDEVICES";

        /// <summary>
        ///     Panels are setup as 'Personality' modes, this returns the label 
        ///     associated with the Mode.
        /// </summary>
        public const String DimmerInfo = "DIMMER_INFO";

        /// <summary>
        /// The string values, not the member names, are the tokens the panel sends.
        /// </summary>
        public const String CurveDescription = "CURVE_DESCRIPTION";
        public const String HoldTimeStartup = "START_HOLDTIME";
        public const String StartupLevel = "START_LEVEL";
        public const String StartupDelay = "START_DELAY";
        public const String FailModeHold = "FAIL_HOLDTIME";
        public const String FailModeLevel = "FAIL_LEVEL";
        public const String FailModeDelay = "FAIL_DELAY";
        public const String BootVersion = "BOOTVERSION";
        public const String Personality = "PERSONALITY";
        public const String PersonalityDescription = "PERSONALITY_DESCRIPTION";
        // ACN DMX Control Flag
        public const String DMXControl = "DMX";
    }
}
