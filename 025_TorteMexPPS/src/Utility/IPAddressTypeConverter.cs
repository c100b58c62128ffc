/*
 * Type converter that turns dotted text into the plugin library's IPAddress and back into text, so
 * such values can be edited as strings. ConvertFrom checks the text before it builds the address:
 * the text needs exactly four dot-separated parts, each an integer from 0 to 255. Any failure is
 * reported as a ToolTipException with a title, a message and an inner exception. ConvertTo uses
 * the value's own ToString. Types other than string are passed to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using TorteMex.PPS.Plugin.SPG;

namespace TorteMex.PPS.Utility
{
    public class IPAddressTypeConverter : TypeConverter
    {
        public IPAddressTypeConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            bool retVal = false;
            if (sourceType == typeof(string))
            {
                retVal = true;
            }
            else
            {
                retVal = base.CanConvertFrom(context, sourceType);
            }
            return retVal;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object retVal = null;
            // Only a value whose type is exactly string is handled here; null and other types fall
            // through to the base converter.
            if (value != null &&  value.GetType() == typeof(string))
            {
                string stringValue = (string)value;
                string[] ipParts = stringValue.Split('.');
                // For example "10.0.1" splits into three parts and "10.0.0.1.5" into five, so both
                // fail here. An empty part, as in "10..0.1", passes this check but fails parsing
                // below.
                if (ipParts.Length != 4)
                {
                    throw new PPS.Plugin.SPG.ToolTipException("Invalid IP Address", "An IP Address must contain 4 octets.", new System.FormatException());
                }
                else
                {
                    for(int i=0; i<ipParts.Length;i++)
                    {
                        int octet;
                        // int.TryParse with its default style also accepts surrounding spaces and
                        // a sign, so " 7" or "+7" count as valid octets.
                        if (int.TryParse(ipParts[i], out octet))
                        {
                            if ((octet<0) || (octet>255))
                            { 
                                throw new PPS.Plugin.SPG.ToolTipException("Invalid IP Address", "Octet " + (i + 1) + " must be a number in the range 0-255", new System.ArgumentException()); 
                            }
                        }
                        else
                        {
                            throw new PPS.Plugin.SPG.ToolTipException("Invalid IP Address", "Octet " + (i + 1) + " must be a number in the range 0-255", new System.FormatException());
                        }
                    }
                    // The unchanged input string goes to the IPAddress constructor only after
                    // every part has passed.
                    retVal = new IPAddress((string)value);
                }
            }
            else
            {
                retVal = base.ConvertFrom(context, culture, value);
            }
            return retVal;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            bool retVal = false;
            if (destinationType == typeof(string))
            {
                retVal = true;
            }
            else
            {
                retVal = base.CanConvertTo(context, destinationType);
            }
            return retVal;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object retVal = null;
            if (value != null && destinationType == typeof(string))
            {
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
