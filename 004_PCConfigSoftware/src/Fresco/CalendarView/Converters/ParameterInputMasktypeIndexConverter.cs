/*
 * Maps a list index to a mask parameter value and back: 0, 1 and 2 become 1, 2 and 4, the values
 * that ActionParameterConverter shows as ONs, OFFs and TIMEOUTs. Both directions need a boxed int.
 */
using System;
using System.Windows.Data;
using Fresco.Utils;

namespace Fresco.CalendarView.Converters
{
    public class ParameterInputMasktypeIndexConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int val = (int)value;
            switch (val)
            {
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 4;
            }

            // An index outside 0-2 falls back to 1.
            return 1;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            int val = (int)value;

            switch (val)
            {
                case 1:
                    return 0;
                case 2:
                    return 1;
                case 4:
                    return 2;
            }

            // A value other than 1, 2 or 4 maps back to -1.
            return -1;
        }

        #endregion
    }
}
