/*
 * One-way converter that turns a DateTime into a month or year number, a day string padded to two
 * characters, or the full date text, chosen by a string parameter.
 */
using System;
using System.Windows.Data;

namespace Fresco.CalendarView.Converters
{
    public class DateConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime date = (DateTime)value;
            // The parameter must be a non-null string; matching ignores case, so "day" and "DAY"
            // behave the same.
            switch (((string)parameter).ToUpper())
            {
                case "MONTH":
                    return date.Month;

                case "YEAR":
                    return date.Year;

                case "DAY":
                    // Single-digit days get a leading space so all day numbers are two characters
                    // wide: 7 becomes " 7", while 12 stays "12".
                    if(date.Day >= 10)
                    {
                        return date.Day.ToString() ?? "";
                    }
                    else
                    {
                        return " " + date.Day.ToString();
                    }
            }
            // Any other parameter falls back to the date's default string form.
            return date.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
