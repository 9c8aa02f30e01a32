// The valid attributes

namespace FrescoService.Network
{
    public enum ATTRIBUTES
    {
        /// <summary>
        /// Later members take consecutive values, so ATTRIBUTE_LAST is 9 and the three after it are
        /// 10 to 12. Inserting a member shifts every later value.
        /// </summary>
        ATTRIBUTE_NONE = 0,
        ATTRIBUTE_INTENSITY,
        ATTRIBUTE_COLOR_TEMP,
        ATTRIBUTE_DELTA_UV,
        ATTRIBUTE_PAN,
        ATTRIBUTE_TILT,
        ATTRIBUTE_ZOOM,
        ATTRIBUTE_FOCUS,
        ATTRIBUTE_COLOR,
        ATTRIBUTE_SHADE,
        ATTRIBUTE_LAST,
        ATTRIBUTE_COLOR16BIT,
        ATTRIBUTE_GROUP_INTENSITY_INVALID,
        ATTRIBUTE_INTENSITY_UNSCALED,
    }
}
