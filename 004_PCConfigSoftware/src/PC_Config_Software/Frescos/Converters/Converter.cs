using System;
using System.Globalization;
using System.Windows.Data;

namespace PC_Config_Software.Frescos.Converters
{
	public class Converter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxes the bound value, so the source property must be an actual byte; an int or
			// null throws.
			return ((byte)value).ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding engine does not convert what a converter hands back, so the text is
			// parsed to the byte the source holds here.
			return byte.Parse((string)value, culture);
		}
	}
}
