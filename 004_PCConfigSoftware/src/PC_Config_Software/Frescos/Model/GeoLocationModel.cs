/*
 * Plain data for one named place: its time zone, latitude and longitude, each held as a short.
 */
namespace PC_Config_Software.Frescos.Model
{
    public class GeoLocationModel
    {
        public string Name { get; set; }
        public short TimeZone { get; set; }
        public short Latitude { get; set; }
        public short Longitude { get; set; }
    }
}
