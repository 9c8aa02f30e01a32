using System;
using System.ComponentModel;
using System.Globalization;
using Core;

namespace FrescoUI.Utility
{
	/// <summary>
	/// Shows an enum member as its [Description] text (its name when it has none) and reads a
	/// description back, ignoring case; names and numbers are read as EnumConverter reads them.
	/// </summary>
	public class EnumDescriptionTypeConverter : EnumConverter
	{
		public EnumDescriptionTypeConverter(Type type) : base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A value with no single member (combined flags, an undefined number) has no description.
			var description = destinationType == typeof(string) && value is Enum member ? member.GetDescription() : string.Empty;
			return description.Length > 0 ? description : base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text)
				foreach (Enum member in Enum.GetValues(EnumType))
					if (string.Equals(member.GetDescription(), text.Trim(), StringComparison.OrdinalIgnoreCase))
						return member;
			return base.ConvertFrom(context, culture, value);
		}
	}
}
