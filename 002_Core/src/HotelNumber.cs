/*
 * Represents a dotted numeric identifier as a list of integer segments, printed as "1.2.3" and
 * ordered segment by segment by number.
 */
using System;
using System.Collections.Generic;

namespace Core
{
	public class HotelNumber : IComparable
	{
		public HotelNumber(params int[] list)
		{
			// Keeps the params array itself, so a caller who passes an array and later changes it
			// also changes this value.
			this.Segments = list;
		}

		public IList<int> Segments { get; }

		public override string ToString()
		{
			string result = string.Empty;

			if (this.Segments == null)
			{
				return result;
			}

			foreach (int segment in this.Segments)
			{
				if (!string.IsNullOrEmpty(result))
				{
					result = result + "." + segment.ToString();
				}
				else
				{
					result = segment.ToString();
				}
			}

			return result;
		}

		/// <summary>
		/// Null segments sort before empty ones, and empty ones sort before any non-empty list.
		/// Otherwise segments compare by number from left to right, and when one list is a prefix
		/// of the other the shorter sorts first: 1.9 &lt; 1.10 &lt; 1.10.2.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}

			if (obj is HotelNumber hotelNumberb)
			{
				if (this.Segments == null && hotelNumberb.Segments == null)
				{
					return 0;
				}
				else if (this.Segments == null)
				{
					return -1;
				}
				else if (hotelNumberb.Segments == null)
				{
					return 1;
				}

				if (this.Segments.Count == 0 && hotelNumberb.Segments.Count == 0)
				{
					return 0;
				}
				else if (this.Segments.Count == 0)
				{
					return -1;
				}
				else if (hotelNumberb.Segments.Count == 0)
				{
					return 1;
				}

				for (int i = 0; i < Math.Min(this.Segments.Count, hotelNumberb.Segments.Count); i++)
				{
					if (this.Segments[i] < hotelNumberb.Segments[i])
					{
						return -1;
					}
					else if (this.Segments[i] > hotelNumberb.Segments[i])
					{
						return 1;
					}
				}

				if (this.Segments.Count != hotelNumberb.Segments.Count)
				{
					return this.Segments.Count > hotelNumberb.Segments.Count ? 1 : -1;
				}
			
				return 0;
			}

			throw new ArgumentException("Object is not a HotelNumber");
		}
	}
}
