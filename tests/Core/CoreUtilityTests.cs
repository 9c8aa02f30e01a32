/*
 * Checks Core's small helpers: room numbers and room letters converting both ways, HotelNumber
 * ordering, and enum descriptions read, parsed back and sorted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Core;
using Xunit;

namespace Tests.Core
{
	public class CoreUtilityTests
	{
		/// <summary>
		/// Each row must round-trip, so 5 gives "A+C" and "A+C" gives 5 again, and 0 pairs with
		/// "Local".
		/// </summary>
		[Theory]
		[InlineData(5u, "A+C")]
		[InlineData(0u, "Local")]
		[InlineData(0x800001u, "A+X")]
		public void RoomNumberConvertsBothWays(uint number, string letters)
		{
			Assert.Equal(letters, RoomNumberConvert.RoomLetter(number));
			Assert.Equal(number, RoomNumberConvert.RoomNumber(letters));
		}

		/// <summary>
		/// Order and repeats of letters don't count, so "CAA" gives the same number as "A+C".
		/// </summary>
		[Fact]
		public void RoomLettersIgnoreOrderAndRepeats()
		{
			Assert.Equal(5u, RoomNumberConvert.RoomNumber("CAA"));
			Assert.Equal("Invalid", RoomNumberConvert.RoomLetter(0x1000000));
		}

		/// <summary>
		/// Expected order: a null Segments array sorts first, then an empty one, then a prefix
		/// before its longer forms (1.2 before 1.2.0), and segments compare as numbers, so 9 comes
		/// before 10.
		/// </summary>
		[Fact]
		public void HotelNumbersOrderBySegmentsAsIntegers()
		{
			var sorted = new[]
			{
				new HotelNumber(1, 2, 10), new HotelNumber(1, 2, 0), new HotelNumber(), new HotelNumber(null),
				new HotelNumber(1, 2), new HotelNumber(1, 2, 9)
			}.OrderBy(h => h).Select(h => h.Segments == null ? "null" : h.ToString());

			Assert.Equal(new[] { "null", "", "1.2", "1.2.0", "1.2.9", "1.2.10" }, sorted);
			// Any HotelNumber ranks above null, while an argument of another type throws instead
			// of comparing.
			Assert.Equal(1, new HotelNumber(1).CompareTo(null));
			Assert.Throws<ArgumentException>(() => new HotelNumber(1).CompareTo("1"));
		}

		private enum Level
		{
			[Description("Level 10")] Top,
			[Description("level 2.5")] Middle,
			[Description("Basement -1")] Bottom,
			Plain
		}

		[Fact]
		public void EnumDescriptionFallsBackToTheName()
		{
			Assert.Equal("Level 10", Level.Top.GetDescription());
			Assert.Equal("Plain", Level.Plain.GetDescription());
			Assert.Equal(Level.Middle, EnumUtils.EnumValueOf("level 2.5", typeof(Level)));
		}

		/// <summary>
		/// ByDescription sorts the text, so "Level 10" comes before "level 2.5";
		/// ByDescriptionAsNumeric sorts by the number in it, -1 then 2.5 then 10, with Plain, which
		/// has no description, landing between -1 and 2.5.
		/// </summary>
		[Fact]
		public void EnumToListSortsByDescriptionOrItsNumber()
		{
			string[] Sorted(EnumSortType sort) => EnumUtils.ToList(typeof(Level), sort).Select(p => p.Key.ToString()).ToArray();

			Assert.Equal(new[] { "Top", "Middle", "Bottom", "Plain" }, Sorted(EnumSortType.None));
			Assert.Equal(new[] { "Bottom", "Top", "Middle", "Plain" }, Sorted(EnumSortType.ByDescription));
			Assert.Equal(new[] { "Bottom", "Plain", "Middle", "Top" }, Sorted(EnumSortType.ByDescriptionAsNumeric));
		}
	}
}
