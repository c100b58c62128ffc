/*
 * Turns enum values into display text and back. Each member's DescriptionAttribute is used either
 * as the text itself or as a key into a ResourceManager found in the assembly of the object being
 * edited. ConvertTo and ConvertFrom resolve text through the same CreateResourceManager lookup, so
 * a member's text matches in both directions. A member without a description is shown by its name.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class EnumStringValueConverter : EnumConverter, IEnumStringValueConverter
    {
        protected const string DOT_SEPARATOR = ".";
        protected const string RESOURCE_SUFFIX = "Resource"; 

        public EnumStringValueConverter(Type enumerationType)
            : base(enumerationType)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The member is looked up by its name, so a combined flags value or an undefined
            // number finds no field, because its ToString is not a single member name, and the
            // plain ToString result is returned.
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo != null)
            {
                DescriptionAttribute[] descriptions = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (descriptions.Length > 0)
                {
                    string result = descriptions[0].Description;

                    // Any failure while loading resources is swallowed and leaves result as the
                    // raw description, and a null from GetString for a missing key also falls back
                    // to it.
                    try
                    {
                        if (context != null)
                        {
                            ResourceManager rm = CreateResourceManager(context.Instance);
                            if (rm != null) result = rm.GetString(descriptions[0].Description); 
                            if (result == null) result = descriptions[0].Description;
                        }
                    }
                    catch
                    { } 
                    return result;
                }
            }

            return value.ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (context != null)
            {
                FieldInfo[] fields = context.PropertyDescriptor.PropertyType.GetFields();
                ResourceManager rm = CreateResourceManager(context.Instance);  
                foreach (FieldInfo field in fields)
                {
                    // GetFields also returns the enum's public instance value__ field, whose type
                    // is the underlying integer type, so this check keeps only the named members.
                    if (field.FieldType == context.PropertyDescriptor.PropertyType)
                    {
                        DescriptionAttribute[] descriptions = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                        if (descriptions.Length > 0)
                        {
                            string result = descriptions[0].Description;
                            try
                            {
                                if(rm != null)
                                { 
                                    result = rm.GetString(descriptions[0].Description);
                                    if (result == null) result = descriptions[0].Description;
                                }
                            }
                            catch
                            { } 
                            // Each member's text is resolved exactly as in ConvertTo, so a string
                            // produced there converts back to the same member; GetValue ignores
                            // its argument because enum members are static fields.
                            if (result == (string)value)
                                return field.GetValue(value);
                        }
                    }
                }
            }

            // When no text matches, parsing is left to EnumConverter, which accepts member names.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Takes the part of the owning object's assembly name after its last dot, adds
        /// RESOURCE_SUFFIX and appends it to the full name, so "A.B" yields "A.B.BResource" and a
        /// dotless "Tools" yields "Tools.ToolsResource". A manager is created only when some
        /// manifest resource name contains that base name; otherwise null is returned.
        /// </summary>
        private ResourceManager CreateResourceManager(object obj)
        {
            // Attempt to find the resource manager
            string name = obj.GetType().Assembly.GetName().Name; // Returns <project name>
            
            //Setup up Base variable with the project name
            string baseName = name;
            int lastDotPos = baseName.LastIndexOf(DOT_SEPARATOR);
            if (lastDotPos != -1)
                baseName = baseName.Substring(lastDotPos + 1);

            //Combine project name with variable to find resource manager
            baseName = name + "." + baseName + RESOURCE_SUFFIX;
            ResourceManager rm = null;

            //Get manifest resource 
            string[] resources = obj.GetType().Assembly.GetManifestResourceNames();  

            foreach (string s in resources)
            {
                if (s.Contains(baseName))
                {
                    rm = new ResourceManager(baseName, obj.GetType().Assembly);
                    break;
                }
            }
            return rm;
        }     
    }
}
