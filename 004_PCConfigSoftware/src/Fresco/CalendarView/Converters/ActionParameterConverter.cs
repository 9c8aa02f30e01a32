/*
 * Turns an action's raw parameter into the short text shown beside a calendar event. values[0] is
 * the parameter and values[1] is the action type. The type's ToString text is tested for
 * substrings in a fixed order, and the first match picks the format. A type that matches no
 * branch, or a mask or link value outside the listed ones, gives an empty string. ConvertBack
 * always throws, so the binding can only run one way.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Automation;
using Fresco.Utils;

namespace Fresco.CalendarView.Converters
{
    public class ActionParameterConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// values needs at least two entries. The colour, delta, mask and link branches unbox
        /// values[0] straight to uint, so it must be a boxed uint there. The level and
        /// colour-temperature branches only call ToString on it.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)            
        {
            object valueOne = values[0];
            object valueTwo = values[1];

            string ParameterDisp = "";

            // The order of tests matters. "ACTION_SET_COLOR" is also the start of
            // "ACTION_SET_COLORTEMP", so the colour branch skips names containing TEMP; otherwise
            // a colour temperature would be shown as RGB.
            if (valueTwo.ToString().Contains("ACTION_SET_LEVEL"))
            {
                ParameterDisp = valueOne.ToString() + "%";
            }
            else if (valueTwo.ToString().Contains("ACTION_SET_COLOR") && !valueTwo.ToString().Contains("TEMP"))
            {
                // The colour is packed in a uint with red in bits 0-7, green in 8-15 and blue in
                // 16-23, as ScheduleCreator writes it. After the reverse, RGB[3], RGB[2] and RGB[1]
                // hold those bytes on a little-endian machine. For example, 0x00FF8000 shows
                // "RGB(0,128,255)".
                var RGB = BitConverter.GetBytes((uint)valueOne);
                Array.Reverse(RGB, 0, RGB.Length);
                ParameterDisp = "RGB(" + RGB[3].ToString() + "," + RGB[2].ToString() + "," + RGB[1].ToString() + ")";

            }
            else if (valueTwo.ToString().Contains("ACTION_SET_COLORTEMP"))
            {
                ParameterDisp = valueOne.ToString() + "K";
            }
            else if (valueTwo.ToString().Contains("ACTION_SET_DELTAUV"))
            {
                // The unsigned parameter is reinterpreted as signed (in the default unchecked
                // context). For example, 0xFFFFFFFB becomes -5 and shows "-5%", while 5 shows
                // "+5%".
                int val = (int)(uint)valueOne;                
                if(val>0)
                {
                    ParameterDisp = "+" + val.ToString() + "%";
                }
                else if(val<0)
                {
                    ParameterDisp = val.ToString() + "%";
                }
                else
                {
                    ParameterDisp = "0";
                }                
            }
            else if (valueTwo.ToString().Contains("ACTION_MASK") || 
                     valueTwo.ToString().Contains("ACTION_UNMASK"))
            {
                // The parameter is compared as a single value, so a combination such as 3 matches
                // no case and leaves the text empty.
                uint val = (uint)valueOne;

                if (val == 1u)
                {
                    ParameterDisp = "ONs";
                }
                else if (val == 2u)
                {
                    ParameterDisp = "OFFs";
                }
                else if (val == 4u)
                {
                    ParameterDisp = "TIMEOUTs";
                }
            }
            else if (valueTwo.ToString().Contains("ACTION_SET_LINK"))
            {
                // Only 0 and 1 have text; any other value leaves the result empty.
                uint val = (uint)valueOne;

                if (val == 1)
                {
                    ParameterDisp = "Linked";
                }
                else if (val == 0)
                {
                    ParameterDisp = "Unlinked";
                }
            }
            return ParameterDisp;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }

        #endregion
    }
}
