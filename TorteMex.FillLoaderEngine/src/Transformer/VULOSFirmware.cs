using System;
using System.Text;

namespace TorteMex.FillLoaderEngine.Transformer
{
    /* VulosFirmware is basically a wrapper for the string value returned from the "VERSION" read query.
     * This string will look like a version number with a 'v' on the front, and it will occasionally have
     * single letter suffixes that we ignore.  This wrapper converts the query string value into a type that
     * can be compared using standard comparison operators.
     * 
     * This class is immutable, just to be safe.
     */ 
    internal class VULOSFirmware
    {
        // Fields

        private string m_stringValue;
        private int m_majorVersion;
        private int m_minorVersion;

        private char[] m_firmwarePrefixChars = { 'v', 'V' };
        private char[] m_firmwareTokenDelim = { '.', ' ', '\t', '\r', '\n' };

        // C'tors

        internal VULOSFirmware(string firmwareString)
        {
            m_stringValue = firmwareString;
            // Trim strips 'v' or 'V' from both ends, and only the first two tokens are read, so
            // "v3.2.1" is treated as 3.2.
            string[] substrings = m_stringValue.Trim(m_firmwarePrefixChars).Split(m_firmwareTokenDelim);
            m_majorVersion = Convert.ToInt32(substrings[0]);

            StringBuilder sb = new StringBuilder();
            // Copy only the leading digits so a letter suffix is dropped: "v2.13b" gives major 2,
            // minor 13.
            foreach (char c in (substrings[1]))
            {
                if (Char.IsDigit(c))
                    sb.Append(c);
                else
                    break;
            }
            // If the minor token has no leading digits, the empty string makes Convert.ToInt32
            // throw FormatException.
            m_minorVersion = Convert.ToInt32(sb.ToString());
        }

        public override bool Equals(object obj)
        {
            bool retVal = false;
            
            // Equality compares only major and minor, so "v2.13a" equals "v2.13b".
            if (obj is VULOSFirmware && (this == (obj as VULOSFirmware)))
                retVal = true;

            return retVal;
        }

        public override int GetHashCode()
        {
            return m_stringValue.GetHashCode();
        }

        public override string ToString()
        {
            return m_stringValue;
        }

        public static bool operator ==(VULOSFirmware left, VULOSFirmware right)
        {
            bool retVal = false;
            // The reference check first makes two nulls equal.
            if (Object.ReferenceEquals(left, right))
                retVal = true;
            else if (Object.ReferenceEquals(left, null) || Object.ReferenceEquals(right, null))
                retVal = false;
            else
                retVal = (left.m_majorVersion == right.m_majorVersion && left.m_minorVersion == right.m_minorVersion);

            return retVal;
        }

        public static bool operator != (VULOSFirmware left, VULOSFirmware right)
        {
            return !(left == right);
        }

        public static bool operator < (VULOSFirmware left, VULOSFirmware right)
        {
            bool retVal = false;

            if (left.m_majorVersion < right.m_majorVersion)
                retVal = true;
            else if (left.m_majorVersion == right.m_majorVersion && left.m_minorVersion < right.m_minorVersion)
                retVal = true;

            return retVal;
        }

        public static bool operator > (VULOSFirmware left, VULOSFirmware right)
        {
            // Greater-than means neither equal nor less, so it follows from == and <.
            return !(left == right) && !(left < right);
        }
    }
}
