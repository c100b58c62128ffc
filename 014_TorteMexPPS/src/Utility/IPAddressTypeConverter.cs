/*
 * Lets the .NET component model turn dotted text into an IPAddress, and an address back into text.
 * ConvertFrom checks the text before building the address and reports each problem as a
 * ToolTipException that names the bad octet. Source and destination types other than string fall
 * through to the base TypeConverter.
 */
using System;

namespace TorteMex.PPS.Utility
{
    public class IPAddressTypeConverter : System.ComponentModel.TypeConverter
    {
        public IPAddressTypeConverter()
        {
        }

        public override bool CanConvertFrom(
            System.ComponentModel.ITypeDescriptorContext context,
            Type sourceType)
        {
            bool result = false;
            // Only string sources are handled here; any other source type is decided by the base
            // class.
            if (sourceType == typeof(string))
            {
                result = true;
            }
            else
            {
                result = base.CanConvertFrom(context, sourceType);
            }
            return result;
        }

        public override object ConvertFrom(
            System.ComponentModel.ITypeDescriptorContext context, 
            System.Globalization.CultureInfo culture, 
            object value)
        {
            object obj = null;
            if (value != null && value.GetType() == typeof(string))
            {
                String str = (String)value;
                // Splitting on '.' yields one item per octet, so "10.0.0" gives three items and
                // "10.0.0.0.1" gives five, and both are rejected before any octet is parsed.
                string[] items = str.Split('.');
                if (items.Length != 4)
                {
                    throw new Plugin.SPG.ToolTipException("Invalid IP Address",
                        "An IP Address must contain 4 octets.",
                        new FormatException());
                }

                for (int i = 0; i < items.Length; ++i)
                {
                    int val = 0;
                    // An empty item, as in "10..0.1", fails TryParse and takes the FormatException
                    // branch rather than the range branch.
                    if (int.TryParse(items[i], out val))
                    {
                        if (val < 0 || val > 255)
                        {
                            throw new Plugin.SPG.ToolTipException("Invalid IP Address",
                                "Octet " + (i + 1) + " must be a number in the range 0-255", 
                                new ArgumentException());
                        }
                    }
                    else
                    {
                        throw new Plugin.SPG.ToolTipException("Invalid IP Address",
                            "Octet " + (i + 1) + " must be a number in the range 0-255", 
                            new FormatException());
                    }
                }
                // Reached only when all four octets passed, so the IPAddress constructor receives
                // text already checked here.
                obj = new IPAddress((String)value);
            }
            else
            {
                obj = base.ConvertFrom(context, culture, value);
            }
            return obj;
        }

        public override bool CanConvertTo(
            System.ComponentModel.ITypeDescriptorContext context, 
            Type destinationType)
        {
            bool result = false;
            if (destinationType == typeof(string))
            {
                result = true;
            }
            else
            {
                result = base.CanConvertTo(context, destinationType);
            }
            return result;
        }

        public override object ConvertTo(
            System.ComponentModel.ITypeDescriptorContext context, 
            System.Globalization.CultureInfo culture, 
            object value, 
            Type destinationType)
        {
            object obj = null;
            // A non-null value with a string destination is formatted by its own ToString; a null
            // value or any other destination goes to the base class.
            if (value != null && destinationType == typeof(string))
            {
                obj = value.ToString();
            }
            else
            {
                obj = base.ConvertTo(context, culture, value, destinationType);
            }
            return obj;
        }
    }
}
