/*
 * WPF binding converters that turn schedule event fields into display text and list positions, and
 * back again. EventTimeConverter and ActionParameterConverter format raw values as text, and
 * Event_ColorConverter turns the "RGB(r,g,b)" text that ActionParameterConverter produces into a
 * "#RRGGBB" string. The other converters map enum values to zero-based positions that follow the
 * label order of the choice classes, and map a chosen position back. Each keeps its Convert and
 * ConvertBack tables in the same order, so adding a choice means editing both switches and the
 * matching dictionary together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Globalization;
using Fresco.Utils;
using PC_Config_Software.Utility;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Fresco.ScheduleCreator.Converters
{
    /// <summary>
    /// For "in Event List" Listed time parameter
    /// </summary>
    public class EventTimeConverter : IValueConverter
    {
        /// <summary>
        /// Unboxes value as a UInt16, so the bound property must hold exactly that type. The number
        /// is shown in plain decimal, and only a two-digit result gets a trailing colon: 12 becomes
        /// "12:", while 5 and 130 stay "5" and "130".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UInt16 time = (UInt16)value;
            string timeString = time.ToString();
            if (timeString.Length == 2 && !timeString.Contains(":"))
            {
                timeString = timeString + ":";
            }

            return timeString;
        }

        /// <summary>
        /// Applies the same UInt16 formatting as Convert, so it also expects a UInt16 value and
        /// returns a string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UInt16 time = (UInt16)value;
            string timeString = time.ToString();
            if (timeString.Length == 2 && !timeString.Contains(":"))
            {
                timeString = timeString + ":";
            }

            return timeString;
        }
    }

    /// <summary>
    /// Change Action Parameter Unit
    /// </summary>
    public class ActionParameterConverter : IMultiValueConverter
    {
        /// <summary>
        /// Formats an action's parameter for display. values[0] is the raw parameter and values[1]
        /// is the action type, matched by substring of its string form. A type that matches no
        /// branch, or a mask or link value outside the known enum members, yields an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //first object is parameter.. second object is data type
            object data = values[0];
            object dataType = values[1];
            string retval = "";

            // Branch order matters where names overlap: ACTION_SET_COLORTEMP also contains
            // "ACTION_SET_COLOR", which is why the color branch excludes "TEMP". A level of 75
            // shows as "75%".
            if (dataType.ToString().Contains("ACTION_SET_LEVEL"))
            {
                retval = data.ToString() + "%";
            }
            else if (dataType.ToString().Contains("ACTION_SET_COLOR") && !dataType.ToString().Contains("TEMP"))
            {
                //ColorString
                byte[] myByte = BitConverter.GetBytes((UInt32)data);
                // On a little-endian machine GetBytes gives the low byte first, and reversing puts
                // it last. So 0x00112233 becomes bytes 00,11,22,33 and shows as "RGB(51,34,17)":
                // red comes from the low byte and the top byte is unused.
                Array.Reverse(myByte, 0, myByte.Length);
                retval = "RGB(" + myByte[3] + "," + myByte[2] + "," + myByte[1] + ")";
            }
            else if (dataType.ToString().Contains("ACTION_SET_COLORTEMP"))
            {
                retval = data.ToString() + "K";
            }
            else if (dataType.ToString().Contains("ACTION_SET_DELTAUV"))
            {
                // Reinterprets the unsigned bits as signed in the default unchecked context. So
                // 0xFFFFFFFF becomes -1 and shows as "-1%", 5 shows as "+5%", and zero shows as
                // "0" with no percent sign.
                int deltauv = (int)(UInt32)data;
                if (deltauv > 0)
                {
                    retval = "+" + deltauv + "%";
                }
                else if (deltauv < 0)
                {
                    retval = deltauv + "%";
                }
                else
                {
                    retval = "0";
                }
            }
            else if (dataType.ToString().Contains("ACTION_MASK") || dataType.ToString().Contains("ACTION_UNMASK"))
            {
                // Mask and unmask share one display: the parameter holds the mask type, shown with
                // the same labels as CollectionInputMaskTypeChoices.
                UInt32 inputmaskTypeVal = (UInt32)data;
                if (inputmaskTypeVal == (UInt32)inputmask_ctrl_type_e.INPUTMASK_ONS)
                {
                    retval = "ONs";
                }
                else if (inputmaskTypeVal == (UInt32)inputmask_ctrl_type_e.INPUTMASK_OFFS)
                {
                    retval = "OFFs";
                }
                else if (inputmaskTypeVal == (UInt32)inputmask_ctrl_type_e.INPUTMASK_TIMEOUTS)
                {
                    retval = "TIMEOUTs";
                }
            }
            else if (dataType.ToString().Contains("ACTION_SET_LINK"))
            {
                // Shows "Linked" or "Unlinked", which is different wording from the Link and
                // Unlink labels in CollectionLinkStatusChoices.
                UInt32 linkVal = (UInt32)data;
                if (linkVal == (UInt32)action_set_link_status_e.SET_LINK)
                {
                    retval = "Linked";
                }
                else if (linkVal == (UInt32)action_set_link_status_e.SET_NOLINK)
                {
                    retval = "Unlinked";
                }
            }
            
            return retval;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }

    /// <summary>
    /// Turns "RGB(r,g,b)" text into a "#RRGGBB" string, falling back to "#000000" when the text
    /// does not have that shape.
    /// </summary>
    public class Event_ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ColorString = (string)value;
            int R = 0, G = 0, B = 0;
            //RGB(r,g,b) -->#RRGGBB
            if (ColorString.Contains("RGB("))
            {
                ColorString = ColorString.Replace("RGB(", "");
            }
            if (ColorString.Contains(")"))
            {
                ColorString = ColorString.Replace(")", "");
            }
            // Match comma
            MatchCollection mathchedResult = Regex.Matches(ColorString, ",");
            // Exactly two commas are required, so "RGB(1,2)" or "RGB(1,2,3,4)" leaves all channels
            // at zero.
            if (mathchedResult.Count == 2) //RGB
            {
                string[] RGB_Result = ColorString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // RemoveEmptyEntries drops blank parts, so "RGB(1,,2)" passes the comma count but
                // splits into two parts and stays black. A non-numeric part makes Int32.Parse
                // throw.
                if (RGB_Result.Length == 3 && RGB_Result[0] != "" && RGB_Result[1] != "" && RGB_Result[2] != "")
                {
                    R = Int32.Parse(RGB_Result[0]);
                    G = Int32.Parse(RGB_Result[1]);
                    B = Int32.Parse(RGB_Result[2]);
                }

            }
            
            // X2 writes at least two uppercase hex digits per channel, so RGB(255,128,0) gives
            // "#FF8000".
            return "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }

    
    /// <summary>
    /// Maps the input mask type to positions 0 to 2 in the order ONs, OFFs, TIMEOUTs, which is the
    /// same order as the labels in CollectionInputMaskTypeChoices.
    /// </summary>
    public class ParameterInputMasktypeIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be boxed as uint. Any other mask type gives -1, the no-selection
            // index of WPF selectors.
            switch ((uint)value)
            {
                case (uint)inputmask_ctrl_type_e.INPUTMASK_ONS:
                    return 0;
                case (uint)inputmask_ctrl_type_e.INPUTMASK_OFFS:
                    return 1;
                case (uint)inputmask_ctrl_type_e.INPUTMASK_TIMEOUTS:
                    return 2;
                default:
                    return -1;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // A value that is not a boxed int is reported through ErrorHandler and then treated as
            // index 0. So it falls back to INPUTMASK_ONS, as does any index outside 0 to 2.
            int selectedIndex = 0;
            try
            {
                selectedIndex = (int)value;
            }
            catch (InvalidCastException ex)
            {
                ErrorHandler.ErrorMessage("Value converting failed in " + ex.Source,
                    ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
            }

            switch (selectedIndex)
            {
                case 0:
                    return (uint)inputmask_ctrl_type_e.INPUTMASK_ONS;
                case 1:
                    return (uint)inputmask_ctrl_type_e.INPUTMASK_OFFS;
                case 2:
                    return (uint)inputmask_ctrl_type_e.INPUTMASK_TIMEOUTS;
                default:
                    return (uint)inputmask_ctrl_type_e.INPUTMASK_ONS;
            }
        }
    }

    /// <summary>
    /// Maps SET_LINK to position 0 and SET_NOLINK to position 1, matching the Link, Unlink order of
    /// CollectionLinkStatusChoices. Other statuses give -1.
    /// </summary>
    public class ParameterLinkStatusIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((uint)value)
            {
                case (uint)action_set_link_status_e.SET_LINK:
                    return 0;
                case (uint)action_set_link_status_e.SET_NOLINK:
                    return 1;
                default:
                    return -1;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Uses the same fallback as the mask converter: a failed cast is logged and becomes
            // index 0, and any index other than 1 yields SET_LINK.
            int selectedIndex = 0;
            try
            {
                selectedIndex = (int)value;
            }
            catch (InvalidCastException ex)
            {
                ErrorHandler.ErrorMessage("Value converting failed in " + ex.Source,
                    ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
            }

            switch (selectedIndex)
            {
                case 0:
                    return (uint)action_set_link_status_e.SET_LINK;
                case 1:
                    return (uint)action_set_link_status_e.SET_NOLINK;
                default:
                    return (uint)action_set_link_status_e.SET_LINK;
            }
        }
    }

    
    /// <summary>
    /// Maps the event time type to positions 0 to 2 in the TimeClock, Sunrise, Sunset order of
    /// CollectionDataTimeType.
    /// </summary>
    public class Event_TimetypeIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Here an unmatched type such as EVENT_TIME_TYPE_NONE shows as position 0, so it
            // displays as TimeClock, and a round trip turns it into EVENT_TIME_TYPE_TIMECLOCK.
            switch ((event_time_type_t)value)
            {
                case event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK:
                    return 0;
                case event_time_type_t.EVENT_TIME_TYPE_SUNRISE:
                    return 1;
                case event_time_type_t.EVENT_TIME_TYPE_SUNSET:
                    return 2;
                default:
                    //Selected None
                    return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only indexes 0 to 2 give a time type; -1 or any other index yields
            // EVENT_TIME_TYPE_NONE.
            switch ((int)value)
            {
                case 0:
                    return event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK;
                case 1:
                    return event_time_type_t.EVENT_TIME_TYPE_SUNRISE;
                case 2:
                    return event_time_type_t.EVENT_TIME_TYPE_SUNSET;
                default:
                    return event_time_type_t.EVENT_TIME_TYPE_NONE;
            }
        }
    }

    /// <summary>
    /// Puts every action in one list of seven positions: the four of CollectionDataAction first,
    /// then mask, unmask and link. ACTION_SET_LEVEL is position 0 here but position 2 in
    /// Event_ActiontypeInputMaskIndexConverter, so each converter must be paired with its own
    /// choice list.
    /// </summary>
    public class Event_ActiontypeIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((action_type_t)value)
            {
                case action_type_t.ACTION_SET_LEVEL:
                    return 0;
                case action_type_t.ACTION_SET_COLOR:
                    return 1;
                case action_type_t.ACTION_SET_COLORTEMP:
                    return 2;
                case action_type_t.ACTION_SET_DELTAUV:
                    return 3;
                case action_type_t.ACTION_MASK:
                    return 4;
                case action_type_t.ACTION_UNMASK:
                    return 5;
                case action_type_t.ACTION_SET_LINK:
                    return 6;
                default:
                    return -1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Indexes outside 0 to 6, including -1, come back as ACTION_NONE, so a cleared
            // selection stores no action.
            switch ((int)value)
            {
                case 0:
                    return action_type_t.ACTION_SET_LEVEL;
                case 1:
                    return action_type_t.ACTION_SET_COLOR;
                case 2:
                    return action_type_t.ACTION_SET_COLORTEMP;
                case 3:
                    return action_type_t.ACTION_SET_DELTAUV;
                case 4:
                    return action_type_t.ACTION_MASK;
                case 5:
                    return action_type_t.ACTION_UNMASK;
                case 6:
                    return action_type_t.ACTION_SET_LINK;
                default:
                    return action_type_t.ACTION_NONE;
            }
        }
    }

    /// <summary>
    /// Matches the single entry of CollectionDataActionLink. Only ACTION_SET_LINK is position 0 and
    /// every other action is -1; only index 0 converts back to ACTION_SET_LINK, and anything else
    /// becomes ACTION_NONE.
    /// </summary>
    public class Event_ActiontypeLinkIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            action_type_t action = (action_type_t)value;
            if (action == action_type_t.ACTION_SET_LINK)
            {
                return 0;
            }
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = (int)value;
            if (index == 0)
            {
                return action_type_t.ACTION_SET_LINK;
            }
            return action_type_t.ACTION_NONE;
        }
    }

    /// <summary>
    /// Matches the Mask, Unmask, Set Level order of CollectionDataActionInputMask as positions 0 to
    /// 2. Other actions give -1, and other indexes give ACTION_NONE.
    /// </summary>
    public class Event_ActiontypeInputMaskIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((action_type_t)value)
            {
                case action_type_t.ACTION_MASK:
                    return 0;
                case action_type_t.ACTION_UNMASK:
                    return 1;
                case action_type_t.ACTION_SET_LEVEL:
                    return 2;
                default:
                    return -1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((int)value)
            {
                case 0:
                    return action_type_t.ACTION_MASK;
                case 1:
                    return action_type_t.ACTION_UNMASK;
                case 2:
                    return action_type_t.ACTION_SET_LEVEL;
                default:
                    return action_type_t.ACTION_NONE;
            }
        }
    }

    /// <summary>
    /// Maps object types to positions 0 to 5 in the Zone, Group, Channel, Scene, Input, Link order
    /// of CollectionDataObj.
    /// </summary>
    public class Event_ObjtypeIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((obj_type_t)value)
            {
                case obj_type_t.OBJ_TYPE_ZONE:
                    return 0;
                case obj_type_t.OBJ_TYPE_GROUP:
                    return 1;
                case obj_type_t.OBJ_TYPE_CHANNEL:
                    return 2;
                case obj_type_t.OBJ_TYPE_SCENE:
                    return 3;
                case obj_type_t.OBJ_TYPE_INPUT:
                    return 4;
                case obj_type_t.OBJ_TYPE_LINK:
                    return 5;
                default:
                    // An unmatched type such as OBJ_TYPE_NONE shows as Zone, while ConvertBack
                    // turns any index outside 0 to 5 into OBJ_TYPE_NONE.
                    return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((int)value)
            {
                case 0:
                    return obj_type_t.OBJ_TYPE_ZONE;
                case 1:
                    return obj_type_t.OBJ_TYPE_GROUP;
                case 2:
                    return obj_type_t.OBJ_TYPE_CHANNEL;
                case 3:
                    return obj_type_t.OBJ_TYPE_SCENE;
                case 4:
                    return obj_type_t.OBJ_TYPE_INPUT;
                case 5:
                    return obj_type_t.OBJ_TYPE_LINK;
                default:
                    return obj_type_t.OBJ_TYPE_NONE;
            }
        }
    }
}
