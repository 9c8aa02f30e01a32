/*
 * Converts between plain strings and FixedLengthString in three settings: as a component-model
 * TypeConverter, as a WPF IValueConverter, and through GetBinding for WinForms. Every direction
 * works the same way: a string becomes FixedLengthString.FromString, or a cast in the WinForms
 * case, and a FixedLengthString becomes its Value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using PC_Config_Software.Model;

namespace PC_Config_Software.WPFConverters
{
    /// <summary>
    /// Converts between string and FixedLengthString
    /// </summary>
    [ValueConversion(typeof(string),typeof(FixedLengthString))]
    public class FixedLengthStringConverter : TypeConverter, IValueConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context,
            Type sourceType)
        {
            return (sourceType == typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context,
            CultureInfo culture, object value)
        {
            // The "as" turns any non-string input into null before FromString sees it.
            return FixedLengthString.FromString(value as string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context,
            Type destinationType)
        {
            return (destinationType == typeof(string));
        }

        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            // Here destinationType is ignored, and any value that is not a FixedLengthString
            // yields null.
            return (value as FixedLengthString)?.Value;            
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as FixedLengthString)?.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return FixedLengthString.FromString(value as string);
        }

        /// <summary>
        ///     Create a Binding that converts between string and FixedLengthString.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="source"></param>
        /// <param name="dataMember"></param>
        /// <returns></returns>
        public static System.Windows.Forms.Binding GetBinding(string propertyName,
               System.Windows.Forms.BindingSource source, string dataMember)
        {
            // OnValidation writes to the source only when the control validates, not on each
            // keystroke, so partial input never reaches the model.
            var binding = new System.Windows.Forms.Binding(propertyName, source, dataMember,
                //seems to be true but roll back the control not the data
                true,//formattingEnabled
                System.Windows.Forms.DataSourceUpdateMode.OnValidation);


            binding.Parse += (s, o) =>
            {
                // Parse runs from control to source and relies on the conversion operator from
                // string that FixedLengthString defines.
                o.Value = (FixedLengthString)(o.Value as string);
            };

            binding.Format += (s, o) =>
            {
                // Format runs from source to control, so the text box only ever holds the plain
                // string.
                o.Value = (o.Value as FixedLengthString)?.Value;
            };

            return binding;
        }


    }
}
