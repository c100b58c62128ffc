using System;
using System.Text;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
    #region PropertyValidatorAttribute
    /// <summary>
    /// Abstract class that defines what is needed to validate any object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class PropertyValidatorAttribute : Attribute, IPropertyValidatorAttribute
    {
        /// <summary>
        /// Initializes a new instance of the PropertyValidatorAttribute class.
        /// </summary>
        public PropertyValidatorAttribute()
        { }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">Value to validate.</param>
        /// <param name="args">Value type casting class. Currently using ValueType.</param>
        /// <param name="ex">Exception object that stores the exception that was thrown.</param>
        /// <returns><c>true</c> if the value was validated; otherwise, <c>false</c>.</returns>
        /// <example>
        /// StringPropertyValidatorAttribute stringValidation = new StringPropertyValidatorAttribute(CharacterCasing.Normal, 1, 8);
        /// Exception ex;
        /// bool result = stringValidation.Validate("this is my test", out ex);
        /// </example>
        public abstract bool Validate(object value, out Exception ex, params object[] args);
    }
    #endregion

    #region StringpropertyvalidatorAttribute
    /// <summary>
    /// Attribute class for validating strings.
    /// </summary>
    public class StringPropertyValidatorAttribute : PropertyValidatorAttribute, IStringPropertyValidatorAttribute
    {
        #region Constants
        /// <summary>
        /// Array of lowercase alpha characters.
        /// </summary>
        public const string LowerCaseCharacters = "abcdefghijklmnopqrstuvwxyz";
        /// <summary>
        /// Array of uppercase alpha characters.
        /// </summary>
        public const string UpperCaseCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Array of numbers.
        /// </summary>
        public const string Numeric = "0123456789";
        /// <summary>
        /// Array of uppercase and lowercase alpha characters.
        /// </summary>
        public const string UpperAndLowerCaseCharacters = UpperCaseCharacters + LowerCaseCharacters;
        /// <summary>
        /// Array of uppercase alphanumeric characters.
        /// </summary>
        public const string UpperCaseAlphaNumericCharacters = UpperCaseCharacters + Numeric;
        /// <summary>
        /// Array of lowercase alphanumeric characters.
        /// </summary>
        public const string LowerCaseAlphaNumericCharacters = LowerCaseCharacters + Numeric;
        /// <summary>
        /// Array of uppercase and lowercase alphanumeric characters.
        /// </summary>
        public const string UpperAndLowerCaseAlphaNumericCharacters = UpperAndLowerCaseCharacters + Numeric;
        /// <summary>
        /// Array of uppercase and lowercase alphanumeric characters plus underscore.
        /// </summary>
        public const string UpperAndLowerCaseAlphaNumericCharactersPlusUnderscore = UpperAndLowerCaseAlphaNumericCharacters + "_";
        #endregion

        #region Fields
        // General properties
        /// <summary>
        /// Flags whether or not all characters are allowed.
        /// </summary>
        private bool m_allowAllCharacters;
        /// <summary>
        /// Characters that are allowed
        /// </summary>
        private string m_allowedCharacters;
        /// <summary>
        /// Casing of the entered text.
        /// </summary>
        private CharacterCasing m_casing;
        /// <summary>
        /// Minimum length of text.
        /// </summary>
        private int m_minimumLength;
        /// <summary>
        /// Maximum length of text.
        /// </summary>
        private int m_maximumLength = int.MaxValue;

        // Culture info properties
        /// <summary>
        /// Flags whether or not the string will be culture aware.
        /// </summary>
        private bool m_cultureAware;
        /// <summary>
        /// Flags whetehr or not letters are allowed.
        /// </summary>
        private bool m_allowLetters = true;
        /// <summary>
        /// Flags whether or not digits are allowed.
        /// </summary>
        private bool m_allowDigits = true;
        /// <summary>
        /// Flags whether or not spaces are allowed.
        /// </summary>
        private bool m_allowSpaces = true;
        /// <summary>
        /// Determines if it should calculate the string length or byte length for InvalidLength error
        /// </summary>
        private bool m_calculateByteLength;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the StringPropertyValidatorAttribute class.
        /// </summary>
        public StringPropertyValidatorAttribute()
            : this(int.MaxValue)
        { }


        /// <param name="maximumLength">Maximum length of the string.</param>
        public StringPropertyValidatorAttribute(int maximumLength)
            : this(0, maximumLength) { }


        /// <param name="minimumLength">Minimum length of the string.</param>
        /// <param name="maximumLength">Maximum length of the string.</param>
        public StringPropertyValidatorAttribute(int minimumLength, int maximumLength)
            : this(CharacterCasing.Normal, minimumLength, maximumLength) { }


        /// <param name="casing">Casing of the string.</param>
        /// <param name="minimumLength">Minimum length of the string.</param>
        /// <param name="maximumLength">Maximum length of the string.</param>
        public StringPropertyValidatorAttribute(CharacterCasing casing, int minimumLength, int maximumLength)
        {
            // This constructor turns off the character check entirely, so only length is
            // validated; the culture flags keep their defaults and are ignored.
            m_allowAllCharacters = true;
            m_casing = casing;
            m_minimumLength = minimumLength;
            m_maximumLength = maximumLength;
        }


        /// <summary>
        /// Initializes a new instance of the StringPropertyValidatorAttribute class.
        /// </summary>
        /// <param name="allowedCharacters">Allowed characters of the string.</param>
        public StringPropertyValidatorAttribute(string allowedCharacters)
            : this(allowedCharacters, CharacterCasing.Normal) { }


        /// <param name="casing">Casing of the string.</param>
        public StringPropertyValidatorAttribute(string allowedCharacters, CharacterCasing casing)
            : this(allowedCharacters, casing, int.MaxValue) { }


        /// <param name="casing">Casing of the string.</param>
        /// <param name="maximumLength">Maximum length of the string.</param>
        public StringPropertyValidatorAttribute(string allowedCharacters, CharacterCasing casing, int maximumLength)
            : this(allowedCharacters, casing, 0, maximumLength) { }


        /// <param name="casing">Casing of the string.</param>
        /// <param name="minimumLength">Minimum length of the string.</param>
        /// <param name="maximumLength">Maximum length of the string.</param>

        public StringPropertyValidatorAttribute(string allowedCharacters, CharacterCasing casing, int minimumLength, int maximumLength)
        {
            // Characters are checked against the allowed set only; the letter, digit and space
            // flags are not consulted because the culture-aware check is off.
            m_allowAllCharacters = false;
            m_cultureAware = false;
            // A null set makes Validate throw on the first character, since IndexOf is called on
            // it; an empty set rejects any non-empty string.
            m_allowedCharacters = allowedCharacters;
            m_casing = casing;
            m_minimumLength = minimumLength;
            m_maximumLength = maximumLength;
        }


        /// <summary>
        /// Initializes a new instance of the StringPropertyValidatorAttribute class.
        /// </summary>
        /// <param name="allowLetters">Flags whether or not letters are allowed.</param>
        /// <param name="allowDigits">Flags whether or not digits are allowed.</param>
        /// <param name="allowSpaces">Flags whether or not spaces are allowed.</param>
        public StringPropertyValidatorAttribute(bool allowLetters, bool allowDigits, bool allowSpaces)
            : this(allowLetters, allowDigits, allowSpaces, CharacterCasing.Normal) { }


        /// <param name="casing">Casing of the string.</param>
        public StringPropertyValidatorAttribute(bool allowLetters, bool allowDigits, bool allowSpaces, CharacterCasing casing)
            : this(allowLetters, allowDigits, allowSpaces, casing, int.MaxValue) { }


        /// <param name="maximumLength">Maximum length of the string.</param>
        public StringPropertyValidatorAttribute(bool allowLetters, bool allowDigits, bool allowSpaces, CharacterCasing casing, int maximumLength)
            : this(allowLetters, allowDigits, allowSpaces, casing, 0, maximumLength) { }


        /// <param name="minimumLength">Minimum length of the string.</param>
        /// <param name="maximumLength">Maximum length of the string.</param>
        public StringPropertyValidatorAttribute(bool allowLetters, bool allowDigits, bool allowSpaces, CharacterCasing casing, int minimumLength, int maximumLength)
        {
            m_allowAllCharacters = false;
            // Turning on the culture-aware check makes Validate classify characters with
            // Char.IsLetter and Char.IsDigit, so letters and digits of any script count, while any
            // other character, including tabs and punctuation, is rejected.
            m_cultureAware = true;
            m_allowLetters = allowLetters;
            m_allowDigits = allowDigits;
            m_allowSpaces = allowSpaces;
            m_casing = casing;
            m_minimumLength = minimumLength;
            m_maximumLength = maximumLength;
        }

        /// <param name="casing">Casing of the string.</param>
        /// <param name="minimumLength">Minimum length of the string.</param>
        /// <param name="maximumLength">Maximum length of the string.</param>
        /// <param name="calculateByteLength">Determines if it should calculate the string length or byte length for InvalidLength error</param>
        public StringPropertyValidatorAttribute(bool allowLetters, bool allowDigits, bool allowSpaces, CharacterCasing casing, int minimumLength, int maximumLength, bool calculateByteLength)
        {
            m_allowAllCharacters = false;
            m_cultureAware = true;
            m_allowLetters = allowLetters;
            m_allowDigits = allowDigits;
            m_allowSpaces = allowSpaces;
            m_casing = casing;
            m_minimumLength = minimumLength;
            m_maximumLength = maximumLength;
            // When set, the maximum is compared against the UTF-8 byte count, and the error text
            // switches to the generalized length message.
            m_calculateByteLength = calculateByteLength;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the flag determining if all characters are allowed.
        /// </summary>
        public bool AllowAllCharacters
        {
            get { return m_allowAllCharacters; }
        }
        /// <summary>
        /// Gets the characters that are allowed in the string.
        /// </summary>
        public string AllowedCharacters
        {
            get { return m_allowedCharacters; }
        }
        /// <summary>
        /// Gets the casing of the string.
        /// </summary>
        public CharacterCasing Casing
        {
            get { return m_casing; }
        }
        /// <summary>
        /// Gets the minimum length of the string.
        /// </summary>
        public int MinimumLength
        {
            get { return m_minimumLength; }
        }
        /// <summary>
        /// Gets the maximum length of the string.
        /// </summary>
        public int MaximumLength
        {
            get { return m_maximumLength; }
        }
        /// <summary>
        /// Gets the flag determining if the string is culture aware.
        /// </summary>
        public bool CultureAware
        {
            get { return m_cultureAware; }
        }
        /// <summary>
        /// Gets the flag determining if letters are allowed in the string.
        /// </summary>
        public bool AllowLetters
        {
            get { return m_allowLetters; }
        }
        /// <summary>
        /// Gets the flag determining if digits are allowed in the string.
        /// </summary>
        public bool AllowDigits
        {
            get { return m_allowDigits; }
        }
        /// <summary>
        /// Gets the flag determining if spaces are allowed in the string.
        /// </summary>
        public bool AllowSpaces
        {
            get { return m_allowSpaces; }
        }

        /// <summary>
        /// Gets the flag determining if it should calculate the string length or byte length for InvalidLength error
        /// </summary>
        public bool CalculateByteLength
        {
            get { return m_calculateByteLength; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">Value to validate.</param>
        /// <param name="args">Additional arguments used in validation - ignored.</param>
        /// <param name="ex">Exception object that stores the exception that was thrown.</param>
        /// <returns><c>true</c> if the value was validated; otherwise, <c>false</c>.</returns>
        public override bool Validate(object value, out Exception ex, params object[] args)
        {
            ex = null;

            // The cast throws InvalidCastException for non-string values, and a null value makes
            // GetByteCount throw ArgumentNullException, so callers must pass a non-null string.
            string s = (string)value;
            // The byte count can exceed the character count; for example, "é" is one char but two
            // UTF-8 bytes, so a limit of 1 fails it under byte counting.
            int bytelength = System.Text.Encoding.UTF8.GetByteCount(s);

            // Check if it should calculate byte length and check for error on that length
            if (CalculateByteLength && bytelength > MaximumLength)
            {
                ex = CreateException();
            }
            // Check length
            else if (s.Length < MinimumLength || s.Length > MaximumLength)
            {
                ex = CreateException();
            }
            // Check characters
            else if (!AllowAllCharacters)
            {
                bool valid = true;
                char invalidCharacter  = '\0';

                foreach (char c in s)
                {
                    if (CultureAware)
                    {
                        // Letters are tested before digits, and a space is tested only after both,
                        // so each character falls into exactly one class.
                        if (Char.IsLetter(c))
                        {
                            if (!AllowLetters)
                            {
                                valid = false;
                            }
                        }
                        else if (Char.IsDigit(c))
                        {
                            if (!AllowDigits)
                            {
                                valid = false;
                            }
                        }
                        else if (c == ' ')
                        {
                            if (!AllowSpaces)
                            {
                                valid = false;
                            }
                        }
                        else
                        {
                            valid = false;
                        }
                    }
                    else
                    {
                        // Matching is ordinal and case-sensitive, so the allowed set must contain
                        // every casing the user may type.
                        if (this.AllowedCharacters.IndexOf(c) == -1)
                        {
                            valid = false;
                        }
                    }

                    // Stop checking when verification fails.
                    if (!valid) 
                    {
                        // Only the first offending character is reported, because the loop stops
                        // at the first failure.
                        invalidCharacter = c;  // Store the invalid char
                        break;  
                    }
                }

                if (!valid) 
                {
                    ex = CreateException(invalidCharacter);
                }
            }

            return ex == null;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Creates character exception
        /// </summary>
        /// <returns>Exception</returns>
        private Exception CreateException(char c)
        {
            // SPGResource.CharNotAllowed is expected to take the offending character as
            // placeholder {0}.
            return new ToolTipException(SPGResource.InvalidCharacter, string.Format(SPGResource.CharNotAllowed, c), new FormatException());
        }

        /// <summary>
        /// Creates exception
        /// </summary>
        /// <returns>Exception</returns>
        private Exception CreateException()
        {
            string exString = null;

            if (CalculateByteLength)
            {
                exString = SPGResource.InvalidLengthGeneralized;
            }
            else if (MinimumLength == MaximumLength)
            {
                // If the minimum and maximum are equal, an exact-length message is built; for
                // example, 1 gives no plural suffix and 5 gives "s".
                exString = string.Format(SPGResource.CharLength, MinimumLength, (MinimumLength == 1 ? string.Empty : "s"));
            }
            else
            {
                exString = string.Format(SPGResource.CharBetween, MinimumLength, MaximumLength);
            }

            return new ToolTipException(SPGResource.InvalidLength, exString, new FormatException());
        }
        #endregion
    }
    #endregion

    #region MGRSValidatorAttribute
    /// <summary>
    /// Used to validate MGRS formatting.
    /// </summary>
    public class MGRSValidatorAttribute : StringPropertyValidatorAttribute
    {
        /// <summary>
        /// Allowed MGRS characters.
        /// </summary>
        public static string MGRSCharacters = SPGResource.UpperCaseAlphaNumericMinusIO;

        /// <summary>
        /// Initializes a new instance of the MGRSValidatorAttribute class.
        /// </summary>
        /// <param name="validationCallback">Callback used to check MGRS strings.</param>
        public MGRSValidatorAttribute(IMGRSValidatorCallback validationCallback)
            : base(MGRSCharacters, CharacterCasing.Upper, 16)  
        {
            // Validate calls the callback without a null check, so it is required here.
            if (validationCallback == null)
            {
                throw new ArgumentNullException("validationCallback");
            }

            this.ValidationCallback = validationCallback;
        }

        /// <summary>
        /// Gets the validation callback
        /// </summary>
        public IMGRSValidatorCallback ValidationCallback { get; private set;}

        /// <summary>
        /// Performs the specified validation.
        /// </summary>
        /// <param name="args">Additional arguments passed on to the base validation.</param>
        /// <param name="ex">Exception object that stores the exception that was thrown.</param>
        /// <returns><c>true</c> if the value was validated; otherwise, <c>false</c>.</returns>
        public override bool Validate(object value, out Exception ex, params object[] args)
        {
            // Base validation runs first and checks the characters and the 16-character maximum,
            // so the callback only sees strings that already passed it.
            bool result = base.Validate(value, out ex, args); //if validation fails, return exception

            //Then perform additional check
            if (result)
            {
                string error;

                result = ValidationCallback.IsValidMGRSString((string)value, out error);
                //If validation fails, create exception
                if (!result)
                {
                    // This replaces the exception that the base validation left null with the
                    // callback's error text.
                    ex = CreateException(error);
                }
            }

            return ex == null;
        }
        private Exception CreateException(string error)
        {
            return new ToolTipException(SPGResource.InvalidCoordinate, error);
        }
    }
    #endregion
}
