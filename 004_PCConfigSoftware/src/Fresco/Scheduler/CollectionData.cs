/*
 * Supplies the fixed schedule IDs 1 to 4, each paired with the display name shown for it.
 */
using System.Collections.Generic;

namespace Fresco.Scheduler
{
    public static class CollectionData
    { 
        // a list of available schedule IDs
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>() { { 1, "Weekday Schedule" },{ 2, "Weekend Schedule" },{ 3, "Holiday Schedule" },{ 4, "Christmas Schedule" }};

        }
       
    }
}
