using System;
using System.Collections.Generic;

namespace Fresco.Utils
{
    /// <summary>
    /// A named special day (holiday): its dates, how it recurs and the schedule (event list) run on
    /// it. Kept [Serializable] because SPDAY.BIN holds a BinaryFormatter list of these.
    /// </summary>
    [Serializable]
    public class SpecialDAY
    {
        public SpecialDAY(string name, List<string> dates, schedule_type_t recurrence, string recurrenceDisp, int eventListId, ushort recurrenceId)
        {
            SpecialDayName = name;
            SpecialDayDate = dates;
            SpecialDayRecurrence = recurrence;
            SpecialDayRecurrenceDisp = recurrenceDisp;
            SpecialDayEventlistID = eventListId;
            SpecialDayRecurrenceID = recurrenceId;
        }

        public string SpecialDayName { get; set; }
        public List<string> SpecialDayDate { get; set; }
        public schedule_type_t SpecialDayRecurrence { get; set; }
        public string SpecialDayRecurrenceDisp { get; set; }
        /// <summary>-1 when no schedule is assigned.</summary>
        public int SpecialDayEventlistID { get; set; }
        public ushort SpecialDayRecurrenceID { get; set; }
    }
}
