/*
 * One-way converter that gives bound text a 10-unit horizontal and 5-unit vertical padding when
 * the text is non-empty, and no padding otherwise.
 */
using System;
using System.Windows;

namespace Fresco.CalendarView.Converters
{
    public class TextPaddingConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (string)value;
            // Null and empty strings both produce null, so no padding is applied.
            if (string.IsNullOrEmpty(text)) return null;
            if (text.Length > 0)
            {
                return new Thickness(10, 5, 10, 5);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
