/*
 * Builds a new map of link status labels, with Link under key 1 and Unlink under key 2, returned
 * fresh on each call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fresco.Utils;

namespace Fresco.ScheduleCreator
{
    public static class CollectionLinkStatusChoices
    {
        public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>() 
            {
                {1, "Link"},
                {2, "Unlink"}
            };
            return dict;
        }
    }
}
