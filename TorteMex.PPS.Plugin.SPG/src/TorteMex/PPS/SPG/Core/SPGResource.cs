/*
 * Holds the fixed English texts of the SPG editors and validators as static get-only properties,
 * each returning a literal. The character sets are strings that controls search with IndexOf. The
 * fragments carry their own spaces and punctuation so they can be joined by concatenation. The
 * messages are composite format strings whose numbered placeholders string.Format fills with the
 * callers' arguments.
 */
namespace TorteMex.PPS.SPG.Core
{
    /// <summary>
    /// The texts of the SPG editors and validators: validation titles and messages (format strings take
    /// the arguments their callers pass), and the character sets the in-place controls accept.
    /// </summary>
    public static class SPGResource
    {
        // Character sets
        public static string Numeric { get { return "0123456789"; } }
        /// <summary>
        /// Unlike Numeric, this set omits 0.
        /// </summary>
        public static string Numeric123456789 { get { return "123456789"; } }
        /// <summary>
        /// InPlaceHexadecimalControl checks each typed digit against this set with IndexOf, so hex
        /// digits of either case pass.
        /// </summary>
        public static string NumericPlusUpperLowerCaseABCDEF { get { return "0123456789ABCDEFabcdef"; } }
        /// <summary>Characters of an MGRS coordinate: upper-case letters except I and O, and digits.</summary>
        public static string UpperCaseAlphaNumericMinusIO { get { return "ABCDEFGHJKLMNPQRSTUVWXYZ0123456789"; } }

        // Pieces of composed messages
        public static string s { get { return "s"; } }
        /// <summary>
        /// Each fragment carries its own spacing: ValueMustBe + Between + "1" + And + "10" gives
        /// "The value must be between 1 and 10". Comma and CommaNL already include what follows the
        /// comma.
        /// </summary>
        public static string Space { get { return " "; } }
        public static string Comma { get { return ", "; } }
        public static string CommaNL { get { return ",\n"; } }
        /// <summary>
        /// MaxPrecision + "2" + Point gives ", with at most 2 decimal places."
        /// </summary>
        public static string Point { get { return " decimal places."; } }
        public static string ZeroPoint { get { return "0."; } }
        public static string And { get { return " and "; } }
        /// <summary>
        /// Or has a leading space but none after it, unlike And and Between.
        /// </summary>
        public static string Or { get { return " or"; } }
        public static string Between { get { return " between "; } }
        public static string MultipleOf { get { return " a multiple of "; } }
        public static string ValueMustBe { get { return "The value must be"; } }
        public static string MaxPrecision { get { return ", with at most "; } }
        public static string Excluding { get { return " excluding "; } }
        public static string Invalid { get { return "Invalid "; } }
        public static string IPAddress { get { return " IP address"; } }
        public static string NoProperty { get { return "No property "; } }
        public static string OnType { get { return " with a validator on type "; } }
        public static string SubnetGreater { get { return "The subnet mask must not be greater than "; } }

        // Titles
        public static string InvalidValue { get { return "Invalid value"; } }
        public static string OutOfRange { get { return "Value out of range"; } }
        public static string InvalidFormat { get { return "Invalid format"; } }
        public static string InvalidCharacter { get { return "Invalid character"; } }
        public static string InvalidLength { get { return "Invalid length"; } }
        public static string InvalidCoordinate { get { return "Invalid coordinate"; } }
        public static string InvalidIP { get { return "Invalid IP address"; } }
        public static string InvalidDestinationIP { get { return "Invalid destination IP address"; } }
        public static string InvalidMACAddress { get { return "Invalid MAC address"; } }
        public static string InvalidSubnetMask { get { return "Invalid subnet mask"; } }
        public static string InvalidSubnetMaskAddr { get { return "Invalid subnet mask address"; } }

        // Messages
        public static string SpecifiedValueIsInvalid { get { return "The specified value is invalid."; } }
        /// <summary>
        /// Takes two arguments: 1 and 10 give "The value must be between 1 and 10", with no final
        /// period.
        /// </summary>
        public static string ValueBetweenTwo { get { return "The value must be between {0} and {1}"; } }
        public static string CharNotAllowed { get { return "The character '{0}' is not allowed."; } }
        /// <summary>
        /// The second placeholder directly follows a word, so its argument is joined on: 3 and the
        /// value of s give "The value must be 3 characters long."
        /// </summary>
        public static string CharLength { get { return "The value must be {0} character{1} long."; } }
        public static string CharBetween { get { return "The value must be between {0} and {1} characters long."; } }
        public static string InvalidLengthGeneralized { get { return "The value is too long."; } }
        public static string ZeroSeconds { get { return "0 seconds"; } }
        /// <summary>
        /// Hours, Minutes and Seconds share this pattern; ZeroSeconds has no placeholder.
        /// </summary>
        public static string Hours { get { return "{0} hour{1}"; } }
        public static string Minutes { get { return "{0} minute{1}"; } }
        public static string Seconds { get { return "{0} second{1}"; } }
        public static string InvalidIPMessage { get { return "The IP address is not valid."; } }
        /// <summary>
        /// Takes three arguments: 1, 0 and 255 give "Octet 1 must be between 0 and 255."
        /// </summary>
        public static string OctetRange { get { return "Octet {0} must be between {1} and {2}."; } }
        public static string MaxIP { get { return "The maximum IP address must not be lower than the minimum IP address."; } }
        public static string InvalidIPOne { get { return "{0} is not a valid destination IP address."; } }
        public static string InvalidIPTwo { get { return "{0} is not a valid destination for the IP address {1}."; } }
        /// <summary>
        /// InvalidIPOne to InvalidIPThree take one, two and three arguments in that order.
        /// </summary>
        public static string InvalidIPThree { get { return "{0} is not a valid destination for the IP address {1} with subnet mask {2}."; } }
        /// <summary>
        /// Takes one count: 2 gives "2 more character(s) are needed."
        /// </summary>
        public static string MissingBits { get { return "{0} more character(s) are needed."; } }
        public static string MissingBitsSegments { get { return "{0} more segment(s) are needed."; } }
        public static string InvalidBitLength { get { return "The segment '{0}' must have two hexadecimal digits."; } }
        public static string InvalidSegmentCharacter { get { return "The segment '{0}' holds a character that is not hexadecimal."; } }
        public static string MaskNotNull { get { return "The subnet mask must not be empty."; } }
        public static string NullMaximumSubnet { get { return "The maximum subnet mask is not set."; } }
        public static string InvalidMaximumSubnet { get { return "The maximum subnet mask is not valid."; } }
        /// <summary>
        /// Takes four arguments. NoValidatorSet, or a formatted ValidatorOfType, reads as the
        /// fourth, e.g. "... but has no validator."
        /// </summary>
        public static string RequiresValidator { get { return "Property {0} of {1} requires a validator of type {2}, but has {3}."; } }
        public static string NoValidatorSet { get { return "no validator"; } }
        public static string ValidatorOfType { get { return "a validator of type {0}"; } }
    }
}
