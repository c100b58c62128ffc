/*
 * Provides shared IP address constants and a TypeConverter that turns dotted strings into
 * IIPAddress values and turns values back into strings, for System.ComponentModel-based editing.
 * ConvertFrom checks the text before it builds an IPAddress, and it reports each rejection as a
 * ToolTipException with a title, a message and an inner exception. Any case other than string
 * input or string output goes to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Read-only preallocated instances, so every use of a field refers to the same object.
    /// </summary>
    public struct IPAddresses
    {
        public static readonly IIPAddress _0_0_0_0 = new IPAddress("0.0.0.0");
        public static readonly IIPAddress _172_16_0_1 = new IPAddress("172.16.0.1");
        public static readonly IIPAddress _255_255_255_0 = new IPAddress("255.255.255.0");
        public static readonly IIPAddress _255_255_255_255 = new IPAddress("255.255.255.255");
    }

    public class IPAddressTypeConverter : TypeConverter
    {
        public IPAddressTypeConverter()
        {
        }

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
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object retVal = null;
            // The exact type check sends a null value to base.ConvertFrom, which throws
            // NotSupportedException.
            if (value != null && value.GetType() == typeof(string))
            {
                string aValue = (string)value;
                string[] octets = aValue.Split('.');
                // Part counts are checked before the octets are parsed: "10.0.0" splits into 3
                // parts and "1.2.3.4.5" into 5. "1..2.3" gives 4 parts, but its empty part then
                // fails TryParse.
                if (octets.Length != 4)
                {
                    throw new ToolTipException("Invalid IP Address",
                                          "An IP Address must contain 4 octets.",
                                          new FormatException());
                }
                for (int octetIndex = 0; octetIndex < octets.Length; octetIndex++)
                {
                    int value1;
                    // TryParse allows surrounding whitespace and a sign, so " 7" and "+7" pass,
                    // while "-1" parses and is then rejected by the range check.
                    if (int.TryParse(octets[octetIndex], out value1))
                    {
                        if (value1 < 0 || value1 > 255)
                        {
                            throw new ToolTipException("Invalid IP Address",
                                                  "Octet " + (octetIndex + 1).ToString() + " must be a number in the range 0-255",
                                                  new ArgumentException());
                        }
                    }
                    else
                    {
                        // Not a valid Int
                        throw new ToolTipException("Invalid IP Address",
                                                  "Octet " + (octetIndex + 1).ToString() + " must be a number in the range 0-255",
                                                  new FormatException());
                    }

                }
                // The original string is passed on unchanged, so forms such as "+7" reach the
                // constructor as written.
                retVal = new IPAddress(aValue);
            }
            else
            {
                retVal = base.ConvertFrom(context, culture, value);
            }
            return retVal;
        }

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

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            object retVal = null;
            if (value != null &&
                destinationType == typeof(string))
            {
                // Any non-null value is accepted, not only an IIPAddress, and its ToString result
                // is returned as is.
                retVal = value.ToString();
            }
            else
            {
                retVal = base.ConvertTo(context, culture, value, destinationType);
            }
            return retVal;
        }
    }
}
