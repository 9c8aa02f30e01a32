/*
 * Turns an obj_type_t value into a short English phrase that names what a scheduled event applies
 * to, for WPF data binding. Convert picks the phrase with a switch, and ConvertBack does not
 * recover the original value.
 */
using System;
using System.Windows.Data;
using Fresco.Utils;

namespace Fresco.ScheduleCreator.Converters
{
    public class EventObjtypeDispConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast unboxes directly, so the bound value must be a boxed obj_type_t; any other
            // type throws InvalidCastException before the switch runs.
            obj_type_t objectType = (obj_type_t)value;
            switch(objectType)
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
                // The link type is shown as "rooms", not "link".
                case obj_type_t.OBJ_TYPE_LINK:
                    return "for rooms";
                default:
                    return 0;
            }
                   
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int actionId = (int)value;
            // OBJ_TYPE_NONE is returned whatever is passed in, so a write-back through the binding
            // loses the object type.
            return obj_type_t.OBJ_TYPE_NONE;
        }
    }
}
