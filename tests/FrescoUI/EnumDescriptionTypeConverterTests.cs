/*
 * Checks that EnumDescriptionTypeConverter shows an enum value by its Description or, lacking one,
 * by its name, and parses either form back.
 */
using System;
using System.ComponentModel;
using FrescoUI.Utility;
using Xunit;

namespace Tests.FrescoUI
{
	public class EnumDescriptionTypeConverterTests
	{
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public enum Mode
		{
			[Description("Open collector")] OpenCollector,
			Relay
		}

		[Fact]
		public void ShowsAndReadsDescriptionsAndFallsBackToNames()
		{
			var converter = TypeDescriptor.GetConverter(typeof(Mode));
			Assert.Equal("Open collector", converter.ConvertToString(Mode.OpenCollector));
			Assert.Equal("Relay", converter.ConvertToString(Mode.Relay));
			// Parsing trims and ignores case, and text matching no description or name throws
			// FormatException.
			Assert.Equal(Mode.OpenCollector, converter.ConvertFromString("open COLLECTOR "));
			Assert.Equal(Mode.Relay, converter.ConvertFromString("relay"));
			Assert.Throws<FormatException>(() => converter.ConvertFromString("Contactor"));
		}
	}
}
