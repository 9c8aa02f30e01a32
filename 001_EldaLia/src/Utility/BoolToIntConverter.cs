/*
 * Converts a bool to one of two configurable integers for one-way WPF bindings; because
 * ProvideValue returns this instance, it can be used inline in XAML.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace EldaLia.Utility
{
	[ValueConversion(typeof(bool), typeof(int))]
	public class BoolToIntConverter : MarkupExtension, IValueConverter
	{
		public BoolToIntConverter() { }

		public int TrueValue { get; set; }
		public int FalseValue { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxes without a check, so a null or non-bool value throws.
			return (bool)value ? TrueValue : FalseValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
		public override object ProvideValue(System.IServiceProvider serviceProvider) { return this; }
	}
}
