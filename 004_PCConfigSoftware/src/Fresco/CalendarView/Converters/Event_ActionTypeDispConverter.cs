/*
 * Maps an event's action type to the verb phrase shown before its parameter text. The value must
 * be a boxed action_type_t. ConvertBack always throws, so the binding must be one-way.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Fresco.Utils;

namespace Fresco.CalendarView.Converters
{
    public class Event_ActionTypeDispConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((action_type_t)value)
            {
                case action_type_t.ACTION_SET_LEVEL:
                    return "Set Level to";
                case action_type_t.ACTION_SET_COLOR:
                    return "Set Color to";
                case action_type_t.ACTION_SET_COLORTEMP:
                    return "Set ColorTemp to";
                case action_type_t.ACTION_SET_DELTAUV:
                    return "Set DeltaUV to";
                case action_type_t.ACTION_SET_LINK:
                    return "Set link to";
                case action_type_t.ACTION_MASK:
                    return "Mask";
                case action_type_t.ACTION_UNMASK:
                    return "Unmask";
                // Any action type without a case, including a none value, reads "None".
                default:
                    return "None";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }

        #endregion
    }
}
