using System;
using System.ComponentModel;
using System.Globalization;

using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// Shows a collection as "..." in the row header while keeping the row expandable to list the
    /// networks.
    /// </summary>
    public class NetworkCollectionConverter : ExpandableObjectConverter, INetworkCollectionConverter
    {
        private const string DOT_DOT_DOT = "...";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // See if we must convert a NetworkCollection to a string 
            if ((destType == typeof(string)) && (value is NetworkCollection))
            {
                return DOT_DOT_DOT;
            }

            // otherwise use the default convertTo
            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
