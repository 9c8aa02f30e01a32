/*
 * Converts between hex strings and bytes, computes a two-byte inverted XOR checksum over a range
 * of a byte list, and gives an MD5 hex digest. It also maps bitmasks to 1-based bit positions and
 * orders BitArrays. The members share no state.
 */
namespace FrescoService.Utility
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class BitHelper
    {
        public static bool IsHex(string data) { return data != null && Regex.IsMatch(data, @"\A[0-9A-Fa-f]*\z"); }
        public static byte[] HexToBytes(string hex) { var bytes = new byte[hex.Length / 2]; HexToBytes(hex, bytes, 0); return bytes; }
        public static void HexToBytes(string hex, byte[] bytes, int offset) {
            // Indexed by an upper-case character minus '0', so 'A' (17) maps to 10; the zeros fill
            // the punctuation gap between '9' and 'A'.
            var HexToByte = new  [] { /* 48 */ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, /* 58-64 */ 0, 0, 0, 0, 0, 0, 0, /* 65 */ 10, 11, 12, 13, 14, 15 };
            // Upper-casing first lets lower-case digits use the same table.
            hex = hex.ToUpper();
            int b = 0, i = 0;
            while (i < hex.Length) {
                // Each pass consumes two characters, high nibble first, so "1F" becomes 0x1F.
                int high = HexToByte[hex[i++] - '0'], low = HexToByte[hex[i++] - '0'];
                bytes[offset + b++] = (byte)((high << 4) | low);
            }
        }
        public static string BytesToHex(byte[] bytes) { return BytesToHex(bytes, 0, bytes.Length, string.Empty); }
        public static string BytesToHex(byte[] bytes, int ixStart) { return BytesToHex(bytes, ixStart, bytes.Length - ixStart); }
        public static string BytesToHex(byte[] bytes, int ixStart, int byteLen) { return BytesToHex(bytes, ixStart, byteLen, string.Empty); }
        public static string BytesToHex(byte[] bytes, string separator) { return BytesToHex(bytes, 0, bytes.Length, separator); }
        public static string BytesToHex(byte[] bytes, int ixStart, int byteLen, string separator) {
            // The separator goes before every byte except the first, so {0x0A, 0xFF} with "-"
            // gives "0A-FF".
            var sb = new StringBuilder(); for (int x = 0; x < byteLen; x++) sb.AppendFormat(x == 0 ? "{0:X2}" : "{1}{0:X2}", bytes[ixStart + x], separator);
            return sb.ToString();
        }

        #region Checksums and HashCodes
        /// <summary>
        /// XORs even-offset bytes of the range into hi and odd-offset bytes into lo, then inverts
        /// both; for {01, 02, 03}, hi = ~(01^03) = FD and lo = ~02 = FD.
        /// </summary>
        public static void Checksum(IList<byte> bytes, int index, int length, out byte hi, out byte lo)
        {
            hi = 0;
            lo = 0;
            for (int i = index; i < index + length; i += 2)
            {
                hi ^= bytes[i];
                if (i + 1 < index + length)
                    lo ^= bytes[i + 1];
            }
            hi = (byte)~hi;
            lo = (byte)~lo;
        }

        /// <summary>
        /// Writes hi and lo just past the range, so the list must already hold two more items at
        /// index+length.
        /// </summary>
        public static void Checksum(IList<byte> bytes, int index, int length)
        {
            byte hi, lo;
            Checksum(bytes, index, length, out hi, out lo);
            bytes[index + length] = hi;
            bytes[index + length + 1] = lo;
        }

        public static string Md5HexDigest(byte[] data)
        {
            // Lower-cased to give the usual 32-character lower-case MD5 digest.
            using (var md5 = MD5.Create()) return BytesToHex(md5.ComputeHash(data)).ToLower();
        }
        #endregion

        /// <summary>
        /// Returns 1-based positions of set bits among the lowest length bits; bitmask 5 with
        /// length 3 gives [1, 3].
        /// </summary>
        public static int[] BitmaskToPositions(int bitmask, int length)
        {
            var items = new List<int>();
            for (int i = 0; i < length; i++)
                if ((bitmask & (1 << i)) != 0)
                    items.Add(i + 1);
            return items.ToArray();
        }

        /// <summary>
        /// Shorter arrays sort first; equal lengths are ordered by the first differing bit, false
        /// before true.
        /// </summary>
        public static int CompareBitArrays(BitArray a, BitArray b)
        {
            int compareValue = a.Length.CompareTo(b.Length);
            if (compareValue != 0) return compareValue;

            for (int x = 0; x < a.Length; x++)
            {
                compareValue = a[x].CompareTo(b[x]);
                if (compareValue != 0) return compareValue;
            }

            return 0;
        }
    }
}
