/*
 * Converts between a 24-bit room mask and its letter form, where bit 0 is A through bit 23 is X
 * and the set letters are joined with "+". RoomLetter builds the text from the bits, and
 * RoomNumber rebuilds the mask by checking which capital letters appear, so "A+C" and 5 map onto
 * each other.
 */
using System;

namespace Core
{
	public static class RoomNumberConvert
	{
		/// <summary>
		/// Zero maps to "Local". A value with none of the low 24 bits set, such as 16777216, maps
		/// to "Invalid", and any bits above bit 23 are dropped.
		/// </summary>
		public static string RoomLetter(uint roomNumber)
		{
			string result = string.Empty;

			if (roomNumber == 0)
			{
				return "Local";
			}

			// Each set bit appends its letter and a trailing "+", in A-to-X order. Example: 37 = 1
			// + 4 + 32 gives "A+C+F+" before trimming.
			if (Convert.ToBoolean(roomNumber & 1))
			{
				result += "A+";
			}

			if (Convert.ToBoolean(roomNumber & 2))
			{
				result += "B+";
			}

			if (Convert.ToBoolean(roomNumber & 4))
			{
				result += "C+";
			}

			if (Convert.ToBoolean(roomNumber & 8))
			{
				result += "D+";
			}

			if (Convert.ToBoolean(roomNumber & 16))
			{
				result += "E+";
			}

			if (Convert.ToBoolean(roomNumber & 32))
			{
				result += "F+";
			}

			if (Convert.ToBoolean(roomNumber & 64))
			{
				result += "G+";
			}

			if (Convert.ToBoolean(roomNumber & 128))
			{
				result += "H+";
			}

			if (Convert.ToBoolean(roomNumber & 256))
			{
				result += "I+";
			}

			if (Convert.ToBoolean(roomNumber & 512))
			{
				result += "J+";
			}

			if (Convert.ToBoolean(roomNumber & 1024))
			{
				result += "K+";
			}

			if (Convert.ToBoolean(roomNumber & 2048))
			{
				result += "L+";
			}

			if (Convert.ToBoolean(roomNumber & 4096))
			{
				result += "M+";
			}

			if (Convert.ToBoolean(roomNumber & 8192))
			{
				result += "N+";
			}

			if (Convert.ToBoolean(roomNumber & 16384))
			{
				result += "O+";
			}

			if (Convert.ToBoolean(roomNumber & 32768))
			{
				result += "P+";
			}

			if (Convert.ToBoolean(roomNumber & 65536))
			{
				result += "Q+";
			}

			if (Convert.ToBoolean(roomNumber & 131072))
			{
				result += "R+";
			}

			if (Convert.ToBoolean(roomNumber & 262144))
			{
				result += "S+";
			}

			if (Convert.ToBoolean(roomNumber & 524288))
			{
				result += "T+";
			}

			if (Convert.ToBoolean(roomNumber & 1048576))
			{
				result += "U+";
			}

			if (Convert.ToBoolean(roomNumber & 2097152))
			{
				result += "V+";
			}

			if (Convert.ToBoolean(roomNumber & 4194304))
			{
				result += "W+";
			}

			if (Convert.ToBoolean(roomNumber & 8388608))
			{
				result += "X+";
			}

			if (string.IsNullOrEmpty(result))
			{
				return "Invalid";
			}
			else
			{
				// Removes the final "+" left by the last appended letter.
				return result.Substring(0, result.Length - 1);
			}
		}

		/// <summary>
		/// Null or empty text gives 0, the same as "Local". Matching is by containment and is
		/// case-sensitive, so letter order, separators and repeats do not matter and only the
		/// capitals A to X count: "C+A", "CA" and "A+C+A" all give 5.
		/// </summary>
		public static uint RoomNumber(string roomLetter)
		{
			uint result = 0;

			if (!string.IsNullOrEmpty(roomLetter))
			{
				// These two words are handled first because containment would otherwise read their
				// capitals: "Local" would give 2048 for L and "Invalid" would give 256 for I.
				if (roomLetter == "Invalid" || roomLetter == "Local")
				{
					return 0;
				}

				if (roomLetter.Contains("A"))
				{
					result += 1;
				}

				if (roomLetter.Contains("B"))
				{
					result += 2;
				}

				if (roomLetter.Contains("C"))
				{
					result += 4;
				}

				if (roomLetter.Contains("D"))
				{
					result += 8;
				}

				if (roomLetter.Contains("E"))
				{
					result += 16;
				}

				if (roomLetter.Contains("F"))
				{
					result += 32;
				}

				if (roomLetter.Contains("G"))
				{
					result += 64;
				}

				if (roomLetter.Contains("H"))
				{
					result += 128;
				}

				if (roomLetter.Contains("I"))
				{
					result += 256;
				}

				if (roomLetter.Contains("J"))
				{
					result += 512;
				}

				if (roomLetter.Contains("K"))
				{
					result += 1024;
				}

				if (roomLetter.Contains("L"))
				{
					result += 2048;
				}

				if (roomLetter.Contains("M"))
				{
					result += 4096;
				}

				if (roomLetter.Contains("N"))
				{
					result += 8192;
				}

				if (roomLetter.Contains("O"))
				{
					result += 16384;
				}

				if (roomLetter.Contains("P"))
				{
					result += 32768;
				}

				if (roomLetter.Contains("Q"))
				{
					result += 65536;
				}

				if (roomLetter.Contains("R"))
				{
					result += 131072;
				}

				if (roomLetter.Contains("S"))
				{
					result += 262144;
				}

				if (roomLetter.Contains("T"))
				{
					result += 524288;
				}

				if (roomLetter.Contains("U"))
				{
					result += 1048576;
				}

				if (roomLetter.Contains("V"))
				{
					result += 2097152;
				}

				if (roomLetter.Contains("W"))
				{
					result += 4194304;
				}

				if (roomLetter.Contains("X"))
				{
					result += 8388608;
				}
			}

			return result;
		}
	}
}
