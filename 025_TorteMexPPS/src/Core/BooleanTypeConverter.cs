/*
 * Converts bool values to and from localized display words read from a resource file embedded in
 * the converter's assembly. ConvertTo and ConvertFrom both turn a bool into a resource key through
 * GetLookupString. That key comes from the virtual TrueString and FalseString, which each subclass
 * overrides to choose its wording. GetResourceManager finds the resource file once and keeps it in
 * a static field shared by the base class and every subclass. The standard-values methods limit
 * editing to a fixed true/false list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

using TorteMex.PPS.Core.Contracts;
namespace TorteMex.PPS.Core
{
    public class BooleanTypeConverter : TypeConverter
    {

        protected const string DOT_SEPARATOR = ".";
        /// <summary>
        /// Created on first use by GetResourceManager; because it is static on the base class, one
        /// instance serves every subclass, whichever subclass created it.
        /// </summary>
        private static ResourceManager s_resourceManager;

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            string result = null;
            if (value != null && value is bool)
            {
                ResourceManager resourceManager = GetResourceManager();
                result = resourceManager.GetString(GetLookupString((bool)value));
            }
            // A null or non-bool value, or a key missing from the resources (GetString then
            // returns null), gives an empty string instead of null.
            return result ?? string.Empty;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            bool returnValue;
            ResourceManager resourceManager = GetResourceManager();
            string strResource = (string)value;
            // The text is compared with the localized true word first, then the false word. The
            // culture argument is not used, so the lookup follows the current UI culture. Text
            // that matches neither word throws.
            if (resourceManager.GetString(GetLookupString(true)) == strResource)
            {
                returnValue = true;
            }
            else if (resourceManager.GetString(GetLookupString(false)) == strResource)
            {
                returnValue = false;
            }
            else
            {
                throw new System.ApplicationException("Cannot find BooleanTypeConverter Resource");
            }
            return returnValue;
        }

        /// <summary>
        /// Returning true here, together with GetStandardValues, limits editing to the two listed
        /// values instead of free text.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(
                new List<bool> { true, false });
        }

        private ResourceManager GetResourceManager()
        {
            if (s_resourceManager == null)
            {
                string namespaceName = GetType().Assembly.GetName().Name;
                // The last dotted segment is kept with its leading dot; for example an assembly
                // named A.B.Core gives ".Core", so the search below looks for a resource name
                // ending in ".CoreResource.resources".
                namespaceName = namespaceName.Substring( namespaceName.LastIndexOf( '.' ) );

                string resourceFileName = namespaceName + "Resource";

                string[] resourceFileNames = GetType().Assembly.GetManifestResourceNames();
                string resourceFile = resourceFileNames.FirstOrDefault( n => n.EndsWith( resourceFileName + ".resources" ) );

                if ( resourceFile != null )
                {
                    // ResourceManager expects the base name without the ".resources" extension, so
                    // that ending is cut off here.
                    resourceFile =
                        resourceFile.Substring( 0,
                        resourceFile.IndexOf( ".resources" ) );
                }

                s_resourceManager =
                    new ResourceManager(
                        resourceFile,
                    GetType().Assembly );
            }
            return s_resourceManager;
        }

        /// <summary>
        /// Resource keys used for true and false; subclasses override both to change the wording
        /// while sharing the same lookup and cached resources.
        /// </summary>
        public virtual string TrueString { get { return "Bool.Enabled"; } }
        public virtual string FalseString { get { return "Bool.Disabled"; } }

        private string GetLookupString(bool b)
        {
            string strResource = b.ToString();
            if ( b )
            {
                strResource = TrueString;
            }
            else
            {
                strResource = FalseString;
            }
            return strResource;
        }
    }

    public class BooleanYesNoTypeConverter : BooleanTypeConverter
    {
        public override string TrueString { get { return "Bool.Yes"; } }
        public override string FalseString { get { return "Bool.No"; } }
    }

    public class BooleanOnOffTypeConverter : BooleanTypeConverter
    {
        public override string TrueString { get { return "Bool.On"; } }
        public override string FalseString { get { return "Bool.Off"; } }
    }

    public class BooleanEnabledDisabledTypeConverter : BooleanTypeConverter
    {
    }
}
