/*
 * Works out today's sunrise and sunset for a configured device as minutes after local midnight.
 * CalculateSunRiseSet reads the model's position, time zone and daylight-saving rules, then calls
 * SunRiseSet. SunRiseSet estimates the sun's place from the day count through
 * Days_since_2000_Jan_0, GMST0, Sun_RA_dec and Sunpos, and returns hours in universal time. The
 * daylight-saving helpers each read DateTime.Now on their own and compare it with the model's DST
 * month, week, weekday and start/end times. The degree-based trig wrappers keep every angle in
 * degrees until the call into Math.
 */
using PC_Config_Software.Frescos;
using System;
using System.Linq;

namespace PC_Config_Software.Utility
{
    public static class SunRiseAndSet
    {
        /// <summary>
        /// Result of CalculateSunRiseSet: both values are minutes after local midnight (0 to 1439),
        /// and 0 also marks a day without a usable rise or set.
        /// </summary>
        public struct CalSunRiseSet
        {
            public ushort Sunrise { get; set; }
            public ushort Sunset { get; set; }
        }

        /// <summary>
        /// Raw result of SunRiseSet: TRise and TSet are hours in universal time. ReturnCode is 0
        /// when the sun crosses the horizon that day, and -1 or 1 when it does not.
        /// </summary>
        public struct SunRise_Set
        {
            public double TRise { get; set; }
            public double TSet { get; set; }
            public int ReturnCode { get; set; }
        }

        public struct Sun_pos
        {
            public double Longitude { get; set; }
            public double R { get; set; }
        }

        public struct SunRAdec
        {
            public double RA { get; set; }
            public double Dec { get; set; }
            public double R { get; set; }
        }

        private static class AstroConstants
        {
            public const double PI = 3.141592653589793;
            public const double RADEG = 57.29577951308232;
            public const double DEGRAD = 0.017453292519943295;
            public const double INV360 = 2.777777777777778E-3;
        }

        /// <summary>
        /// Returns zeros when master is null.
        /// </summary>
        public static CalSunRiseSet CalculateSunRiseSet(FrescoModel master)
        {
            CalSunRiseSet sunrise_sunset = new CalSunRiseSet();
            if (master != null)
            {
                // Minutes to add for daylight saving, either 0 or 60.
                byte dstActivationMode = 0;
                DateTime localTime = DateTime.Now;
                if (master.DSTActivationMode == DSTActivationMode.On)
                {
                    // IsDstEnd is tested first, so on the end day no hour is added even if IsDST
                    // would still report true for the hours before the switch.
                    if (IsDstEnd(master))
                        dstActivationMode = 0;
                    else if (IsDstBegin(master) || IsDST(master))
                        dstActivationMode = 60;
                }

                // Latitude and Longitude are divided by 60 to get the degree values that
                // SunRiseSet feeds into its trig functions.
                double latitude = (double)master.Latitude / 60;
                double longitude = (double)master.Longitude / 60;
              
                var sunriseSunset = SunRiseSet((uint)localTime.Year, (byte)localTime.Month, (byte)localTime.Day, longitude, latitude);
                double sunrise = sunriseSunset.TRise;
                double sunset = sunriseSunset.TSet;
                if (sunriseSunset.ReturnCode == 0)
                {
                    // Hours UT become minutes, then the DST and TimeZone offsets are added as
                    // minutes. Example: TRise 5.5, DST 60, TimeZone 60 gives 330 + 60 + 60 = 450,
                    // which is 07:30.
                    sunrise_sunset.Sunrise = (ushort)((sunrise) * 60 + dstActivationMode + master.TimeZone);
                    sunrise_sunset.Sunset = (ushort)((sunset) * 60 + dstActivationMode + master.TimeZone);
                    // A total that reaches a full day (1440 minutes) is not wrapped but set to 0.
                    if (sunrise_sunset.Sunrise >= 1440)
                    {
                        sunrise_sunset.Sunrise = 0;
                    }                  

                    if (sunrise_sunset.Sunset >= 1440)
                    {
                        sunrise_sunset.Sunset = 0;
                    }          
                }
                else
                {
                    sunrise_sunset.Sunrise = 0;
                    sunrise_sunset.Sunset = 0;                                        
                }
            }

            return sunrise_sunset;
        }

