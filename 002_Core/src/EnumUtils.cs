/*
 * Converts enum values to display text and back. A description comes from the member's
 * DescriptionAttribute, or else from its name, and is memoized in one concurrent cache that both
 * GetDescription overloads share, so reflection runs about once per value. ToList pairs every
 * value with its description and can sort the pairs by their text or by the first number in the
 * text.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using NLog;
using static LanguageExt.Prelude;

namespace Core
{
	public static class EnumUtils
	{
		private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
		
		/// <summary>
		/// Boxed enums compare by value, so equal values share one entry; the empty string from a
		/// failed lookup is cached too.
		/// </summary>
		private static ConcurrentDictionary<(Type type, object value), string> Attributes { get; } =
			new ConcurrentDictionary<(Type type, object value), string>();

		public static string GetDescription(this Enum value)
		{
			return Attributes.GetOrAdd((value.GetType(), value), t =>
			{
				// An undefined or combined flags value names no field, so fi is null and the
				// result is empty. Example: a member Fast with [Description("Quick")] gives
				// "Quick", and without the attribute gives "Fast".
				var fi = t.type.GetField(t.value.ToString());
				if (fi != null)
				{
					try
					{
						var attributes = (DescriptionAttribute[]) fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
						return attributes.Length > 0
							       ? attributes[0].Description
							       : t.value.ToString();
					}
					catch (Exception ex)
					{
						// Reflection failures are logged rather than thrown, and end in the empty
						// string.
						Log.Warn(ex, ex.Message);
					}
				}

				return string.Empty;
			});
		}
		
		public static string GetDescription<T>(this T value) where T : struct
		{
			return Attributes.GetOrAdd((typeof(T), value), t =>
			{
				var fi = typeof(T).GetField(t.value.ToString());
				if (fi != null)
				{
					try
					{
						var attributes = (DescriptionAttribute[]) fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
						return attributes.Length > 0
							       ? attributes[0].Description
							       : t.value.ToString();
					}
					catch (Exception ex)
					{
						Log.Warn(ex, ex.Message);
					}
				}

				return string.Empty;
			});
		}

		/// <summary>
		/// Compares the text with each member's description and name, ignoring case; the first
		/// match in value order wins, and no match throws.
		/// </summary>
		public static object EnumValueOf(this string value, Type enumType)
		{
			foreach (var name in Enum.GetNames(enumType))
			{
				var obj = (Enum) Enum.Parse(enumType, name);

				if (obj.GetDescription().Equals(value, StringComparison.OrdinalIgnoreCase) ||
					name.Equals(value, StringComparison.OrdinalIgnoreCase))
				{
					return obj;
				}
			}

			throw new ArgumentException("The string is not a description or value of the specified enum.");
		}

		/// <summary>
		/// This is a case-sensitive match on member names only.
		/// </summary>
		public static object NonFancyEnumValueOf(string value, Type enumType)
		{
			foreach (var name in Enum.GetNames(enumType))
			{
				if (((Enum) Enum.Parse(enumType, name)).ToString().Equals(value))
					return Enum.Parse(enumType, name);
			}

			throw new ArgumentException("The string is not a description or value of the specified enum.");
		}

		public static IEnumerable<KeyValuePair<Enum, string>> ToList(this Type type, EnumSortType sort = EnumSortType.None)
		{
			if (type == null)
			{
				throw new ArgumentNullException(nameof(type));
			}

			var list = Enum.GetValues(type)
			               .Cast<Enum>()
			               .Select(value => new KeyValuePair<Enum, string>(value, value.GetDescription()))
			               .ToList();

			if (sort == EnumSortType.ByDescription)
			{
				list.Sort(new DescriptionComparer());
			}
			else if (sort == EnumSortType.ByDescriptionAsNumeric)
			{
				list.Sort(new NumericComparer());
			}

			return list;
		}

		public class DescriptionComparer : IComparer, IComparer<KeyValuePair<Enum, string>>
		{
			public int Compare(KeyValuePair<Enum, string> x, KeyValuePair<Enum, string> y)
			{
				return StringComparer.InvariantCultureIgnoreCase.Compare(x.Value, y.Value);
			}

			int IComparer.Compare(object x, object y) =>
				Compare((KeyValuePair<Enum, string>) x, (KeyValuePair<Enum, string>) y);
		}

		private class NumericComparer : IComparer, IComparer<KeyValuePair<Enum, string>>
		{
			public int Compare(KeyValuePair<Enum, string> x, KeyValuePair<Enum, string> y)
			{
				// Takes the first run of digits, dots and minus signs, and a run that does not
				// parse counts as 0. Example: "Level 9" sorts before "Level 10" because 9 < 10,
				// unlike plain text order.
				float.TryParse(
					new string(x.Value.SkipWhile(c => !IsNumerical(c)).TakeWhile(IsNumerical).ToArray()),
					out var f);
				
				float.TryParse(
					new string(y.Value.SkipWhile(c => !IsNumerical(c)).TakeWhile(IsNumerical).ToArray()),
					out var s);

				return f.CompareTo(s);
			}

			int IComparer.Compare(object x, object y) =>
				Compare((KeyValuePair<Enum, string>) x, (KeyValuePair<Enum, string>) y);

			private bool IsNumerical(char c)
			{
				return char.IsDigit(c) || c == '.' || c == '-';
			}
		}

		public static IEnumerable<T> GetValues<T>() where T : struct
		{
			return (T[]) Enum.GetValues(typeof(T));
		}
		
		public static Dictionary<T, string> GetNames<T>() where T : struct
		{
			return GetValues<T>()
				.ToDictionary(x => x, x => Enum.GetName(typeof(T), x));
		}

		/// <summary>
		/// Null and unparsable strings give null, while a numeric string parses even when no member
		/// has that value. Other objects pass only if Enum.IsDefined accepts them for T.
		/// </summary>
		public static T? Convert<T>(this object o) where T : struct
		{
			if (o is null)
			{
				return null;
			}

			switch (o)
			{
				case string s when Enum.TryParse<T>(s, out var result):
					return result;

				case string _:
					return null;
			}

			return Enum.IsDefined(typeof(T), o) ? (T?) o : null;
		}

		/// <summary>
		/// Example: a combination of two flags is not itself defined, so the default replaces it.
		/// </summary>
		public static T DefaultIfNotDefined<T>(this T o, T defaultIfNotDefined = default)
			where T : struct
		{
			return Enum.IsDefined(typeof(T), o) ? o : defaultIfNotDefined;
		}
	}
}
