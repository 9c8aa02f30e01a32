/*
 * Turns the "RGB(r,g,b)" text from ActionParameterConverter into a "#RRGGBB" colour string. The
 * wrapper is stripped and the three numbers are formatted as hex. For example, "RGB(0,128,255)"
 * gives "#0080FF". Text without exactly two commas gives "#000000". A null value throws at the
 * first Contains. A part that is not a number makes int.Parse throw.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Fresco.Utils;
using PC_Config_Software.Inputs;

namespace Fresco.CalendarView.Converters
{
    public class Event_ColorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string input = (string)value;

            int red = 0;
            int green = 0;
            int blue = 0;
            
            if(input.Contains("RGB("))
            {
                input = input.Replace("RGB(", "");
            }

            if (input.Contains(")"))
            {
                input = input.Replace(")", "");
            }
            
            // Empty parts are dropped in the split, so "1,,2" passes this comma test but gives two
            // parts and stays black.
            if(Regex.Matches(input,",").Count == 2)
            {
                string[] separators = {","};

                string[] RGB = input.Split(separators,StringSplitOptions.RemoveEmptyEntries);
                
                if (RGB.Length == 3)
                {
                    if (RGB[0] != "" && RGB[1] != "" && RGB[2] != "")
                    {
                        red = int.Parse(RGB[0]);
                        green = int.Parse(RGB[1]);
                        blue = int.Parse(RGB[2]);
                    }
                }
            }
            // "X2" is only a minimum width, so a part above 255 (for example 300, which gives
            // "12C") makes the string longer than seven characters.
            return "#" + red.ToString("X2") + green.ToString("X2") + blue.ToString("X2");
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }

        #endregion
    }
}
