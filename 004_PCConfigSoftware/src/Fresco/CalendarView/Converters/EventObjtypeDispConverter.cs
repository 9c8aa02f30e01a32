/*
 * Maps an event's target object type to a short "for ..." phrase for the calendar display. The
 * value must be a boxed obj_type_t. A type with no case returns the integer 0, not a string.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Automation;
using Fresco.Utils;

namespace Fresco.CalendarView.Converters
{
    public class EventObjtypeDispConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((obj_type_t)value)
            {
                case obj_type_t.OBJ_TYPE_ZONE:
                    return "for zone";                    
                case obj_type_t.OBJ_TYPE_GROUP:
                    return "for group";
                case obj_type_t.OBJ_TYPE_CHANNEL:
                    return "for channel";
                case obj_type_t.OBJ_TYPE_SCENE:
                    return "for scene";
                case obj_type_t.OBJ_TYPE_INPUT:
                    return "for input";
                case obj_type_t.OBJ_TYPE_LINK:
                    return "for rooms";
                default:
                    return 0;                     
               
            }
            
            
        }

        /// <summary>
        /// Returns OBJ_TYPE_NONE whatever the input. The cast still throws InvalidCastException
        /// unless value is a boxed int.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int num = (int)value;

            return obj_type_t.OBJ_TYPE_NONE;
            
        }

        #endregion
    }
}
