/*
 * Negates a bool for one-way bindings, such as enabling a control while a flag is false;
 * converting back is not supported and throws.
 */
using System;
using System.Windows.Data;

namespace PC_Config_Software.Scripts.View
{
    [ValueConversion(typeof (bool), typeof (bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        #region IValueConverter Members
        #region ConvertBack

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Convert

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only bool targets are accepted, so binding this to a property of another type fails
            // with InvalidOperationException at conversion time.
            if (targetType != typeof (bool))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            return !(bool) value;
        }

        #endregion
        #endregion
    }
}
