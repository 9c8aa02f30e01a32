/*
 * Numeric attribute codes from 0 to 16, kept as short constants on an otherwise empty class.
 */
namespace FrescoService.Network
{
  public class ZenrotroAttribute
  {
    /// <summary>
    /// The codes run in order with no gaps or duplicates, so each one also fits in a single byte.
    /// </summary>
    public const short None = 0;
    public const short Intensity = 1;
    public const short ColorTemperature = 2;
    public const short DeltaUV = 3;
    public const short Pan = 4;
    public const short Tilt = 5;
    public const short Zoom = 6;
    public const short Focus = 7;
    public const short Color = 8;
    public const short Shade = 9;
    public const short ATTRIB_LAST = 10;
    public const short ATTRIB_COLOR16BIT = 11;
    public const short ATTRIB_GROUP_INTENSITY_INVALID = 12;
    public const short ATTRIB_INTENSITY_UNSCALED = 13;
    public const short Warn = 14;
    public const short ATTRIB_GROUP_SHADE_INVALID = 15;
    public const short Daylight = 16;

    /// <summary>
    /// The constructor sets nothing, since every member is a constant or static.
    /// </summary>
    public ZenrotroAttribute()
    {
    }

    public static short Parse(string objtype)
    {
      return None;
    }
  }
}
