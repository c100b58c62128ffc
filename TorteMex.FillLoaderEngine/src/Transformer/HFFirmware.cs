/*
 * Parses a firmware version string into numeric major, minor and patch parts, and compares
 * instances by those parts. The constructor first tries to cut the version out of a longer string,
 * drops a leading 'V', splits on dots and parses up to three tokens; any part that is not present
 * stays 0. The equality and ordering operators use only the three numbers, while ToString and
 * GetHashCode return or hash the raw input string.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TorteMex.FillLoaderEngine.Transformer
{
    internal class HFFirmware
    {
        /// <summary>
        /// Case-insensitive; the lookbehind requires digits, a hyphen, digits and whitespace before
        /// the match, which then takes the run of 'V', '?', digits and dots that follows.
        /// </summary>
        private const string TRIM_REGEX = @"(?i)(?<=[0-9]*\-[0-9]*\s+)[V?0-9\.]*";
        private const char VER_CHAR = 'V';
        private const char FIRMWARE_TOKEN_DELIM = '.';
        private const Int32 MAJOR_VER_TOKEN_INDEX = 0;
        private const Int32 MINOR_VER_TOKEN_INDEX = 1;
        private const Int32 PATCH_VER_TOKEN_INDEX = 2;
        
        private String m_stringValue = null;
        private Int32 m_majorVersion = 0;
        private Int32 m_minorVersion = 0;
        private Int32 m_patchVersion = 0;

        internal HFFirmware(String firmwareString)
        {
            this.m_stringValue = firmwareString;

            CultureInfo usEnglish = new CultureInfo("en-US", false);

            String trimmedFWString = firmwareString;
            // When the input has no hyphen-and-whitespace prefix, the match fails and the whole
            // string is parsed as it is; for example, "123-45 V2.1.7" yields "V2.1.7".
            var trimmedFWMatch = Regex.Match(firmwareString, TRIM_REGEX);
            if (trimmedFWMatch.Success)
            {
                trimmedFWString = trimmedFWMatch.Value;
            }

            // Reads the first character, so the string left after trimming must not be empty or
            // this throws IndexOutOfRangeException.
            if (Char.ToUpperInvariant(trimmedFWString[0]) == VER_CHAR)
            {
                trimmedFWString = trimmedFWString.Substring(1);
            }

            String[] fwTokens = trimmedFWString.Split(FIRMWARE_TOKEN_DELIM);

            // Each part is parsed only if its token exists, so "3" gives 3.0.0 and tokens past the
            // third are ignored; a non-numeric or empty token makes Int32.Parse throw
            // FormatException.
            if (fwTokens.Length > MAJOR_VER_TOKEN_INDEX)
            {
                m_majorVersion = Int32.Parse(fwTokens[MAJOR_VER_TOKEN_INDEX], usEnglish.NumberFormat);
            }

            if (fwTokens.Length > MINOR_VER_TOKEN_INDEX)
            {
                m_minorVersion = Int32.Parse(fwTokens[MINOR_VER_TOKEN_INDEX], usEnglish.NumberFormat);
            }

            if (fwTokens.Length > PATCH_VER_TOKEN_INDEX)
            {
                m_patchVersion = Int32.Parse(fwTokens[PATCH_VER_TOKEN_INDEX], usEnglish.NumberFormat);
            }
        }

        public override bool Equals(object obj)
        {
            Boolean equals = false;

            if (obj is HFFirmware)
            {
                if (this == obj as HFFirmware)
                {
                    equals = true;
                }
            }

            return (equals);
        }

        public override int GetHashCode()
        {
            return (this.m_stringValue.GetHashCode());
        }
        
        public override string ToString()
        {
            return (m_stringValue);
        }

        public static bool operator ==(HFFirmware left, HFFirmware right)
        {
            Boolean equals = false;

            // The same reference, including both operands being null, counts as equal without
            // reading any fields.
            if (Object.ReferenceEquals(left, right))
            {
                equals = true;
            }
            else
            {
                if (Object.ReferenceEquals(left, null) ||
                    Object.ReferenceEquals(right, null))
                {
                    equals = false;
                }
                else
                {
                    equals = ((left.m_majorVersion == right.m_majorVersion) &&
                              (left.m_minorVersion == right.m_minorVersion) &&
                              (left.m_patchVersion == right.m_patchVersion));
                }
            }

            return (equals);
        }

        public static bool operator !=(HFFirmware left, HFFirmware right)
        {
            return (!(left == right));
        }

        /// <summary>
        /// Lexicographic: major decides first, then minor, then patch, and equal versions give
        /// false. Both operands must be non-null, because their fields are read directly.
        /// </summary>
        public static bool operator <(HFFirmware left, HFFirmware right)
        {
            Boolean less = false;

            if (left.m_majorVersion < right.m_majorVersion)
            {
                less = true;
            }
            else if (left.m_majorVersion == right.m_majorVersion)
            {
                if (left.m_minorVersion < right.m_minorVersion)
                {
                    less = true;
                }
                else if (left.m_minorVersion == right.m_minorVersion)
                {
                    if (left.m_patchVersion < right.m_patchVersion)
                    {
                        less = true;
                    }
                }
            }

            return (less);
        }

        /// <summary>
        /// Derived as neither equal nor less; for example, 2.1.0 &gt; 2.0.9 because the minor part,
        /// 1 against 0, decides before the patch part is looked at.
        /// </summary>
        public static bool operator >(HFFirmware left, HFFirmware right)
        {
            return (!((left == right) || (left < right)));
        }
    }
}
