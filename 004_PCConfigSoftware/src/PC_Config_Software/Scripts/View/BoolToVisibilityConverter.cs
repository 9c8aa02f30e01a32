/*
 * Maps a bool binding value to a Visibility, by default Visible for true and Hidden for false;
 * both results are settable properties, so a view can, for instance, make false give Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PC_Config_Software.Scripts.View
{
    [ValueConversion(typeof (bool), typeof (Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
            FalseValue = Visibility.Hidden;
            TrueValue = Visibility.Visible;
        }

        public Visibility TrueValue { get; set; }

        public Visibility FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so it must be a bool.
            return (((bool) value) ? TrueValue : FalseValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
