/*
 * Supplies the text shown for a plugin object: empty for null, then a DisplayValueAttribute from
 * its dynamic attributes keyed by its type name, then IPlugin.FriendlyName, and "..." when none
 * applies. Other destination types go to SimpleConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace TorteMex.PPS.Core
{
    using TorteMex.PPS.CPA.Contracts;
    using TorteMex.PPS.Core.Contracts;
    public class PluginConverter : SimpleConverter, IPluginConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value == null)
                    return string.Empty;

                if (value.GetType().GetInterfaces().Contains(typeof(IDynamicAttributes)))
                {
                    List<Attribute> attributes = ((IDynamicAttributes)value).GetAttributes(value.GetType().Name);
                    foreach (Attribute attribute in attributes)
                    {
                        // Only the concrete DisplayValueAttribute matches here, while
                        // SimpleConverter accepts any IDisplayValueAttribute.
                        if (attribute is DisplayValueAttribute)
                            return ((DisplayValueAttribute)attribute).DisplayValue;
                    }
                }
                if(value is IPlugin)
                    return ((IPlugin)value).FriendlyName;

                // Objects that are neither named by an attribute nor plugins show "..." and never
                // reach SimpleConverter's string handling.
                return "...";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }   
    }
}
