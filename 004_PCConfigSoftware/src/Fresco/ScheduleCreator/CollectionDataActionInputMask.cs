/*
 * Builds the choice maps for input-mask events: the actions Mask, Unmask and Set Level under keys
 * 20 to 22, and the mask types ONs, OFFs and TIMEOUTs under keys 1 to 3. Each call returns a new
 * dictionary, and the converters work with zero-based positions rather than these keys.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fresco.Utils;

namespace Fresco.ScheduleCreator
{
    public static class CollectionDataActionInputMask
    {
        public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>() 
            {
                {20,  "Mask"},
                {21,  "Unmask"},
                {22, "Set Level"}
            };
            return dict;
        }
     }

    public static class CollectionInputMaskTypeChoices
    {
        public static Dictionary<int, string> GetChoices()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>() 
            {
                {1, "ONs"},
                {2, "OFFs"},
                {3, "TIMEOUTs"}
            };
            return dict;
        }
    }


}
