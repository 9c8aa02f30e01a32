using System;
using System.Collections.Generic;

namespace PC_Config_Software.Utility
{
    /// <summary>Values shown to the user as text.</summary>
    public static class Conversions
    {
        /// <summary>A time in seconds as hours, minutes and seconds, e.g. 90.5 gives "1 minute 30.5 seconds".</summary>
        public static string FadeTimeAsString(decimal seconds)
        {
            var hours = (int)(seconds / 3600);
            var minutes = (int)(seconds % 3600 / 60);
            var rest = seconds % 60;
            var parts = new List<string>();
            if (hours > 0) parts.Add(hours + (hours == 1 ? " hour" : " hours"));
            if (minutes > 0) parts.Add(minutes + (minutes == 1 ? " minute" : " minutes"));
            if (rest > 0 || parts.Count == 0) parts.Add(rest.ToString("0.###") + (rest == 1 ? " second" : " seconds"));
            return string.Join(" ", parts);
        }
    }
}
