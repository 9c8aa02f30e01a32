/*
 * Reads every line of the embedded TimeZone.txt resource at construction, then parses each line on
 * demand into an integer offset and a quoted display name, both found by the line's position in
 * the list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Project
{
    public class TimeZoneList
    {
        #region Private
        private readonly List<string> collection;
        #endregion

        #region Public
        public TimeZoneList()
        {
            collection = new List<string>();
            LoadTimeZone();
        }

        public int NumberOfTimeZones { get { return collection.Count; } }

        public string GetName(int i)
        {
            var t1 = collection[i].IndexOf(",", 0);
            var firstQuote = collection[i].IndexOf("\"", t1 + 1);
            var secondQuote = collection[i].IndexOf("\"", firstQuote + 1);
            return collection[i].Substring(firstQuote + 1, secondQuote - (firstQuote + 1));
        }
        public int GetOffset(int i)
        {
            var t1 = collection[i].IndexOf(",", 0);
            // The text before the first comma must be an integer; otherwise Convert throws.
            return Convert.ToInt32(collection[i].Substring(0, t1));
        }
        public int GetTimeZoneIndex(int timeOffset)
        {
            for (int i = 0; i < NumberOfTimeZones; i++)
            {
                if (GetOffset(i) == timeOffset)
                    return i;
            }
            // When no offset matches, 0 is returned, which looks the same as a match on the first
            // entry.
            return 0;
        }
        #endregion

        #region Private Methods
        private void LoadTimeZone()
        {
            using (StreamReader sr = new StreamReader(ResourceIO.GetResourceStream("TimeZone.txt")))
            {
                string line = String.Empty;

                while ((line = sr.ReadLine()) != null)
                {
                    collection.Add(line);
                }
            }
        }
        #endregion
    }
}
