/*
 * Maps a mask string to one checkbox boolean per ScheduleEventModel.MaskOptions bit, and maps it
 * back. The mask is either a number such as "5" or option names joined with '+'. The
 * ConverterParameter names the bit: "MaskOn", "MaskOff" or "MaskTimeout". In ConvertBack the value
 * is only a bool, so the current mask has to come from BindableConverterParameter, which XAML can
 * bind to the same mask string. Failures are logged, and Convert then gives false while
 * ConvertBack gives "0".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Core;
using NLog;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Utility;

namespace PC_Config_Software.WPFConverters
{
    /// <summary>
    /// The class derives from DependencyObject so that BindableConverterParameter can be a binding
    /// target.
    /// </summary>
    public class StringToMaskBoolConverter : DependencyObject, IValueConverter
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// when called with a binding argument must be Mask064OnOff, Mask128OnOff, etc.
        /// </summary>
        public string BindableConverterParameter
        {
            get { return (string) GetValue(bindableConverterParameterProperty); }
            set { SetValue(bindableConverterParameterProperty, value); }
        }

        /// <summary>
        /// The registered name has to match the CLR property, or XAML bindings to it will not
        /// resolve.
        /// </summary>
        private static readonly DependencyProperty bindableConverterParameterProperty =
            DependencyProperty.Register("BindableConverterParameter", typeof(string), typeof(StringToMaskBoolConverter));


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null && value is string)
                {
                    int maskValue;
                    // A name list such as "MaskOn+MaskTimeout" fails to parse here and goes
                    // through ConvertMaskString, which sums the named values.
                    if (!int.TryParse((string)value, out maskValue))
                    {
                        maskValue = (int)ConvertMaskString((string)value);
                    } 
                    if ((string)parameter == "MaskOn")
                    {
                        return (maskValue & (int)ScheduleEventModel.MaskOptions.MaskOn) != 0;
                    }
                    if ((string)parameter == "MaskOff")
                    {
                        return (maskValue & (int)ScheduleEventModel.MaskOptions.MaskOff) != 0;
                    }
                    if ((string)parameter == "MaskTimeout")
                    {
                        return (maskValue & (int)ScheduleEventModel.MaskOptions.MaskTimeout) != 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, ex.Message);
            }
            // False is the result for a null or non-string value, for an unknown parameter, and
            // after any exception.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This check sits outside the try, so a wrong target type reaches the caller as an
            // exception rather than being logged.
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be a string");
            }
            if (value == null)
            {
                return "0";
            }
            uint thisValue = 0;
            uint maskValue;
            // If BindableConverterParameter is null, TryParse fails and ConvertMaskString gets
            // null; Split then throws inside its outer try, and the mask becomes 0.
            if (uint.TryParse(BindableConverterParameter, out maskValue))
            {
                thisValue = maskValue;
            }
            else
            {
                thisValue = ConvertMaskString(BindableConverterParameter);
            }

            try
            {
                if ((string)parameter == "MaskOn")
                {
                    if ((bool) value)
                    {
                        thisValue |= (uint) ScheduleEventModel.MaskOptions.MaskOn;
                    }
                    else
                    {
                        // Only this bit is cleared. For example, if the bound mask is
                        // "MaskOn+MaskOff" and MaskOn is unchecked, the result is the decimal
                        // value of MaskOff alone.
                        thisValue &= ~(uint) ScheduleEventModel.MaskOptions.MaskOn;
                    }

                    return thisValue.ToString();
                }
                if ((string)parameter == "MaskOff")
                {
                    if ((bool)value)
                    {
                        thisValue |= (uint)ScheduleEventModel.MaskOptions.MaskOff;
                    }
                    else
                    {
                        thisValue &= ~(uint)ScheduleEventModel.MaskOptions.MaskOff;
                    }

                    return thisValue.ToString();
                }
                if ((string)parameter == "MaskTimeout")
                {
                    if ((bool)value)
                    {
                        thisValue |= (uint)ScheduleEventModel.MaskOptions.MaskTimeout;
                    }
                    else
                    {
                        thisValue &= ~(uint) ScheduleEventModel.MaskOptions.MaskTimeout;
                    }

                    return thisValue.ToString();
                }
                // This throw, like a failed (bool) cast above, is caught below, logged, and ends
                // in "0".
                throw new InvalidOperationException("The parameter setting for StringToMaskBoolConverter is incorrect, parameter =" + parameter);
            }
            catch (Exception ex)
            {
                Log.Warn(ex,$"Unable to convert {value}");
            }

            return "0";
        }

        /// <summary>
        /// The names are added, not ORed together, so "MaskOn+MaskOn" counts MaskOn twice.
        /// </summary>
        private uint ConvertMaskString(string maskString)
        {
            uint returnValue = 0;
            try
            {
                var splitStrings = maskString.Split('+');

                foreach (var splitString in splitStrings)
                {
                    // A piece that throws while being converted, such as an unknown name, is
                    // logged and skipped, and the remaining pieces still count.
                    try
                    {
                        returnValue += (uint) (ScheduleEventModel.MaskOptions) splitString.EnumValueOf(
                                           typeof(ScheduleEventModel.MaskOptions));
                    }
                    catch (Exception ex)
                    {                        
                        Log.Warn(ex, ex.Message);
                    }   
                }
            }
            catch
            {
                // This is reached when maskString itself cannot be split, for example when it is
                // null.
                return 0;
            }

            return returnValue;
        }


        
    }
}
