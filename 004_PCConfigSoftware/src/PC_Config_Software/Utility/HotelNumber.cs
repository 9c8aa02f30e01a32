/*
 * A dotted multi-part number such as 2.14.3, held as an int array, that prints with dots between
 * its parts and sorts part by part.
 */
using System;

namespace PC_Config_Software.Utility
{
    public class HotelNumber : IComparable
    {
        /// <summary>
        /// params allows new HotelNumber(2, 14, 3); with no arguments Segments is an empty array.
        /// </summary>
        public HotelNumber(params int[] list)
        {
            Segments = list;
        }

        public int[] Segments { get; set; }

        /// <summary>
        /// An empty Segments array also gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Segments == null)
                return string.Empty;

            string strResult = string.Empty;
            foreach (int segment in Segments)
            {
                if (strResult != string.Empty)
                    strResult = strResult + "." + segment.ToString();
                else
                    strResult = segment.ToString();
            }

            return strResult;
        }

        /// <summary>
        /// Compares parts from the first, and when one number is a prefix of the other the shorter
        /// sorts first, so 2.14 &lt; 2.14.3 &lt; 2.15. A null object sorts before this one, and any
        /// object that is not a HotelNumber throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            var other = obj as HotelNumber;
            if (other != null)
            {
                for (int i = 0; i < Math.Min(Segments.Length, other.Segments.Length); i++)
                {
                    if (Segments[i] < other.Segments[i])
                    {
                        return -1;
                    }
                    else if (Segments[i] > other.Segments[i])
                    {
                        return 1;
                    }
                }
                //equal upto shortest length
                return Segments.Length.CompareTo(other.Segments.Length);
            }

            throw new ArgumentException("Object is not a HotelNumber");
        }
    }
}
