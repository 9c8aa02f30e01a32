using System;
using PC_Config_Software.Utility;

namespace Fresco.Utils
{
    /// <summary>
    /// The scheduler's shared helpers: the values its dialogs hand over to each other, the CRC of
    /// its files, event times in minutes and the sun's times for a place and date.
    /// </summary>
    public static class Utilities
    {
        /// <summary>Years the calendar's year list offers, from the current year on.</summary>
        public const int NumberOfYears = 10;

        // Handed over between the special-day, calendar and name dialogs and their callers.
        public static string ContextMenuHoliday = "";
        public static string RecurrenceIndexDisp = "";
        public static string SpecialDateOfDay = "";
        public static string SpecialNameOfDay = "";
        public static string ScheduleName = "";
        /// <summary>-1 unset, 0 none, 1 one-time, 2 yearly.</summary>
        public static int SpecialRecurrenceIndex = -1;
        /// <summary>Set when the time and location settings were changed.</summary>
        public static bool AstroChanged;

        public struct SunRise_Set
        {
            /// <summary>Hours in UT.</summary>
            public double trise, tset;
            /// <summary>0 when the sun rises and sets that day.</summary>
            public byte rc;
        }

        public static ushort GetCRC16(byte[] data) => FrescoFileUtilities.GetCRC16(data);

        /// <summary>
        /// The clock time hr:min am/pm in minutes after midnight; for a sunrise or sunset event the
        /// same minutes are an offset before or after that time.
        /// </summary>
        public static ushort GetEventTimeInMinutes(event_time_type_t timeType, ushort sunriseMin, ushort sunsetMin, string beforeAfter, string hr, string min, string ampm)
        {
            int minutes = (int.Parse(hr) % 12 + (ampm == "PM" ? 12 : 0)) * 60 + int.Parse(min);
            int sign = beforeAfter == "before" ? -1 : 1;
            if (timeType == event_time_type_t.EVENT_TIME_TYPE_SUNRISE) minutes = sunriseMin + sign * minutes;
            else if (timeType == event_time_type_t.EVENT_TIME_TYPE_SUNSET) minutes = sunsetMin + sign * minutes;
            return (ushort)((minutes % 1440 + 1440) % 1440);
        }

        public static string MinutesToHrConverter(ushort minutes)
        {
            int hour = minutes / 60 % 12;
            return (hour == 0 ? 12 : hour).ToString();
        }

        public static string MinutesToMinConverter(ushort minutes) => (minutes % 60).ToString("00");

        public static string MinutesToAmpmConverter(ushort minutes) => minutes / 60 % 24 < 12 ? "AM" : "PM";

        /// <summary>Whether today lies inside the daylight-saving period of the settings (months 1 to 12).</summary>
        public static bool isDST(AstronomicSettingsModel settings)
        {
            DateTime now = DateTime.Now;
            int begin = settings.Month_begin, end = settings.Month_end;
            if (begin < end ? now.Month < begin || now.Month > end : now.Month > begin || now.Month < end)
                return false;
            int minute = now.Hour * 60 + now.Minute;
            if (now.Month == end)
            {
                byte day = SunRiseAndSet.GetDstDate(settings.Month_end, settings.Week_of_month_end, settings.Day_of_week_end);
                if (now.Day > day || (now.Day == day && minute > settings.Time_of_change_end)) return false;
            }
            else if (now.Month == begin)
            {
                byte day = SunRiseAndSet.GetDstDate(settings.Month_begin, settings.Week_of_month_begin, settings.Day_of_week_begin);
                if (now.Day < day || (now.Day == day && minute < settings.Time_of_change_begin)) return false;
            }
            return true;
        }

        public static bool isDstBegin(AstronomicSettingsModel settings) =>
            DateTime.Now.Month == settings.Month_begin && DateTime.Now.Day == SunRiseAndSet.GetDstDate(settings.Month_begin, settings.Week_of_month_begin, settings.Day_of_week_begin);

        public static bool isDstEnd(AstronomicSettingsModel settings) =>
            DateTime.Now.Month == settings.Month_end && DateTime.Now.Day == SunRiseAndSet.GetDstDate(settings.Month_end, settings.Week_of_month_end, settings.Day_of_week_end);

        /// <summary>Sunrise and sunset in UT hours for the date at the place (degrees, east and north positive).</summary>
        public static SunRise_Set SunRiseSet(uint year, byte month, byte day, double lon, double lat)
        {
            var result = SunRiseAndSet.SunRiseSet(year, month, day, lon, lat);
            return new SunRise_Set { trise = result.TRise, tset = result.TSet, rc = (byte)result.ReturnCode };
        }
    }
}
