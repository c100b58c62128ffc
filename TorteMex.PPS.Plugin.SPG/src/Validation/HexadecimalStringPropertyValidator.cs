/*
 * Checks a value as a string of separated two-character segments drawn from an allowed character
 * set, and reports a problem through the out exception. Validate works on the value's ToString. It
 * checks the overall length against m_maxBytes, then splits on every character of Delinator and
 * checks the segment count against m_maxSegments, then checks each segment's length and
 * characters. Errors are ToolTipExceptions built from SPGResource texts; success means a true
 * result with ex left null.
 */
using System;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
    public class HexadecimalStringPropertyValidator : PropertyValidatorAttribute,IHexadecimalStringValidator
    {
        /// <summary>
        /// Each character of this string acts as a split point in Validate.
        /// </summary>
        private string m_delinator = ":";
        /// <summary>
        /// Compared as one-character strings, so by default only these exact uppercase letters and
        /// digits pass, and a lowercase "a" counts as not allowed.
        /// </summary>
        private string[] m_allowcharacters =  { "A", "B", "C", "D", "E", "F", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
        /// <summary>
        /// Minimum total length and minimum segment count that Validate requires; neither acts as
        /// an upper limit.
        /// </summary>
        private int m_maxBytes = 12;
        private int m_maxSegments = 6;
        
        private bool m_octet1Enabled = true;
        private bool m_octet2Enabled = true;
        private bool m_octet3Enabled = true;
        private bool m_octet4Enabled = true;
        private bool m_octet5Enabled = true;
        private bool m_octet6Enabled =  true;


        public string Delinator
        {
            get { return m_delinator; }
            set { m_delinator = value; }
        }

        public string[] AllowCharacters
        {
            get { return m_allowcharacters; }
            set { m_allowcharacters = value; }
        }


        #region IHexadecimalStringValidator Members
        public bool Octet1Enabled
        {
            get
            {
                return m_octet1Enabled;
            }
            set
            {
                m_octet1Enabled = value;
            }
        }

        public bool Octet2Enabled
        {
            get
            {
                return m_octet2Enabled;
            }
            set
            {
                m_octet2Enabled = value;
            }
        }

        public bool Octet3Enabled
        {
            get
            {
                return m_octet3Enabled;
            }
            set
            {
                m_octet3Enabled = value;
            }
        }

        public bool Octet4Enabled
        {
            get
            {
                return m_octet4Enabled;
            }
            set
            {
                m_octet4Enabled = value;
            }
        }

        public bool Octet5Enabled
        {
            get
            {
                return m_octet5Enabled;
            }
            set
            {
                m_octet5Enabled = value;
            }
        }

        public bool Octet6Enabled
        {
            get
            {
                return m_octet6Enabled;
            }
            set
            {
                m_octet6Enabled = value;
            }
        }
        #endregion

        public HexadecimalStringPropertyValidator()
        {
        }

        public HexadecimalStringPropertyValidator(string Separator)
        {
            Delinator = Separator;
        }

        public HexadecimalStringPropertyValidator(string[] inputAllow)
        {
            AllowCharacters = inputAllow;
        }

        public HexadecimalStringPropertyValidator(string Separator, string[] inputAllow)
        {
            Delinator = Separator;
            AllowCharacters = inputAllow;
        }

        public override bool Validate(object value, out Exception ex, params object[] args) 
        {
            ex = null;
            if (value == null)
            {
                ex = new ArgumentNullException();
            }
            else
            {
                string strVal = value.ToString();

                // A short string sets ex, but checking goes on, so a later error replaces this
                // one. For example, "AA:BB" (5 characters) first gets a missing-bits message for
                // 7, then the segment count check replaces it with one for 4 missing segments.
                if (strVal.Length < m_maxBytes) 
                    ex = new ToolTipException(SPGResource.InvalidMACAddress, String.Format(SPGResource.MissingBits, m_maxBytes - strVal.Length), new ArgumentOutOfRangeException());


                string[] strValues = strVal.Split(Delinator.ToCharArray());

                if (strValues.Length < m_maxSegments) 
                    ex = new ToolTipException(SPGResource.InvalidMACAddress, String.Format(SPGResource.MissingBitsSegments, m_maxSegments - strValues.Length), new ArgumentOutOfRangeException());
                else
                {
                    foreach (string segment in strValues)
                    {
                        // Each segment must be exactly two characters. The loop stops at the first
                        // bad segment, so only that segment is named in the message.
                        if (segment.Length != 2) 
                        {
                            ex = new ToolTipException(SPGResource.InvalidMACAddress, String.Format(SPGResource.InvalidBitLength, segment), new ArgumentOutOfRangeException());
                            break;
                        }

                        int iCount = 0;
                        foreach (char ch in segment)
                        {
                            if (Array.IndexOf(m_allowcharacters, ch.ToString()) == -1)
                                iCount++;
                        }

                        // iCount counts disallowed characters in the segment; any nonzero count
                        // stops the loop with an invalid-character error.
                        if (iCount != 0) 
                        {
                            ex = new ToolTipException(SPGResource.InvalidMACAddress, String.Format(SPGResource.InvalidSegmentCharacter, segment), new ArgumentException());
                            break;
                        }
                    }
                }

            }
            // The value is valid exactly when no check has set ex.
            return ex == null;
        }
    }
}
