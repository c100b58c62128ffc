using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// A TypeConverter for enumerations.
    /// It will look up values in a .Resource file to find a localized string for each enumeration constant (instead of using the English-only Description attribute).
    /// 
    /// This is the only type converter you need to use for localized enumerations - there is no need to add a separate TypeConverter for each enumeration type.
    /// 
    /// Note: the resource file is looked up per assembly; its base name is the assembly name followed by
    /// the last segment of the assembly name and the "Resource" suffix.
    /// 
    /// Example:   For an enumeration called MyEnumeration,
    ///            in your strings, use the following key values "MyEnumeration.StrongAndSafe" "MyEnumeration.Fast"
    /// </summary>
    public class EnumTypeConverter : TypeConverter
    {
        protected const string DOT_SEPARATOR = ".";
        /// <summary>
        /// Caches one ResourceManager per enum type. The shared static Dictionary has no locking.
        /// </summary>
        private static Dictionary<Type, ResourceManager> s_resourceManagers = new Dictionary<Type, ResourceManager>();

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            String returnObject = null;

            // A null value shows as an empty string. A missing resource key also gives an empty
            // string, not the enum name.
            if (value == null)
            {
                return returnObject ?? string.Empty;
            }

            Type type = value.GetType();
            ResourceManager mgr = GetResourceManager(type);

            returnObject = mgr.GetString(GetLookupString(type, (Enum)value));

            return returnObject ?? string.Empty;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // it's assumed the PropertyDescriptor exists
            Type type = context.PropertyDescriptor.PropertyType;
            if (!type.IsEnum)
            {
                throw new ArgumentException("Property must be an enumeration", "value");
            }

            // Returns null when no localised string matches, including when the key is missing for
            // every value.
            Enum returnValue = null;
            ResourceManager mgr = GetResourceManager(type);
            string s = (string)value;

            foreach (Enum thisEnumValue in Enum.GetValues(type))
            {
                String lookupStr = mgr.GetString(GetLookupString(type, thisEnumValue));
                if (lookupStr == s)
                {
                    returnValue = thisEnumValue;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Only the enum values can be chosen, and they are shown through ConvertTo.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            Type type = context.PropertyDescriptor.PropertyType;
            if (!type.IsEnum)
            {
                return null;
            }

            return new StandardValuesCollection(Enum.GetValues(type));
        }

        private ResourceManager GetResourceManager(Type t)
        {
            if (!s_resourceManagers.ContainsKey(t))
            {
                String assemblyName = t.Assembly.GetName().Name;
                // For an assembly named A.B, this gives "A.B.BResource". With no dot in the name,
                // the whole name is the last segment, so A gives "A.AResource".
                String baseName = assemblyName + DOT_SEPARATOR + assemblyName.Substring(assemblyName.LastIndexOf('.') + 1) + "Resource";
                s_resourceManagers.Add(t, new ResourceManager(baseName, t.Assembly));
            }

            return s_resourceManagers[t];
        }

        /// <summary>
        /// A value not defined in the enum gives its number in the key, so the lookup misses.
        /// </summary>
        private String GetLookupString(Type t, Enum value)  // i.e. FooType.FirstChoice
        {
            return t.Name + DOT_SEPARATOR + value.ToString();
        }
    }
}
