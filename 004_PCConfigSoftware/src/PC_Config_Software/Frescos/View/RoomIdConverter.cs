/*
 * A one-way WPF binding converter that shows a uint room id as the text returned by
 * RoomNumberConvert.RoomLetter; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Core;

namespace PC_Config_Software.Frescos.View
{
    [ValueConversion(typeof(uint), typeof(string))]
    public class RoomIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed uint and throws on any other type.
            return RoomNumberConvert.RoomLetter((uint)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
