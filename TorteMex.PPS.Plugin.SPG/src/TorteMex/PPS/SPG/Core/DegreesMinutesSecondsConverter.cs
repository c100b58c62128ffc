using System;
using System.ComponentModel;
using System.Globalization;

namespace TorteMex.PPS.SPG.Core
{
    /// <summary>
    /// Enforces decimal degrees into a DMS format.
    /// </summary>
    public class DegreesMinutesSecondsConverter : TypeConverter
    {
        public DegreesMinutesSecondsConverter()
        {
        }

        /// <summary>
        /// Performs conversion
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        
        /// <summary>
        /// Performs conversion
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(String))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Performs conversion
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Convert double to DMS string
            if (destinationType == typeof(String))
            {
                if (value != null)
                {
                    // The unboxing cast requires a boxed double; any other numeric type throws.
                    double ddval = (double)value;
                    int degrees;
                    int minutes;
                    double seconds;

                    DDtoDMS(ddval, out degrees, out minutes, out seconds);
                    // The seconds are formatted at full double precision under the current
                    // culture, so the text can be long and may use a comma as the decimal
                    // separator.
                    return String.Format("{0}{1}° {2}' {3}\"", 
                                          ddval < 0 && degrees == 0 ? "-" : "",
                                          degrees,
                                          minutes,
                                          seconds);
                }
                else
                {
                    return String.Empty;
                }
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        
        /// <summary>
        /// Performs conversion
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Convert DMS string to double
            if (value is string)
            {
                string dmsString = (string)value;
                
                int degrees;
                int minutes;
                double seconds;

                ParseDMSStr(dmsString, out degrees, out minutes, out seconds);

                if (degrees == Int32.MinValue)
                {
                    throw new FormatException("The degrees value could not be parsed.");
                }

                // Missing minutes or seconds come back from parsing as MinValue and are clamped to
                // 0 here; unparsable degrees are rejected above.
                minutes = minutes < 0 ? 0 : minutes;
                seconds = seconds < 0 ? 0 : seconds;

                double dd;
                DMStoDD(degrees, minutes, seconds, out dd);

                if (degrees == 0 && dmsString.TrimStart().StartsWith("-"))
                {
                    dd = -dd;
                }

                return dd;
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Takes decimal degrees and returns degrees, minutes, and seconds
        /// </summary>
        public static void DDtoDMS(double decimalDegrees, out int degrees, out int minutes, out double seconds)
        {
            // The truncation keeps the sign on degrees only; for example, -12.5 gives -12° 30' 0".
            // For values between -1 and 0, degrees become 0 and the sign is lost here; ConvertTo
            // writes it back as "-0".
            degrees = (int)decimalDegrees;

            decimalDegrees = Math.Abs((decimalDegrees - degrees) * 60);

            minutes = (int)decimalDegrees;

            seconds = (decimalDegrees - minutes) * 60;
        }

        /// <summary>
        /// Takes DMS and converts to decimal degrees
        /// </summary>
        public static void DMStoDD(int degrees, int minutes, double seconds, out double decimalDegrees)
        {
            // The sign is taken from the degrees, so the minutes and seconds move away from zero;
            // for example, -12° 30' gives -12.5. A "-0" degrees value yields a positive result
            // here; ConvertFrom takes the sign from the text.
            int sign = degrees >= 0 ? 1 : -1;
            decimalDegrees = degrees + sign * (minutes / 60.0) + sign * (seconds / 3600.0);
        }

        /// <summary>
        /// Takes a string DMS and parse each element into it's respective types
        /// </summary>
        public static void ParseDMSStr(string dmsStr, out int degrees, out int minutes, out double seconds)
        {
            // The text is split on the degree, minute and second marks; for example, "12° 30'
            // 15\"" gives "12", " 30", " 15" and a trailing empty piece.
            string[] split = dmsStr.Split('°', '\'', '\"');

            // Split always returns at least one element, so split[0] exists; each failed part
            // falls back to its type's MinValue as a marker.
            if (split.Length < 1 || !int.TryParse(split[0].Trim(), out degrees))
            {
                degrees = Int32.MinValue;
            }

            if (split.Length < 2 || !int.TryParse(split[1].Trim(), out minutes))
            {
                minutes = Int32.MinValue;
            }

            if (split.Length < 3 || !double.TryParse(split[2].Trim(), out seconds))
            {
                seconds = double.MinValue;
            }
        }
    }
}
