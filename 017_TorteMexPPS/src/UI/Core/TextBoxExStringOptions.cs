using System;
using System.ComponentModel;
using System.Text;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// ExpandableObjectConverter makes the grid show this object as a collapsible node whose child
    /// properties can be edited one by one; the collapsed row shows the text from ToString.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TextBoxExStringOptions
    {
        #region Private Data Members
        /// <summary>
        /// These three sets are joined into the public character-set properties, so reordering a
        /// constant changes the order of characters in each combined string.
        /// </summary>
        private const string LOWER_CASE = "abcdefghijklmnopqrstuvwxyz";
        private const string UPPER_CASE = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string NUMERIC = "0123456789";

        private int m_minLength = 0;
        /// <summary>
        /// 32767 is the largest value of a signed 16-bit number. Nothing here checks that MinLength
        /// stays at or below MaxLength.
        /// </summary>
        private int m_maxLength = 32767;
        private bool m_allowAllChars = true;
        private bool m_cultureAware = false;
        private bool m_allowLetters = true;
        private bool m_allowDigits = true;
        private bool m_allowSpaces = true;
        /// <summary>
        /// The default allows ASCII letters and digits, which matches the DefaultValue string on
        /// AllowedCharacters, so the grid shows the default in normal weight and Reset restores it.
        /// </summary>
        private string m_allowedChars = UpperAndLowerCaseAlphaNumericCharacters;

        /// <summary>
        /// These are built the first time they are read and reused afterwards. If two threads read
        /// at the same moment, both may build the string; either result is the same, so whichever
        /// write wins does no harm.
        /// </summary>
        private static string s_printableAscii;
        private static string s_printableAsciiWithoutWhitespace;
        #endregion Private Data Members

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public TextBoxExStringOptions()
        {
        }
        #endregion Constructors

        #region Operations
        /// <summary>
        /// Makes a copy of this object.
        /// </summary>
        /// <param name="other">The other object to copy.</param>
        public void CopyFrom(TextBoxExStringOptions other)
        {
            // This copies field by field, so later changes to either object do not affect the
            // other. The allowed-characters string is shared, but strings cannot be changed, so
            // sharing it is harmless. A null argument throws NullReferenceException.
            m_maxLength = other.m_maxLength;
            m_minLength = other.m_minLength;
            m_allowAllChars = other.m_allowAllChars;
            m_cultureAware = other.m_cultureAware;
            m_allowLetters = other.m_allowLetters;
            m_allowDigits = other.m_allowDigits;
            m_allowSpaces = other.m_allowSpaces;
            m_allowedChars = other.m_allowedChars;

        }
        #endregion Operations

        #region Properties
        /// <summary>
        /// Gets or sets the minimum length of the characters in the string.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The minimum required length of the string.")]
        public int MinLength
        {
            get { return m_minLength; }
            set { m_minLength = value; }
        }

        /// <summary>
        /// Gets or sets the maximum length of the characters in the string.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("The maximum allowed length of the string.")]
        public int MaxLength
        {
            get { return m_maxLength; }
            set { m_maxLength = value; }
        }

        /// <summary>
        /// Gets or sets whether or not all characters are allowed in the text box.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("Whether all characters are allowed or not.")]
        public bool AllowAllCharacters
        {
            get { return m_allowAllChars; }
            set { m_allowAllChars = value; }
        }

        /// <summary>
        /// Gets or sets whether or not the control is "Culture Aware."
        /// Culture aware means that character settings are
        /// determined by the .Net culture setting external to the application.
        /// Otherwise control is only aware of characters specified in the AllowedCharacters.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("Whether the control is aware of the current culture.")]
        public bool CultureAware
        {
            // When this is true, AllowLetters, AllowDigits and AllowSpaces decide what is
            // accepted. When it is false, only AllowedCharacters is used.
            get { return m_cultureAware; }
            set { m_cultureAware = value; }
        }

        /// <summary>
        /// Gets or sets whether or letters are allowed in this text box control.
        /// This property is valid only if culture aware is set to true.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("Whether the control should allow characters.\nThis is only used when CultureAware=true.")]
        public bool AllowLetters
        {
            get { return m_allowLetters; }
            set { m_allowLetters = value; }
        }

        /// <summary>
        /// Gets or sets whether or not numbers are allowed in this text box control.
        /// This property is valid only if culture aware is set to true.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("Whether the control should allow numbers.\nThis is only used when CultureAware=true.")]
        public bool AllowDigits
        {
            get { return m_allowDigits; }
            set { m_allowDigits = value; }
        }

        /// <summary>
        /// Gets or sets whether or not spaces are allowed in this text box control.
        /// This property is valid only if culture aware is set to true.
        /// </summary>
        [NotifyParentProperty(true)]
        [Description("Whether the control should allow spaces.\nThis is only used when CultureAware=true.")]
        public bool AllowSpaces
        {
            get { return m_allowSpaces; }
            set { m_allowSpaces = value; }
        }

        /// <summary>
        /// Gets or sets the only allowed characters.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")]
        [Description("The only allowed characters in the string.\nThis is only used when CultureAware=false.")]
        public string AllowedCharacters
        {
            // The setter does no checking. Null or an empty string is stored as given, and
            // duplicate characters are kept.
            get { return m_allowedChars; }
            set { m_allowedChars = value; }
        }

        /// <summary>
        /// Gets a textual representation of this object.
        /// To be used in property grids, etc.
        /// </summary>
        /// <returns>A textual representation of this object.</returns>
        public override string ToString()
        {
            // Example: with the defaults this gives "0-32767 any chars". It reports only whether
            // AllowAllCharacters is set, not which characters are allowed.
            return m_minLength + "-" + m_maxLength + (m_allowAllChars ? " any chars" : " limited chars");
        }

        /// <summary>
        /// Gets the constant for the uppper case letters allowed.
        /// </summary>
        public static string UpperCaseCharacters
        {
            get { return UPPER_CASE; }
        }

        /// <summary>
        /// Gets the constant for the lower case letters allowed.
        /// </summary>
        public static string LowerCaseCharacters
        {
            get { return LOWER_CASE; }
        }

        /// <summary>
        /// Gets the constant for both upper and lower case letters allowed.
        /// </summary>
        public static string UpperAndLowerCaseCharacters
        {
            // Each of these getters joins the strings again on every read, so a new string is
            // returned each time.
            get { return UPPER_CASE + LOWER_CASE; }
        }

        /// <summary>
        /// Gets the constant for the upper case letters and numbers allowed.
        /// </summary>
        public static string UpperCaseAlphaNumericCharacters
        {
            get { return UPPER_CASE + NUMERIC; }
        }

        /// <summary>
        /// Gets the constant for the lower case letters and numbers allowed.
        /// </summary>
        public static string LowerCaseAlphaNumericCharacters
        {
            get { return LOWER_CASE + NUMERIC; }
        }

        /// <summary>
        /// Gets the constant for the upper and lower case letters and numbers allowed.
        /// </summary>
        public static string UpperAndLowerCaseAlphaNumericCharacters
        {
            get { return UPPER_CASE + LOWER_CASE + NUMERIC; }
        }

        /// <summary>
        /// Gets the constant for the numbers allowed.
        /// </summary>
        public static string NumericCharacters
        {
            get { return NUMERIC; }
        }

        /// <summary>
        /// Gets the constant that contains all printable ASCII characters.
        /// </summary>
        public static string PrintableAscii
        {
            get
            {
                if (s_printableAscii == null)
                {
                    StringBuilder sb = new StringBuilder(128);
                    // The range 32 to 126 covers the space through the tilde, which is 95
                    // characters. It leaves out the control characters 0 to 31 and DEL (127).
                    for (int i = 32; i <= 126; i++)
                    {
                        sb.Append((char) i);
                    }

                    s_printableAscii = sb.ToString();
                }

                return s_printableAscii;
            }
        }

        /// <summary>
        /// Gets the constant that contains all printable ASCII characters but whitespace.
        /// </summary>
        public static string PrintableAsciiWithoutWhitespace
        {
            get
            {
                if (s_printableAsciiWithoutWhitespace == null)
                {
                    // This starts from PrintableAscii, so that property is built first if it has
                    // not been built yet.
                    StringBuilder sb = new StringBuilder(PrintableAscii);
                    // Walking backwards keeps the indexes of characters not yet checked valid
                    // after a Remove. In this range only the space (32) counts as whitespace, so
                    // the result has 94 characters.
                    for (int i = sb.Length - 1; i >= 0; i--)
                    {
                        if (char.IsWhiteSpace(sb[i]))
                        {
                            sb.Remove(i, 1);
                        }
                    }

                    s_printableAsciiWithoutWhitespace = sb.ToString();
                }

                return s_printableAsciiWithoutWhitespace;
            }
        }
        #endregion Properties
    }
}
