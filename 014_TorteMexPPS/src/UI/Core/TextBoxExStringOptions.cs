/*
 * Holds the length and character rules for a text box as one expandable property-grid object, plus
 * shared read-only character sets to assign to AllowedCharacters. Each setting is a plain field
 * behind a property marked NotifyParentProperty, so changing one in the grid refreshes the parent
 * property and its ToString summary. CopyFrom transfers all the settings from another instance.
 * The printable ASCII sets are built on first use and cached in static fields.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// ExpandableObjectConverter lets the property grid show these options as a collapsible node
    /// with each property as a child row.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TextBoxExStringOptions
    {
        public TextBoxExStringOptions()
        { }

        /// <summary>
        /// Defaults: maximum length Int16.MaxValue (32767), minimum 0, every character allowed, and
        /// the mixed-case alphanumeric set for AllowedCharacters.
        /// </summary>
        private int m_maxLength = Int16.MaxValue;
        private int m_minLength;
        private bool m_allowAllChars = true;
        private bool m_cultureAware;
        private bool m_allowLetters = true;
        private bool m_allowDigits = true;
        private bool m_allowSpaces = true;
        private string m_allowedChars = UpperAndLowerCaseAlphaNumericCharacters;
        private bool m_calculateByteLength;

        /// <summary>
        /// Copies every field, the allowed-character string included; a null other throws
        /// NullReferenceException at the first read.
        /// </summary>
        public void CopyFrom(TextBoxExStringOptions other)
        {
            m_maxLength = other.m_maxLength;
            m_minLength = other.m_minLength;
            m_allowAllChars = other.m_allowAllChars;
            m_cultureAware = other.m_cultureAware;
            m_allowLetters = other.m_allowLetters;
            m_allowDigits = other.m_allowDigits;
            m_allowSpaces = other.m_allowSpaces;
            m_allowedChars = other.m_allowedChars;
            m_calculateByteLength = other.m_calculateByteLength;
        }

        [NotifyParentProperty(true), Description("The minimum required length of the string.")]
        public int MinLength
        {
            get { return m_minLength; }
            set { m_minLength = value; }
        }

        [Description("The maximum allowed length of the string."), NotifyParentProperty(true)]
        public int MaxLength
        {
            get { return m_maxLength; }
            set { m_maxLength = value; }
        }

        [Description("Whether all characters are allowed or not."), NotifyParentProperty(true)]
        public bool AllowAllCharacters
        {
            get { return m_allowAllChars; }
            set { m_allowAllChars = value; }
        }

        [Description("Whether the control is aware of the current culture."), NotifyParentProperty(true)]
        public bool CultureAware
        {
            get { return m_cultureAware; }
            set { m_cultureAware = value; }
        }

        [NotifyParentProperty(true), Description("Whether the control should allow characters.\nThis is only used when CultureAware=true.")]
        public bool AllowLetters
        {
            get { return m_allowLetters; }
            set { m_allowLetters = value; }
        }

        [Description("Whether the control should allow numbers.\nThis is only used when CultureAware=true."), NotifyParentProperty(true)]
        public bool AllowDigits
        {
            get { return m_allowDigits; }
            set { m_allowDigits = value; }
        }

        [Description("Whether the control should allow spaces.\nThis is only used when CultureAware=true."), NotifyParentProperty(true)]
        public bool AllowSpaces
        {
            get { return m_allowSpaces; }
            set { m_allowSpaces = value; }
        }

        [DefaultValue("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"), Description("The only allowed characters in the string.\nThis is only used when CultureAware=false."), NotifyParentProperty(true)]
        public string AllowedCharacters
        {
            get { return m_allowedChars; }
            set { m_allowedChars = value; }
        }

        [Description("Whether the control should calculate the byte length of the string."), NotifyParentProperty(true)]
        public bool CalculateByteLength
        {
            get { return m_calculateByteLength; }
            set { m_calculateByteLength = value; }
        }

        /// <summary>
        /// With the defaults this gives "0-32767 any chars", the text the grid shows on the
        /// collapsed row.
        /// </summary>
        public override string ToString()
        {
            return m_minLength + "-" + m_maxLength + (m_allowAllChars ? " any chars" : " limited chars");
        }

        private const string LOWER_CASE = @"abcdefghijklmnopqrstuvwxyz";
        private const string UPPER_CASE = @"ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string NUMERIC = @"0123456789";

        /// <summary>
        /// Cache for PrintableAscii, null until its getter first runs.
        /// </summary>
        static string s_printableAscii = null;

        public static string UpperCaseCharacters
        {
            get { return UPPER_CASE; }
        }

        public static string LowerCaseCharacters
        {
            get { return LOWER_CASE; }
        }

        public static string UpperAndLowerCaseCharacters
        {
            get { return @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz"; }
        }

        public static string UpperCaseAlphaNumericCharacters
        {
            get { return @"ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"; }
        }

        public static string LowerCaseAlphaNumericCharacters
        {
            get { return @"abcdefghijklmnopqrstuvwxyz0123456789"; }
        }

        /// <summary>
        /// Also supplies the instance default for AllowedCharacters.
        /// </summary>
        public static string UpperAndLowerCaseAlphaNumericCharacters
        {
            get { return @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"; }
        }

        public static string NumericCharacters
        {
            get { return NUMERIC; }
        }

        static string s_printableAsciiWithoutWhitespace;

        public static string PrintableAscii
        {
            get
            {
                if(s_printableAscii == null)
                {
                    StringBuilder b = new StringBuilder(128);
                    // Appends every code from space (32) to tilde (126), 95 characters in all; the
                    // capacity of 128 avoids regrowing.
                    for(int i = (int)' '; i <= (int)'~'; i++)
                    {
                        b.Append((char)i);
                    }
                    s_printableAscii = b.ToString();
                }
                return s_printableAscii;
            }
        }

        public static string PrintableAsciiWithoutWhitespace
        {
            get
            {
                if (s_printableAsciiWithoutWhitespace == null)
                {
                    // Starts from PrintableAscii, so that cache is filled first if needed.
                    StringBuilder b = new StringBuilder(TextBoxExStringOptions.PrintableAscii);
                    // Removing from the end backwards keeps the indices not yet visited in place.
                    // In this range only the space is whitespace, so the result holds the 94
                    // characters from '!' to '~'.
                    for( int i = b.Length-1; i >= 0; i-- )
                    {
                        if (Char.IsWhiteSpace(b[i]))
                        {
                            b.Remove(i, 1);
                        }
                    }
                    s_printableAsciiWithoutWhitespace = b.ToString();
                }
                return s_printableAsciiWithoutWhitespace;
            }
        }
    }
}
