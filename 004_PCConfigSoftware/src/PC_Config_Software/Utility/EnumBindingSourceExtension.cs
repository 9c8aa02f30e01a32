/*
 * A XAML markup extension that supplies the values of an enum type as an array for a binding
 * source such as a combobox. The type is checked when set and again when the value is provided,
 * and a nullable enum type yields one extra leading element.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace PC_Config_Software.Utility
{
    /// <summary>
    /// Helper class exposing all positions of the enum type as ItemsSource
    /// for a combobox.
    /// Usage is:
    /// {Binding Source={ui:EnumBindingSource {x:Type MyEnum}}}
    /// </summary>
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private Type enumType;
        public EnumBindingSourceExtension()
        {
        }

        public EnumBindingSourceExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        public Type EnumType
        {
            get { return this.enumType; }
            set
            {
                // Nullable enum types such as MyEnum? pass by testing their underlying type. Null
                // is accepted here, but then ProvideValue throws.
                if (value != this.enumType)
                {
                    if (null != value)
                    {
                        Type enumType = Nullable.GetUnderlyingType(value) ?? value;
                        if (!enumType.IsEnum)
                            throw new ArgumentException("Type must be for an Enum.");
                    }

                    this.enumType = value;
                }
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (null == this.enumType)
                throw new InvalidOperationException("The EnumType must be specified.");

            Type actualEnumType = Nullable.GetUnderlyingType(enumType) ?? enumType;
            Array enumValues = Enum.GetValues(actualEnumType);

            // A plain enum type returns Enum.GetValues unchanged.
            if (actualEnumType == this.enumType)
                return enumValues;

            // For a nullable type the array is one longer and values are copied from index 1.
            // Element 0 holds the enum's zero value, because an array of the enum type cannot hold
            // null: values A=0, B=1 give [A, A, B].
            Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);
            return tempArray;
        }
    }
}
