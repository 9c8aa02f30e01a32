/*
 * Builds a new map of event time types, with TimeClock, Sunrise and Sunset under keys 2 to 4 and
 * no entry for key 1 or for a none type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fresco.Utils;

namespace Fresco.ScheduleCreator
{
    public static class CollectionDataTimeType
    {
       public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>() 
            {
                {2,  "TimeClock"},
                {3,  "Sunrise"},
                {4,  "Sunset"}
            };
            return dict;
        }
     }
}
