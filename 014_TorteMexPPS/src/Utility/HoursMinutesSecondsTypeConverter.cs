using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms.Design;
using TorteMex.PPS.Plugin.SPG;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Converter for HoursMinutesSeconds type.
    /// Convert data from int to string and vice versa.
    /// </summary>
    public class HoursMinutesSecondsTypeConverter : TypeConverter
    {
        public HoursMinutesSecondsTypeConverter()
        {
        }

        /// <summary>
        /// Retrieves if object can be converted from a source type to HoursMinutesSeconds. 
        /// </summary> 
        /// <param name="context">Context information. </param> 
        /// <param name="sourceType">Type from which to convert. </param> 
        /// <returns>
        /// True if object can be converted from sourceType; false otherwise.
        /// </returns> 
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            bool canConvert = false;

            if (sourceType == typeof(string))
            {
                canConvert = true;
            }
            else
            {
                canConvert = base.CanConvertFrom(context, sourceType);
            }

            return canConvert;
        }

        /// <summary>
        /// Converts from type String to int.
        /// </summary>
        /// <param name="context">Context information.</param>
        /// <param name="culture">Culture information.</param>
        /// <param name="value">Value to convert.</param>        
        /// <description>
        /// Expected format is hh:mm:ss.
        /// </description>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object convertedObj = null;

            // Only an exact string goes through the hh:mm:ss parse; null and other types fall to
            // the base converter, which throws for types it cannot handle.
            if ((value != null) && (value.GetType() == typeof(string)))
            {
                string hms = (string)value;

                // Exactly three colon-separated parts are required; "1:30" or "1:2:3:4" fail here
                // before any number is parsed.
                string[] words = hms.Split(':');
                if (words.Length != 3)
                {
                    throw new ToolTipException (
                        "Invalid value",
                        "The value must be in the hh:mm:ss format.",
                        new FormatException());
                }
                
                int hrs;
                // TryParse uses the current culture and allows surrounding spaces and a sign, so "
                // 01" parses; out-of-range values are caught next.
                if (int.TryParse(words[0], out hrs))
                {
                    // Hours allow 24 while minutes and seconds stop at 59, so "24:59:59" is
                    // accepted and gives 89999 seconds.
                    if (hrs < 0 || hrs > 24)
                    {
                        throw new ToolTipException(
                            "Invalid Hours",
                            "Hours must be a number in the range 0-24",
                            new ArgumentException());
                    }
                }
                else
                {
                    // The inner exception tells a non-number (FormatException) apart from an
                    // out-of-range number (ArgumentException).
                    throw new ToolTipException(
                        "Invalid Hours",
                        "Hours must be a number in the range 0-24",
                        new FormatException());
                }
                
                int mins;
                if (int.TryParse(words[1], out mins))
                {
                    if (mins < 0 || mins > 59)
                    {
                        throw new ToolTipException(
                            "Invalid Minutes",
                            "Minutes must be a number in the range 0-59",
                            new ArgumentException());
                    }
                }
                else
                {
                    throw new ToolTipException(
                        "Invalid Minutes",
                        "Minutes must be a number in the range 0-59",
                        new FormatException());
                }
                
                int secs;
                if (int.TryParse(words[2], out secs))
                {
                    if (secs < 0 || secs > 59)
                    {
                        throw new ToolTipException(
                            "Invalid Seconds",
                            "Seconds must be a number in the range 0-59",
                            new ArgumentException());
                    }
                }
                else
                {
                    throw new ToolTipException(
                        "Invalid Seconds",
                        "Seconds must be a number in the range 0-59",
                        new FormatException());
                }
                
                // Total seconds, e.g. "01:02:03" gives 3600 + 120 + 3 = 3723.
                convertedObj = (hrs * 3600) + (mins * 60) + secs;
            }
            else
            {
                convertedObj = base.ConvertFrom(context, culture, value);
            }

            return convertedObj;
        }

        /// <summary>
        /// Retrieves if object can be converted from HoursMinutesSeconds to a destination type.
        /// </summary> 
        /// <param name="context">Context information. </param> 
        /// <param name="destinationType">Type to which to convert. </param> 
        /// <returns>True if object can be converted from sourceType; false otherwise.</returns> 
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            bool canConvert = false;

            if (destinationType == typeof(string))
            {
                canConvert = true;
            }
            else
            {
                canConvert = base.CanConvertTo(context, destinationType);
            }

            return canConvert;
        }
        
        /// <summary>
        /// Converts a HoursMinutesSeconds type into a destination type.
        /// </summary>
        /// <param name="context">Context information.</param>
        /// <param name="culture">Culture information.</param>
        /// <param name="value">Value to convert.</param>
        /// <param name="destinationType">Destination type to which to convert.</param>
        /// <returns>Object with converted value.</returns>       
        public override object ConvertTo(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value,
            Type destinationType)
        {
            object convertedObj = null;

            // The value must be a boxed int; the cast throws InvalidCastException for any other
            // type.
            if ((value != null) && (destinationType == typeof(string)))
            {
                int totalSeconds = (int)value;
                // Integer division splits seconds back into parts: 3723 gives 1 h, 2 min, 3 s.
                int hrs = totalSeconds / 3600;
                int mins = (totalSeconds - (hrs * 3600)) / 60;
                int secs = totalSeconds - (hrs * 3600) - (mins * 60);

                // Each part is padded to two digits, so 3723 becomes "01:02:03"; hours above 99
                // print with more digits and negative totals show minus signs in each part.
                convertedObj = String.Format("{0:00}:{1:00}:{2:00}", hrs, mins, secs);
            }
            else
            {
                convertedObj = base.ConvertTo(context, culture, value, destinationType);
            }

            return convertedObj;
        }
    }
}
