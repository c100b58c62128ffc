/*
 * Wraps the TypeConverter registered for the edited property's declared type and forwards every
 * operation to it. ConvertFrom is the only exception. When the inner conversion throws and the
 * property has a validator attribute, the raw input is returned unconverted and the exception is
 * not passed on. When the instance is a DynamicPropertyBag, the validator is looked up on the
 * bag's PropertyDisplayManager and not on the bag itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class ValidationTypeConverter : TypeConverter, IValidationTypeConverter
    {
        /// <summary>
        /// The converter is looked up fresh on every call from the property descriptor's type, so
        /// the context and its PropertyDescriptor must be set.
        /// </summary>
        private static TypeConverter GetConverter(ITypeDescriptorContext context)
        {
            return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return GetConverter(context).CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object obj = context.Instance;

            // If the context has a DynamicPropertyBag Then use the PropertyDisplayManager ...
            if (context.Instance is DynamicPropertyBag)
            {
                // Validator attributes are searched on the PropertyDisplayManager because that
                // object is passed to HasValidator.
                DynamicPropertyBag bag = (DynamicPropertyBag)context.Instance;
                obj = bag.PropertyDisplayManager;
            }

            TypeConverter converter = TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType);
            object convertVal = null;

            try
            {
                convertVal = converter.ConvertFrom(context, culture, value);
            }
            catch (Exception)
            {
                // Any exception from the inner converter is caught. For example, typing "abc" into
                // an int property that has a validator returns the string "abc" itself. Without a
                // validator, the original exception is rethrown with its stack preserved.
                if (ValidatorAttribute.HasValidator(obj, context.PropertyDescriptor.Name))
                {
                    convertVal = value;
                }
                else
                {
                    throw;
                }
            }

            return convertVal;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return GetConverter(context).CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null context cannot supply a property type, so conversion falls back to the base
            // TypeConverter behaviour.
            if (context == null)
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            return GetConverter(context).ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return GetConverter(context).CreateInstance(context, propertyValues);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return GetConverter(context).GetCreateInstanceSupported(context);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return GetConverter(context).GetProperties(context, value, attributes);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return GetConverter(context).GetPropertiesSupported(context);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return GetConverter(context).GetStandardValues(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return GetConverter(context).GetStandardValuesExclusive(context);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return GetConverter(context).GetStandardValuesSupported(context);
        }

        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            return GetConverter(context).IsValid(context, value);
        }
    }
}
