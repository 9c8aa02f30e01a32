using System;

namespace PC_Config_Software.Model
{
    /// <summary>
    /// Text of a fixed-length, NUL-padded character field of the controller files: converting from
    /// the field stops at the first NUL.
    /// </summary>
    public class FixedLengthString
    {
        public FixedLengthString(string value)
        {
            Value = value ?? string.Empty;
        }

        public string Value { get; set; }

        public static FixedLengthString FromString(string value) => value == null ? null : new FixedLengthString(value);

        public static explicit operator FixedLengthString(char[] chars)
        {
            if (chars == null) return null;
            var end = Array.IndexOf(chars, '\0');
            return new FixedLengthString(new string(chars, 0, end < 0 ? chars.Length : end));
        }

        public static implicit operator FixedLengthString(string value) => FromString(value);

        public static implicit operator string(FixedLengthString value) => value?.Value;

        public override string ToString() => Value;
    }
}
