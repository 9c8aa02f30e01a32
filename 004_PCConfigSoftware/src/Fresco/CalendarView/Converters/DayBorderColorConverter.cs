/*
 * One-way converter that gives a blue border brush when the bound boolean is true and no brush
 * when it is false.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;


namespace Fresco.CalendarView.Converters
{
    public class DayBorderColorConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value == true)
            {
                // Both gradient stops are the same pure blue and run top to bottom, so the brush
                // paints as solid blue.
                return new LinearGradientBrush(
                       Color.FromRgb(0, 0, 255),
                       Color.FromRgb(0, 0, 255),
                       new System.Windows.Point(.5, 0),
                       new System.Windows.Point(.5, 1));
            }
            // Returning null leaves the border with no brush.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
