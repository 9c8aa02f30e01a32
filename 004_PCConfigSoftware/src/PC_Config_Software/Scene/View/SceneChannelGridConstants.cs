/*
 * Holds header text constants for the scene channel grid columns, so code that finds a column by
 * its header must use these exact strings.
 */
namespace PC_Config_Software.Scene.View
{
    public static class SceneChannelGridConstants
    {
        public const string ChannelNumberHeaderName = "Channel #";
        public const string NameHeaderName = "Name";
        public const string ControlHeaderName = "Control";
        public const string ControlIDHeaderName = "Control ID";
        public const string AssignmentHeaderName = "Assignment";
        public const string IntensityHeaderName = "Intensity";
        public const string ShadeHeaderName = "Shade Level";
        /// <summary>
        /// The header text gives the R,G,B order in which the color appears in this column.
        /// </summary>
        public const string ColorHeaderName = "Color (R,G,B)";
        public const string EditColorHeaderName = "Edit Color";
        public const string PanHeaderName = "Pan";
        public const string TiltHeaderName = "Tilt";
        public const string ZoomHeaderName = "Zoom";
        public const string FocusHeaderName = "Focus";
        public const string ColorTempHeaderName = "Color Temp";
        public const string DeltaUVHeaderName = "Delta UV";
        /// <summary>
        /// Include and Validation are plain labels with no line break, unlike several input grid
        /// headers.
        /// </summary>
        public const string IncludeHeaderName = "Include";
        public const string ValidationResultHeaderName = "Validation";
    }
}
