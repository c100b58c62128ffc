/*
 * Parses a "v"-prefixed dotted firmware version into three numeric parts and compares instances by
 * those parts. The constructor needs at least three parseable tokens and throws otherwise. The
 * equality and ordering operators use only the numbers, while ToString and GetHashCode use the raw
 * string.
 */
using System;

namespace TorteMex.FillLoaderEngine.Transformer
{
    internal class MultibandFirmware
    {
        /// <summary>
        /// Trim strips every leading and trailing 'v' or 'V', not just one, so "vV1.2.3" also
        /// parses.
        /// </summary>
        private char[] m_firmwarePrefixChars = new char[] { 'v', 'V' };
        private char m_firmwareTokenDelim = '.';
        
        private String m_stringValue = null;
        private Int32 m_majorVersion = 0;
        private Int32 m_minorVersion = 0;
        private Int32 m_tertiaryVersion = 0;

        internal MultibandFirmware(String firmwareString)
        {
            m_stringValue = firmwareString;

            // Trim off the prefix characters ('v' or 'V') from the version string.
            String[] fwTokens = m_stringValue.Trim(m_firmwarePrefixChars).Split(m_firmwareTokenDelim);

            // Parse the major, minor, and tertiary version numbers from the stringified version.
            // Throw an exception if the firmware version number cannot be parsed.
            m_majorVersion = System.Convert.ToInt32(fwTokens[0]);
            // Fewer than two tokens throw IndexOutOfRangeException here, and fewer than three
            // throw on the next line, so "v1.2" fails; tokens past the third are ignored, and an
            // empty token, as in "1..3", makes Convert.ToInt32 throw FormatException.
            m_minorVersion = System.Convert.ToInt32(fwTokens[1]);
            m_tertiaryVersion = System.Convert.ToInt32(fwTokens[2]);
        }

        /// <summary>
        /// Equal only to another MultibandFirmware with the same three numbers, so "v1.02.3" equals
        /// "v1.2.3" even though their strings differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            Boolean equals = false;

            if (obj is MultibandFirmware)
            {
                if (this == obj as MultibandFirmware)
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

        public static bool operator ==(MultibandFirmware left, MultibandFirmware right)
        {
            Boolean equals = false;

            // The reference check covers the both-null and same-instance cases, and the null check
            // below keeps == from reading the fields of a null operand.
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
                              (left.m_tertiaryVersion == right.m_tertiaryVersion));
                }
            }

            return (equals);
        }

        public static bool operator !=(MultibandFirmware left, MultibandFirmware right)
        {
            return (!(left == right));
        }

        /// <summary>
        /// Compares major, then minor, then tertiary; the first difference decides, and equal
        /// versions give false. Both operands must be non-null.
        /// </summary>
        public static bool operator <(MultibandFirmware left, MultibandFirmware right)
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
                    if (left.m_tertiaryVersion < right.m_tertiaryVersion)
                    {
                        less = true;
                    }
                }
            }

            return (less);
        }

        /// <summary>
        /// Defined as neither equal nor less; for example, v2.0.0 &gt; v1.9.9 because the major
        /// part decides before minor and tertiary are looked at.
        /// </summary>
        public static bool operator >(MultibandFirmware left, MultibandFirmware right)
        {
            return (!((left == right) || (left < right)));
        }
    }
}
