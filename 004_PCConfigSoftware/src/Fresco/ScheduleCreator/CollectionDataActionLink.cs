/*
 * Returns a new single-entry map with Set Link under key 1, the only choice it offers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fresco.Utils;

namespace Fresco.ScheduleCreator
{
    public static class CollectionDataActionLink
    {
        public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>() 
            {
                {1,  "Set Link"}
            };
            return dict;
        }
    }
}