        /// <summary>
        ///  Computes Sunrise and Sunset times using Almanac for Computers, published by the U.S. Government Printing Office
        ///  https://en.wikipedia.org/wiki/Sunrise_equation
        /// </summary>
        /// <param name="year">uint</param>
        /// <param name="month">byte</param>
        /// <param name="day">byte</param>
        /// <param name="lon">double</param>
        /// <param name="lat">double</param>
        /// <returns></returns>
        internal static SunRise_Set SunRiseSet(uint year, byte month, byte day, double lon,
            double lat)
        {
            SunRise_Set sunrise_sunset = new SunRise_Set();
            // Horizon altitude in degrees that the sun's centre must cross. It is corrected below
            // by the term that depends on distance.
            double zenith = -0.583333333;
            sunrise_sunset.ReturnCode = 0; //http://aa.usno.navy.mil/faq/docs/RST_defs.php

            // Day count shifted by half a day and by longitude, so the sun's position is taken
            // near local noon. Example: longitude 90 gives 0.5 - 0.25, or 0.25 of a day added.
            double d = Days_since_2000_Jan_0(year, month, day) + 0.5 - lon / 360.0;

            // Sidereal time at the observer, in the range 0 to 360 degrees.
            double local_sidereal_time_degrees = Revolution(GMST0(d) + 180.0 + lon);
            double right_ascension_degrees = Sun_RA_dec(d).RA;
            double declination_degrees = Sun_RA_dec(d).Dec;
            double R_earth = Sun_RA_dec(d).R;
            // Universal time of local noon. Rev180 keeps the hour angle between -180 and 180
            // degrees, so the result stays within 12 hours either side of 12:00.
            double local_noon_UT = 12.0 - Rev180(local_sidereal_time_degrees - right_ascension_degrees) / 15.0;
            double phi_correction = 0.2666 / R_earth;
            // X is the cosine of the hour angle at which the sun meets the horizon. Outside -1 to
            // 1 there is no crossing that day.
            double X = (Sind(zenith - phi_correction) - Sind(lat) * Sind(declination_degrees)) / (Cosd(lat) * Cosd(declination_degrees));
            double Arccos;

            if (X >= 1.0)
            {
                sunrise_sunset.ReturnCode = -1; // Midnight Sun;
                Arccos = 0;
            }
            else
            {
                if (X <= -1.0)
                {
                    sunrise_sunset.ReturnCode = 1; //Polar night
                    // Setting a 12-hour half-arc puts TRise and TSet a full day apart.
                    Arccos = 12.0;
                }
                else
                    Arccos = Acosd(X) / 15.0;
            }

            sunrise_sunset.TRise = local_noon_UT - Arccos;
            sunrise_sunset.TSet = local_noon_UT + Arccos;

            return sunrise_sunset;
        }

