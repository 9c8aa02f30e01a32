/*
 * Holds a display span and a DMX span as four ints. IsEqual is true only when all four match, so
 * two ranges differing in DMXHigh alone are unequal.
 */
using System;

namespace PC_Config_Software.LibraryLoaders
{
    [Serializable]
    public class RangeClass
    {
        public int DisplayLow { get; set; }
        public int DisplayHigh { get; set; }
        public int DMXLow { get; set; }
        public int DMXHigh { get; set; }

        public bool IsEqual(RangeClass other)
        {
            if (DisplayHigh != other.DisplayHigh ||
                DisplayLow != other.DisplayLow ||
                DMXHigh != other.DMXHigh ||
                DMXLow != other.DMXLow)
            {
                return false;
            }

            return true;
        }
    }
}
