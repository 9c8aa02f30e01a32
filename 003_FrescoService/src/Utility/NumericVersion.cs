using System;
using System.Collections.Generic;
using System.Linq;

namespace FrescoService.Utility
{
    ///<summary>
    ///Automatically parses and compares version identifiers
    ///</summary>
    ///<remarks>
    ///It is important to use NumericVersion for comparing version strings because
    ///the comparison operator of the String type only does naive character by character
    ///comparisons.
    /// 
    ///For example, since "." > "-", a typical string comparison would be" 4.2-revA < 4.2.1",
    ///which is obviously not accurate.
    ///</remarks>
    public class NumericVersion : IComparer<NumericVersion>, IComparer<int[]>, IComparable<NumericVersion>, IComparable<string>, IComparable, IEqualityComparer<string>
    {
        /// <summary>
        /// The first field is digits or exactly one uppercase letter, and each later field is
        /// digits after one or more non-word characters. "4.2-1" matches, while "4.2-revA", "a.1"
        /// and "4_2" do not.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex ParserRegex =
            new System.Text.RegularExpressions.Regex(@"^([A-Z]|\d+)(?:\W+(\d+))*$",
                System.Text.RegularExpressions.RegexOptions.Compiled);

        ///<summary>
        ///What was parsed into this version
        ///</summary>
        public string RawVersion { get; private set; }

        ///<summary>
        ///Parsed values of this version
        ///</summary>
        private int[] Version { get; set; }

        ///<summary>
        ///Initialize a new version
        ///</summary>
        ///<param name="version">A version to parse and store</param>
        ///<exception cref="ArgumentException">Thrown if version is null, or empty when not allowed</exception>
#pragma warning disable 0618
        [Obsolete("Do not use this explicitly, it's likely to become private. Use NumericVersion.Parse()")]
        public NumericVersion(string version, bool allowEmpty)
        {
            // && binds tighter than ||, so null always throws, while empty throws only when
            // allowEmpty is false.
            if (!allowEmpty && version == string.Empty || version == null)
                throw new ArgumentException("Version cannot be null or empty", nameof(version));

            RawVersion = version;
            Version = Parse(version, allowEmpty);
        }

        public NumericVersion(string version)
        {
            // Unlike the two-argument constructor, this one never accepts an empty string.
            if (string.IsNullOrEmpty(version))
                throw new ArgumentException("Version cannot be null or empty", nameof(version));

            RawVersion = version;
            Version = Parse(version, false);
        }
#pragma warning restore 0618

        ///<summary>
        ///Initialize a new version based from a numeric array
        ///</summary>
        ///<param name="versions">An array of integers representing a numeric version</param>
        ///<exception cref="ArgumentException">Thrown if length of the version is 0</exception>
        public NumericVersion(params int[] versions)
        {
            // A null or zero-length array is rejected here, so every constructed version has at
            // least one field.
            if (versions == null || versions.Length == 0)
                throw new ArgumentException("Versions must be supplied!");

            // Fields are joined with ".", so {4, 2, 1} becomes "4.2.1". The caller's array is
            // stored as is, so later changes to it change this version.
            RawVersion = string.Join(".", CollectionHelper.ConvertAll<int, string>(versions, i => i.ToString()).ToArray());
            Version = versions;
        }

        ///<summary>
        ///Parses a version string, allowing it to be empty
        ///</summary>
        ///<param name="version">A string formatted in either numeric or alphanumeric format</param>
        ///<returns>A NumericVersion</returns>
        public static NumericVersion ParseAllowEmpty(string version)
        {
            var parsed = Parse(version, true);
#pragma warning disable 0618
            if (parsed.Length == 0)
                return new NumericVersion(version, true);
#pragma warning restore 0618
            return new NumericVersion(parsed);
        }

        ///<summary>
        ///Parses a version string throwing an exception on unparsable input
        ///</summary>
        ///<param name="version">A string formatted in either numeric or alphanumeric format</param>
        ///<returns>A NumericVersion</returns>
        public static NumericVersion Parse(string version)
        {
            // RawVersion is rebuilt from the parsed numbers, so "B-3" parses to RawVersion "1.3"
            // and any letter or separator is lost.
            return new NumericVersion(Parse(version, false));
        }

        public int CompareTo(NumericVersion other)
        {
            // other must not be null, because its Version is read directly.
            return Compare(Version, other.Version);
        }

