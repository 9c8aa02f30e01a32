/*
 * Builds a new map from key to label for the four value-setting actions (level, color, color
 * temperature and delta UV) under keys 8 to 11, on every call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Fresco.Utils;

namespace Fresco.ScheduleCreator
{
    public static class CollectionDataAction
    {
       public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>() 
            {
                {8,  "Set Level"},
                {9,  "Set Color"},
                {10, "Set ColorTemp"},
                {11,  "Set DeltaUV"}
            };
            return dict;
        }
     }
      
}
