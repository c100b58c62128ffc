/*
 * Converts enum values to display text and back for property editing. Each constant's Description
 * attribute is used as a resource key, falling back to the attribute's own text, or to the
 * constant name when there is no attribute. The resources come from the assembly of the object
 * being edited, located by CreateResourceManager for both ConvertTo and ConvertFrom. A value
 * converted to text therefore converts back only if the same resources are found.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.Resources;

using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class EnumStringValueConverter : EnumConverter, IEnumStringValueConverter
    {
        protected const string DOT_SEPARATOR = ".";
        protected const string RESOURCE_SUFFIX = "Resource";			// resource extension

        public EnumStringValueConverter(Type enumerationType)
            : base(enumerationType)
        { }

        /// <summary>
        /// Always returns a string, whatever destinationType is. Without a context, no resource
        /// lookup happens and the raw description is returned; a lookup that throws or returns null
        /// also falls back to it.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // GetField finds nothing for a value that is not a single named constant, so such
            // values are shown by ToString.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi != null)
            {
                DescriptionAttribute[] attributes =
                    (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (attributes.Length > 0)
                {
                    String descriptionStr = attributes[0].Description;
                    try
                    {
                        if (context != null)
                        {
                            ResourceManager resourceMgr = CreateResourceManager(context.Instance);
                            if (resourceMgr != null)
                            {
                                descriptionStr = resourceMgr.GetString(attributes[0].Description);
                            }
                            if (descriptionStr == null)
                            {
                                descriptionStr = attributes[0].Description;
                            }
                        }
                    }
                    catch
                    {
                    }
                    return descriptionStr;
                }
            }
            return value.ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (context != null)
            {
                // Walks the fields of the property's enum type; the FieldType test keeps only the
                // constants, skipping the field that holds the underlying value.
                FieldInfo[] fi = context.PropertyDescriptor.PropertyType.GetFields();
                ResourceManager resourceMgr = CreateResourceManager(context.Instance);

                foreach (FieldInfo field in fi)
                {
                    if (field.FieldType == context.PropertyDescriptor.PropertyType)
                    {
                        DescriptionAttribute[] attributes =
                            (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                        if (attributes.Length > 0)
                        {
                            String descriptionStr = attributes[0].Description;
                            try
                            {
                                if (resourceMgr != null)
                                {
                                    descriptionStr = resourceMgr.GetString(attributes[0].Description);
                                    if (descriptionStr == null)
                                    {
                                        descriptionStr = attributes[0].Description;
                                    }
                                }
                            }
                            catch
                            {
                            }
                            // The text must equal the localized description exactly; anything else
                            // is left to the base EnumConverter.
                            if (descriptionStr == (string)value)
                            {
                                return field.GetValue(value);
                            }
                        }
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// For an assembly named A.B the base name is A.B.BResource, and for A it is A.AResource.
        /// Null is returned unless some manifest resource name contains that base name.
        /// </summary>
        private ResourceManager CreateResourceManager(Object obj)
        {
            string assemblyName = obj.GetType().Assembly.GetName().Name;
            String baseName = assemblyName;

            // trim back to the last "."  (type may or may not have namespaces)
            int dotPos = baseName.LastIndexOf(DOT_SEPARATOR);
            if (dotPos != -1)
            {
                baseName = baseName.Substring(dotPos + 1);
            }
            baseName = assemblyName + DOT_SEPARATOR + baseName + RESOURCE_SUFFIX;

            ResourceManager resourceMgr = null;
            String[] strArray = obj.GetType().Assembly.GetManifestResourceNames();
            foreach (String str in strArray)
            {
                if (str.Contains(baseName))
                {
                    resourceMgr = new ResourceManager(baseName, obj.GetType().Assembly);
                    break;
                }
            }

            return resourceMgr;
        }
    }


}
