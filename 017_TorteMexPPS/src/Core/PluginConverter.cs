using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// A generic TypeConverter that is used by <see cref="SmartPropertyGrid.SmartPropertyGridView"/> to automatically construct 
    /// a <see cref="PropertyDescriptorCollection"/> for a given data object.
    /// </summary>
    public class PluginConverter : SimpleConverter, IPluginConverter
    {
        /// <summary>
        /// Only the string case differs from SimpleConverter. A value with no DisplayValueAttribute
        /// shows its plugin FriendlyName, or "..." when it is not an IPlugin, rather than empty
        /// text.
        /// </summary>
        public override object ConvertTo(
            ITypeDescriptorContext context, 
            CultureInfo culture, 
            object value, 
            Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value == null)
                    return string.Empty;
                // Because this converter is in charge of the objects within
                // the top-level collection (i.e., the monopoles), let's employ
                // our own convention for generating the value's textual
                // representation. First we'll check for IDynamicAttributes.
                // This holds dynamic ConverterTypeAttributes, which may specify
                // a DisplayValue to convert. If there is none present, we'll
                // just convert the object to string ourselves.

                if (value.GetType().GetInterfaces().Contains(typeof(IDynamicAttributes)))
                {
                   List<Attribute> attrs = ((IDynamicAttributes)value).GetAttributes(value.GetType().Name);
                   foreach (Attribute attr in attrs)
                   {
                      // Only the concrete DisplayValueAttribute matches here, not any
                      // IDisplayValueAttribute, and the first one found wins.
                      if (attr is DisplayValueAttribute)
                         return ((DisplayValueAttribute)attr).DisplayValue;
                   }
                }
                if (value is IPlugin)
                    return (value as IPlugin).FriendlyName;
                return "...";
            } 
            // Any destination type other than string goes through SimpleConverter.ConvertTo.
            return base.ConvertTo(
                context, 
                culture, 
                value, 
                destinationType);
        }
    }
}
