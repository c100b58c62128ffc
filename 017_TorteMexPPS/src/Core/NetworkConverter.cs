using System;
using System.ComponentModel;
using System.Globalization;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// This class is set as a TypeConverter for the NetworkCollection object.
    /// As such, this class overrides the ConvertTo() method so that when a
    /// Network is required to be displayed as a string, it will
    /// pass in the Name property of the Network object reference.
    /// </summary>
    public class NetworkConverter : ExpandableObjectConverter, INetworkConverter
    {
        /// <summary>
        /// Converts a given value object to the specified type, using the arguments.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext">ITypeDescriptorContext</see> that provides a format context.</param>
        /// <param name="culture">A <see cref="System.Globalization.CultureInfo">System.Globalization.CultureInfo</see>. </param>
        /// <param name="value">The <see cref="Object">Object</see> to convert. </param>
        /// <param name="destType">The <see cref="Type">Type</see> to convert the value to. </param>
        /// <returns>An <see cref="Object">Object</see> that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context,
        CultureInfo culture, object value, Type destType)
        {
            // See if we must convert a Network to a string 
            if ((destType == typeof(string)) && (value is INetwork))
            {
                INetwork network = (INetwork)value;
                return network.Name;
            }

            // otherwise use the default convertTo behavior
            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
