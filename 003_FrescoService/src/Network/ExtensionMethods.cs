/*
 * Turns an enum value into the text of its DescriptionAttribute, or its own name when it has none.
 */
using System;
using System.ComponentModel;

namespace FrescoService.Network
{
	public static class ExtensionMethods
	{
		public static string ToDescription(this Enum en)
		{
			Type type = en.GetType();
			var memInfo = type.GetMember(en.ToString());
			if (memInfo != null && memInfo.Length != 0)
			{
				var attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attrs != null && attrs.Length != 0)
					return ((DescriptionAttribute)attrs[0]).Description;
			}

			// Also reached for combined flags or undefined numbers, whose ToString names no single
			// member.
			return en.ToString();
		}
	}
}
