/*
 * Compares two strings as a natural sort, so numbers inside them order by value, such as "file2"
 * before "file10". Each string is split in step into runs of digits and non-digits. Digit runs are
 * compared after their leading zeros are trimmed, first by length and then ordinally, while other
 * runs use culture-sensitive string comparison. If either argument is not a string the result is
 * 0. When every run compared is equal, the shorter string sorts first.
 */
using System.Collections;

namespace PC_Config_Software.Utility {
    public class ZENROTRODirectorySort : IComparer {
        public int Compare(object x, object y) {
            if (!(x is string sx)) return 0;
            if (!(y is string sy)) return 0;

            int lx = sx.Length, ly = sy.Length;
            int mx = 0, my = 0;
            while (mx < lx && my < ly) {
                char cx = sx[mx], cy = sy[my];
                char[] bufx = new char[lx], bufy = new char[ly];
                int rx = 0, ry = 0;
                // The run ends when a character's digit-ness differs from the run's first
                // character, or when the string ends.
                do {
                    bufx[rx++] = cx;
                    mx++;
                    if (mx >= lx) break;
                    cx = sx[mx];
                } while (char.IsDigit(cx) == char.IsDigit(bufx[0]));

                do {
                    bufy[ry++] = cy;
                    my++;
                    if (my >= ly) break;
                    cy = sy[my];
                } while (char.IsDigit(cy) == char.IsDigit(bufy[0]));

                string resultx = new string(bufx);
                string resulty = new string(bufy);
                int returnvalue;

                if (char.IsDigit(bufx[0]) && char.IsDigit(bufy[0])) {
                    string diffx = new string(bufx, 0, rx).TrimStart('0');
                    string diffy = new string(bufy, 0, ry).TrimStart('0');
                    // With leading zeros gone, a longer digit run means a larger number. "2"
                    // against "10" gives lengths 1 and 2, so -1, and "007" equals "7".
                    returnvalue = diffx.Length != diffy.Length ? diffx.Length.CompareTo(diffy.Length) : string.CompareOrdinal(diffx, diffy);
                }
                else {
                    returnvalue = resultx.CompareTo(resulty);
                }
                if (returnvalue != 0) return returnvalue;
            }
            return lx - ly;
        }
    }
}
