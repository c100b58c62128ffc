/*
 * Type converter whose ConvertTo ignores the value, culture and requested type, and returns the
 * literal "..." on every call.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class BlankConverter : TypeConverter, IBlankConverter
    {
        public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType )
        {
            return "...";
        }
    }
}