        private static bool IsDST(FrescoModel m_master)
        {
            byte Month = (byte)DateTime.Now.Month;
            byte Day = (byte)DateTime.Now.Day;
            byte Hour = (byte)DateTime.Now.Hour;
            byte Minute = (byte)DateTime.Now.Minute;

            // GetDSTMonth is zero-based, hence the +1 to compare with DateTime's 1-12 months. The
            // first branch handles a start month before the end month. The else branch handles
            // periods that wrap over the new year, where only months strictly between end and
            // start are outside.
            if (m_master.GetDSTMonth(0) + 1 < m_master.GetDSTMonth(1) + 1)
            {
                if ((Month < m_master.GetDSTMonth(0) + 1) || (Month > m_master.GetDSTMonth(1) + 1))
                    return false;
            }
            else
            {
                if ((Month < m_master.GetDSTMonth(0) + 1) && (Month > m_master.GetDSTMonth(1) + 1))
                    return false;
            }

            if (Month == m_master.GetDSTMonth(1) + 1)
            {
                byte dst_date = GetDstDate((byte)(m_master.GetDSTMonth(1) + 1), m_master.GetDSTWeekOfMonth(1), m_master.GetDSTDayOfWeek(1));
                // DSTEndTime is divided by 60 and compared with minutes since midnight. Example:
                // 7200 becomes 120, so DST ends after 02:00 on the end date.
                if (Day > dst_date || ((Day == dst_date) && ((Hour * 60 + Minute) > (m_master.DSTEndTime / 60))))
                    return false;
            }
            else if (Month == m_master.GetDSTMonth(0) + 1)
            {
                byte dst_date = GetDstDate((byte)(m_master.GetDSTMonth(0) + 1), m_master.GetDSTWeekOfMonth(0), m_master.GetDSTDayOfWeek(0));
                if (Day < dst_date || ((Day == dst_date) && ((Hour * 60 + Minute) < (m_master.DSTStartTime / 60))))
                    return false;
            }

            return true;
        }

        private static bool IsDstBegin(FrescoModel m_master)
        {
            byte Month = (byte)DateTime.Now.Month;
            byte Day = (byte)DateTime.Now.Day;

            byte dst_date = GetDstDate((byte)(m_master.GetDSTMonth(0) + 1), m_master.GetDSTWeekOfMonth(0), m_master.GetDSTDayOfWeek(0));
            if (Month == m_master.GetDSTMonth(0) + 1 && Day == dst_date)
                return true;

            return false;
        }

        private static bool IsDstEnd(FrescoModel m_master)
        {
            byte Month = (byte)DateTime.Now.Month;
            byte Day = (byte)DateTime.Now.Day;

            byte dst_date = GetDstDate((byte)(m_master.GetDSTMonth(1) + 1), m_master.GetDSTWeekOfMonth(1), m_master.GetDSTDayOfWeek(1));
            if (Month == m_master.GetDSTMonth(1) + 1 && Day == dst_date)
                return true;

            return false;
        }

        /// <summary>
        /// Finds the day of the month of the Nth chosen weekday in this year's dst_month.
        /// dst_day_of_week uses DayOfWeek numbering, where 0 is Sunday. Example: the month starts
        /// on a Wednesday (3), and the second Sunday is wanted. Since 3 &gt; 0, date = 1 + 2*7 + 0
        /// - 3 = 12.
        /// </summary>
        internal static byte GetDstDate(byte dst_month, byte dst_week_of_month, byte dst_day_of_week)
        {
            int date = 1;
            DateTime dst = new DateTime(DateTime.Now.Year, dst_month, 1);
            int firstDayOfMonth = (int)dst.DayOfWeek;
            if (firstDayOfMonth <= dst_day_of_week)
                date += (dst_week_of_month - 1) * 7 + dst_day_of_week - firstDayOfMonth;
            else
                date += (dst_week_of_month) * 7 + dst_day_of_week - firstDayOfMonth;

            return (byte)date;
        }

        private static long Days_since_2000_Jan_0(long year, long month, long day)
            /* Computes the number of days since 2000/01/0 at 0h UT */
        {
            // Integer arithmetic: each division truncates. Example: 2000-01-01 gives 734000 - 3500
            // + 30 + 1 - 730530 = 1.
            return (367L * year - 7L * (year + (month + 9L) / 12L) / 4 + 275L * month / 9L + day - 730530L);
        }

        private static double GMST0(double d)
            /* Returns sidereal time at 0h UT, i.e. the right ascension
               value of the vernal point in degrees */
        {
            double sidtim0;
            // Uses the same mean anomaly and perihelion terms as Sunpos, so both stay consistent
            // for a given d.
            double M = 356.047 + 0.9856002585 * d;
            double w = 282.9404 + 4.70935E-5 * d;
            double L = M + w;
            double GMST0 = L + 180.0;

            sidtim0 = Revolution(GMST0);

            return sidtim0;
        }
        private static double Revolution(double x) /* This subroutine reduces any angle to within the first revolution by subtracting or adding even multiples of 360.0 until the result is >= 0.0 and < 360.0  */
        {
            // Example: -30 gives Math.Floor(-0.083) = -1, so the result is -30 + 360 = 330.
            return (x - 360.0 * Math.Floor(x * AstroConstants.INV360));
        }