        public int CompareTo(string other)
        {
            // The string is parsed strictly, so null, empty or malformed input throws
            // FormatException.
            return Compare(Version, Parse(other, false));
        }

        public int CompareTo(object obj)
        {
            var obj1 = obj as NumericVersion;
            
            if ((object)obj1 != null)
                return CompareTo(obj1);
            
            var s = obj as string;
            
            if (s != null)
                return CompareTo(s);

            // A null argument or an object that is neither a version nor a string sorts before
            // this instance.
            return 1;
        }

        public int Compare(NumericVersion x, NumericVersion y)
        {
            return x.CompareTo(y);
        }

        ///<summary>
        ///Compares one version to another
        ///</summary>
        ///<param name="obj">NumericVersion to compare with</param>
        ///<returns>Boolean indicating whether or not the two versions are equal</returns>
        public override bool Equals(object obj)
        {
            // The exact type must match, so a string naming the same version returns false here.
            // The string overload of == parses the string instead.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return CompareTo(((NumericVersion) obj)) == 0;
        }

        public bool Equals(string x, string y)
        {
            // This uses the same shared-field comparison, so "4.2" and "4.2.1" are equal here. x
            // must parse, or FormatException is thrown.
            return CompareVersions(x, y) == 0;
        }

        /// <summary>
        /// Equal versions share their leading fields only, so "4.2" and "4.2.1" are equal; the
        /// hash is therefore taken from the first field alone.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectHelper.CombinedHashCodes(Version.Take(1));
        }

        public int GetHashCode(string obj)
        {
            // Null, empty or malformed strings throw FormatException.
            return ObjectHelper.CombinedHashCodes(Parse(obj, false).Take(1));
        }

        public override string ToString()
        {
            return this.RawVersion;
        }

        ///<summary>
        ///Checks to see if two versions are equivalent
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether or not the two versions are equal</returns>
        public static bool operator ==(NumericVersion a, NumericVersion b)
        {
            // Casting to object avoids calling this operator recursively. Two nulls, or the same
            // instance, are equal.
            if ((object) a == (object) b) return true;
            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
                return false;
            return (a.CompareTo(b) == 0);
        }

        ///<summary>
        ///Checks to see if one version is less than another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is less than b</returns>
        public static bool operator <(NumericVersion a, NumericVersion b)
        {
            // Both null, or the same instance, is never less than itself.
            if ((object) a == (object) b) return false;
            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
                return false;
            return (a.CompareTo(b) < 0);
        }

        ///<summary>
        ///Checks to see if one version is greater than another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is greater than b</returns>
        public static bool operator >(NumericVersion a, NumericVersion b)
        {
            if ((object) a == (object) b) return false;
            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
                return false;
            return (a.CompareTo(b) > 0);
        }

        ///<summary>
        ///Checks to see if two versions are not equivalent
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether or not the two versions are not equal</returns>
        public static bool operator !=(NumericVersion a, NumericVersion b)
        {
            return !(a == b);
        }

        ///<summary>
        ///Checks to see if one version is greater or equal to another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is greater than or equal to b</returns>
        public static bool operator >=(NumericVersion a, NumericVersion b)
        {
            // This is defined as the negation of <, so versions that differ only in extra trailing
            // fields satisfy both >= and <=.
            return !(a < b);
        }

        ///<summary>
        ///Checks to see if one version is less or equal to another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is less than or equal to b</returns>
        public static bool operator <=(NumericVersion a, NumericVersion b)
        {
            return !(a > b);
        }

        ///<summary>
        ///Checks to see if two versions are equivalent
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether or not the two versions are equal</returns>
        public static bool operator ==(NumericVersion a, string b)
        {
            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
                return false;
            // b is parsed strictly, so a non-null malformed string throws FormatException.
            return (a.CompareTo(b) == 0);
        }

        ///<summary>
        ///Checks to see if one version is less than another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is less than b</returns>
        public static bool operator <(NumericVersion a, string b)
        {
            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
                return false;
            return (a.CompareTo(b) < 0);
        }

        ///<summary>
        ///Checks to see if one version is greater than another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is greater than b</returns>
        public static bool operator >(NumericVersion a, string b)
        {
            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
                return false;
            return (a.CompareTo(b) > 0);
        }

