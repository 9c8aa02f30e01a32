/*
 * Maps an action_type_t to the phrase shown for a scheduled event's action in WPF bindings. It
 * works one way only: Convert picks the text with a switch, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using Fresco.Utils;

namespace Fresco.ScheduleCreator.Converters
{
    public class Event_ActionTypeDispConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed action_type_t; any other boxed type throws
            // InvalidCastException here.
            action_type_t actionType = (action_type_t)value;
            switch (actionType)
            {
                case  action_type_t.ACTION_SET_LEVEL: 
                    return ("Set Level to");
                case action_type_t.ACTION_SET_COLOR: 
                    return "Set Color to";
                case action_type_t.ACTION_SET_COLORTEMP: 
                    return "Set ColorTemp to";
                case action_type_t.ACTION_SET_DELTAUV:         
                    return "Set DeltaUV to" ;                   
                case action_type_t.ACTION_SET_LINK: 
                    return "Set link to";
                // Mask and Unmask take no target, so their text has no trailing "to".
                case action_type_t.ACTION_MASK: 
                    return "Mask";
                case action_type_t.ACTION_UNMASK:
                    return "Unmask";
                // Any action type not listed, including numbers outside the enum's named members,
                // shows as "None".
                default: 
                    return "None"; ;
            }
        
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings that use this converter must not push values back to the source, because a
            // write-back raises NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
