/*
 * Helpers that map enum values to display text from their DescriptionAttribute, map such text or a
 * plain name back to a value, and build value/description lists for UI binding. ToList pairs every
 * value with GetDescription's text. It can sort that list alphabetically or by the digits in the
 * text, using the two nested comparers, which both expect KeyValuePair<Enum, string> items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PC_Config_Software.Utility
{
    public class EnumUtils
    {
        public enum EnumSortType
        {
            None,
            ByDescription,
            ByDescriptionAsNumeric
        }

        /// <summary>
        /// Uses the first DescriptionAttribute on the enum's field, or the value's name when there
        /// is none. A value with no field of its own, such as an undefined number or a combination
        /// of flags, yields a null field. The resulting failure is reported through ErrorHandler
        /// and gives an empty string.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            try
            {
                var attribs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                return attribs.Length > 0 ? attribs[0].Description : value.ToString();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Get field value failed.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e);
                return String.Empty;
            }
        }

        /// <summary>
        /// Compares value case-sensitively with each member's description in declaration order and
        /// returns the first match. A member without a description is matched by its name, and no
        /// match throws ArgumentException.
        /// </summary>
        public static object EnumValueOf(string value, Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            foreach (string name in names)
            {
                if (GetDescription((Enum)Enum.Parse(enumType, name)).Equals(value))
                {
                    return Enum.Parse(enumType, name);
                }
            }

            throw new ArgumentException(
                "The string is not a description or value of the specified enum.");
        }

        /// <summary>
        /// Matches value case-sensitively against each member's ToString text only, ignoring
        /// descriptions.
        /// </summary>
        public static object NonFancyEnumValueOf(string value, Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            foreach (string name in names)
            {
                if (((Enum)Enum.Parse(enumType, name)).ToString().Equals(value))
                {
                    return Enum.Parse(enumType, name);
                }
            }

            throw new ArgumentException(
                "The string is not a description or value of the specified enum.");
        }

        /// <summary>
        /// Orders pairs by description without regard to case; any item that is not a
        /// KeyValuePair&lt;Enum, string&gt; makes the cast throw.
        /// </summary>
        public class DescriptionComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return new CaseInsensitiveComparer().
                    Compare(((KeyValuePair<Enum, string>)x).Value,
                            ((KeyValuePair<Enum, string>)y).Value);
            }
        }

        class NumericComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                float valX = 0;
                float valY = 0;

                // Keeps only the digit characters of each description and compares them as
                // numbers, so "Room 12" sorts after "Room 9". A description with no digits parses
                // as 0.
                float.TryParse(new string(((KeyValuePair<Enum, string>)x).Value.Where(c => char.IsDigit(c)).ToArray()),out valX);
                float.TryParse(new string(((KeyValuePair<Enum, string>)y).Value.Where(c => char.IsDigit(c)).ToArray()), out valY);

                return valX.CompareTo(valY);
            }
        }

        /// <summary>
        /// Returns an ArrayList of KeyValuePair&lt;Enum, string&gt; in the order Enum.GetValues
        /// gives, which is by underlying value, unless a sort is requested. ArrayList.Sort is not
        /// stable, so pairs that compare equal may change order.
        /// </summary>
        public static IList ToList(Type type, EnumSortType sort = EnumSortType.None)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            ArrayList list = new ArrayList();
            Array enumValues = Enum.GetValues(type);

            foreach (Enum value in enumValues)
            {
                list.Add(new KeyValuePair<Enum, string>(value, GetDescription(value)));
            }

            // Sort by Description
            if (sort == EnumSortType.ByDescription)
            {
                IComparer sortComparer = new DescriptionComparer();
                list.Sort(sortComparer);
            }
            else if (sort == EnumSortType.ByDescriptionAsNumeric)
            {
                IComparer comparerAsNumeric = new NumericComparer();
                list.Sort(comparerAsNumeric);
            }

            return list;
        }
    }
}