        ///<summary>
        ///Checks to see if two versions are not equivalent
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether or not the two versions are not equal</returns>
        public static bool operator !=(NumericVersion a, string b)
        {
            return !(a == b);
        }

        ///<summary>
        ///Checks to see if one version is greater or equal to another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is greater than or equal to b</returns>
        public static bool operator >=(NumericVersion a, string b)
        {
            return !(a < b);
        }

        ///<summary>
        ///Checks to see if one version is less or equal to another
        ///</summary>
        ///<param name="a">Left operand</param>
        ///<param name="b">Right operand</param>
        ///<returns>Boolean indicating whether a is less than or equal to b</returns>
        public static bool operator <=(NumericVersion a, string b)
        {
            return !(a > b);
        }

        ///<summary>
        ///Compares two versions parsed into their numeric arrays
        ///</summary>
        ///<remarks>
        ///Unfortunately this cannot be made into an operator to take advantage of sorting generics,
        ///since it is not within our control to change the default sorting algorithms of types such
        ///as List<T>.
        ///</remarks>
        ///<param name="x">Left operand</param>
        public int Compare(int[] x, int[] y)
        {
            int result = 0;
            // Only the shared leading fields are compared, so "4.2" and "4.2.1" compare as 0. An
            // empty array compares as 0 with everything.
            for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
            {
                result = x[i].CompareTo(y[i]);
                if (result != 0)
                    break;
            }
            return result;
        }

        /// <summary>
        ///   Attempts to parse a version string.
        /// </summary>
        /// <param name="version"> Raw version </param>
        /// <param name="allowEmpty">Allow empty version string</param>
        /// <param name="result"> Parsed versions </param>
        /// <param name="isFullyNumeric">Parsed versions are all Numeric?</param>
        /// <returns> </returns>
        private static bool TryParse(string version, bool allowEmpty, out int[] result, out bool isFullyNumeric)
        {
            isFullyNumeric = true;
            // Starting with an empty array means every false return hands back an empty result.
            result = new int[0];

            // As in the constructor, null always fails, and empty fails only when allowEmpty is
            // false.
            if (!allowEmpty && version == string.Empty || version == null)
                return false;
            // An allowed empty string parses to no fields and still counts as fully numeric.
            if (version == string.Empty)
                return true;

            var match = ParserRegex.Match(version);

            if (!match.Success)
            {
                return false;
            }

            // A successful match always has exactly one capture in group 1.
            var alphaValue = match.Groups[1].Captures[0].Value;
            // Each repeated trailing field is a separate capture in input order. For "4.2.1" this
            // is "2" and "1", which gives a result of length 3.
            var captures = match.Groups[2].Captures;

            result = new int[1 + captures.Count];

            // A leading letter maps to its offset from 'A', so 'A' becomes 0 and 'C' becomes 2;
            // "C.3" therefore parses to the same fields as "2.3" and compares equal to it.
            if (!(isFullyNumeric = int.TryParse(alphaValue, out result[0])))
                result[0] = alphaValue[0] - 65;

            for (var i = 0; i < captures.Count; i++)
            {
                // Digit runs too large for an int throw OverflowException here rather than making
                // TryParse return false.
                result[i + 1] = int.Parse(captures[i].Value);
            }
            return true;
        }

        public static bool IsFullyNumericFormat(string version)
        {
            bool isFullyNumeric;
            int[] result;

            // The parse outcome is ignored and isFullyNumeric starts true, so only a matched
            // leading letter makes this return false.
            TryParse(version, true, out result, out isFullyNumeric);
            return isFullyNumeric;
        }

        /// <summary>
        ///   Parses a version string.
        /// </summary>
        /// <param name="version"> Raw version </param>
        /// <param name="allowEmpty"> Allow empty version string </param>
        /// <returns> Array of parsed integers </returns>
        private static int[] Parse(string version, bool allowEmpty)
        {
            int[] result;

            if (!TryParse(version, allowEmpty, out result, out _))
            {
                throw new FormatException(string.Format("Invalid version number format: {0}", version));
            }

            return result;
        }

        ///<summary>
        ///Compares two versions with parsing, but returns -1, 0, 1 like String.Compare
        ///</summary>
        public static int CompareVersions(string x, string y)
        {
            // x is parsed strictly, and y is parsed inside CompareTo(string), so both must be
            // non-empty and well formed.
            return Parse(x).CompareTo(y);
        }
    }
}
