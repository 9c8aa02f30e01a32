using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace FrescoUI.Utility
{
	/// <summary>
	/// true shows TrueString; false or no value shows FalseString.
	/// </summary>
	public class Bool2TextConverter : IValueConverter
	{
		public string TrueString { get; set; }
		public string FalseString { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is bool b && b ? TrueString : FalseString;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			Equals(value, TrueString);
	}

	/// <summary>
	/// true is Visible; false or no value is Collapsed.
	/// </summary>
	public class Bool2VisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is bool b && b ? Visibility.Visible : Visibility.Collapsed;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			Equals(value, Visibility.Visible);
	}

	/// <summary>
	/// Joins the bound bools: the parameter "Or" gives true when any is true, anything else (And)
	/// when all are. A value that is no bool counts as false.
	/// </summary>
	public class BoolArrayToBoolConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
			string.Equals(parameter as string, "Or", StringComparison.OrdinalIgnoreCase)
				? values.Any(x => x is bool b && b)
				: values.All(x => x is bool b && b);

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
			throw new NotSupportedException();
	}

	/// <summary>
	/// A number as hexadecimal text and back. With a parameter (hex text) it answers instead
	/// whether the value is a number other than the parameter's.
	/// </summary>
	public class HexidecimalValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var number = ToNumber(value);
			if (parameter != null)
				return number.HasValue && number != ToNumber(parameter);
			return number?.ToString("X", culture) ?? string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var number = ToNumber(value);
			return number.HasValue ? System.Convert.ChangeType(number.Value, Nullable.GetUnderlyingType(targetType) ?? targetType, culture) : DependencyProperty.UnsetValue;
		}

		private static ulong? ToNumber(object value)
		{
			if (value is string text)
			{
				text = text.Trim();
				if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
					text = text.Substring(2);
				return ulong.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var parsed) ? parsed : (ulong?)null;
			}
			return value is IConvertible && !(value is bool) ? System.Convert.ToUInt64(value, CultureInfo.InvariantCulture) : (ulong?)null;
		}
	}

	public enum NumberRadix
	{
		DEC,
		HEX
	}

	/// <summary>
	/// A number as NumberOfGroups groups of BytesPerGroup digits joined by Separator, zero-padded
	/// on the left (HEX, 2 and 3 give "12-34-56" for 0x123456); digits beyond that stay in the
	/// first group. Text is read back the same way.
	/// </summary>
	public class UintToDataStringConverter : IValueConverter
	{
		public string Separator { get; set; } = "-";
		public NumberRadix Radix { get; set; } = NumberRadix.DEC;
		public int BytesPerGroup { get; set; } = 2;
		public int NumberOfGroups { get; set; } = 1;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is IConvertible) || value is string || value is bool)
				return string.Empty;
			var number = System.Convert.ToUInt64(value, CultureInfo.InvariantCulture);
			var digits = (Radix == NumberRadix.HEX ? number.ToString("X") : number.ToString(CultureInfo.InvariantCulture))
				.PadLeft(BytesPerGroup * NumberOfGroups, '0');
			var first = digits.Length - BytesPerGroup * (NumberOfGroups - 1);
			return string.Join(Separator, new[] { digits.Substring(0, first) }
				.Concat(Enumerable.Range(0, NumberOfGroups - 1).Select(i => digits.Substring(first + i * BytesPerGroup, BytesPerGroup))));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var text = (value as string ?? string.Empty).Replace(Separator, string.Empty).Trim();
			return ulong.TryParse(text, Radix == NumberRadix.HEX ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture, out var number)
				? System.Convert.ChangeType(number, Nullable.GetUnderlyingType(targetType) ?? targetType, culture)
				: DependencyProperty.UnsetValue;
		}
	}
}