        /// <summary>
        /// computes the Right Ascension and Declination of the sun for a given time.
        /// </summary>
        /// <param name="d">Days since reference (2000 Jan 1.5)</param>
        /// <returns></returns>
        private static SunRAdec Sun_RA_dec(double d)
        {
            SunRAdec sunRaDec = new SunRAdec();
            /* Take local lat/long coordinates of the sun from Sunpos() and convert to right ascension / declination */

            double xs = Sunpos(d).R * Cosd(Sunpos(d).Longitude); //X Coordinate
            double ys = Sunpos(d).R * Sind(Sunpos(d).Longitude); //Y coordinate
            double obleccl = 23.4393 - 3.563E-7 * d;
            // Tilts the ecliptic coordinates by the obliquity to reach equatorial coordinates.
            // Only y contributes to z.
            double zs = ys * Sind(obleccl); //Z coodinate
            ys = ys * Cosd(obleccl);
            // RA comes back between -180 and 180 degrees. SunRiseSet later wraps the difference
            // with Rev180, so the range does not matter there.
            sunRaDec.RA = Atan2d(ys, xs);
            sunRaDec.Dec = Atan2d(zs, Math.Sqrt(xs * xs + ys * ys));
            sunRaDec.R = Sunpos(d).R;

            return sunRaDec;
        }

        /// <summary>
        /// computes the position of the sun's geometric center
        /// </summary>
        /// <param name="d">Days since reference date (2000 Jan 1.5)</param>
        /// <returns></returns>
        private static Sun_pos Sunpos(double d)
        {
            Sun_pos sunposition = new Sun_pos();
            double w, a, e, M, Ec; //Parameters used to calculate Sun Longitude
            double x, y; //Rectangular coordinates

            /* Compute Mean Anomaly of the Sun */
            M = Revolution(356.0470 + 0.9856002585 * d);

            /* Parameters */
            w = 282.9404 + 4.70935E-5 * d; //(longitude of perihelion)
            e = 0.016709 - 1.151E-9 * d; //(eccentricity)

            /* Eccentricity Anomaly is an auxiliary angle to compute the Sun Position */
            Ec = M + e * AstroConstants.RADEG * Sind(M) * (1 + e * Cosd(M));

            x = Cosd(Ec) - e;
            y = Math.Sqrt(1.0 - e * e) * Sind(Ec);

            sunposition.R = Math.Sqrt(x * x + y * y);
            a = Atan2d(y, x);
            // True anomaly plus perihelion longitude gives the ecliptic longitude. With w near 283
            // the sum stays above 0, so one subtraction of 360 below brings it under 360.
            sunposition.Longitude = a + w;

            if (sunposition.Longitude >= 360)
                sunposition.Longitude -= 360.0;

            return sunposition;
        }

        private static double Rev180(double x)
        /* This subroutine reduces an angle to within the first pi radians by adding or subtracting even multiples of 2 * pi until the result is > -pi and <= pi */
        {
            // Example: 270 gives Math.Floor(0.75 + 0.5) = 1, so the result is 270 - 360 = -90.
            return (x - 360.0 * Math.Floor(x * AstroConstants.INV360 + 0.5));
        }

        private static double Sind(double x)
        {
            return (Math.Sin(x * AstroConstants.DEGRAD));
        }

        private static double Cosd(double x)
        {
            return (Math.Cos(x * AstroConstants.DEGRAD));
        }

        private static double Acosd(double x)
        {
            return (Math.Acos(x) * AstroConstants.RADEG);
        }

        /// <summary>
        /// Returns the angle whose sin and cos are y and x, respectively. 
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        private static double Atan2d(double y, double x)
        {
            return Math.Atan2(y, x) * AstroConstants.RADEG;
        }

    }

}
