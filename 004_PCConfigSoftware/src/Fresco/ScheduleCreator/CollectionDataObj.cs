/*
 * Builds the choice maps for the object an event targets: six object kinds keyed 1 to 6, and 36
 * identifiers numbered from zero. Each call returns a new dictionary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fresco.Utils;

namespace Fresco.ScheduleCreator
{
    public static class CollectionDataObj
    {
        public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>() 
            {
                {1,  "Zone"},
                {2,  "Group"},
                {3, "Channel"},
                {4, "Scene"},
                {5, "Input"},
                {6, "Link"}
            };
            return dict;
        }
    }

    public static class CollectionDataObjID
    {
        public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> Obj_dict = new Dictionary<int, string>();
            for (int i = 0; i < 36; i++)
            {
                // Key i+1 holds the text of i, so key 1 maps to "0" and key 36 to "35".
                Obj_dict.Add((int)(i+1), i.ToString());
            }

            return Obj_dict;
        }
    }
}
