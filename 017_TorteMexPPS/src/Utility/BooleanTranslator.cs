using System;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Turns booleans into the words the XML files hold ("true"/"false", "yes"/"no") and back.
    /// </summary>
    public static class BooleanTranslator
    {
        public static string BooleanToTrueFalse(bool value)
        {
            return value ? "true" : "false";
        }

        public static string BooleanToYesNo(bool value)
        {
            return value ? "yes" : "no";
        }

        /// <summary>
        /// "true" in any case gives true; any other text gives false.
        /// </summary>
        public static bool TrueFalseToBoolean(string value)
        {
            return string.Equals(value != null ? value.Trim() : null, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
