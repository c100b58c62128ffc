using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class BooleanTypeConverter : TypeConverter
    {
        #region Constants

        protected const string DOT_SEPARATOR = ".";

        #endregion

        #region Member Variables

        /// <summary>
        /// Shared by every converter instance and subclass, and built on first use from the
        /// assembly of whichever converter asks first.
        /// </summary>
        private static ResourceManager s_resourceManager = null;

        #endregion

        /// <summary>
        /// Determines whether the converter can convert the type from one type to another
        /// </summary>
        /// <param name="context">Contextual information</param>
        /// <param name="destinationType">The type that you wish to convert to</param>
        /// <returns>True if you can convert the value to the destination type, false if otherwise</returns>
        public override Boolean CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            return ( destinationType == typeof( String ) );
        }

        /// <summary>
        /// Determines whether the converter can convert the type from one type to another  
        /// </summary>
        /// <param name="context">Contextual information</param>
        /// <param name="sourceType">The type that you wish to convert from</param>
        /// <returns>True if you can convert from the source type, false if otherwise</returns>
        public override Boolean CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            return ( sourceType == typeof( String ) );
        }

        /// <summary>
        /// Gets the value of an object as the destination type
        /// </summary>
        /// <param name="context">Contextual information</param>
        /// <param name="culture">Culture information, NULL if not specified</param>
        /// <param name="value">The value that you wish to convert</param>
        /// <param name="destinationType">The type that you wish to convert to. Boolean types will return string values that appear in the type.</param>
        /// <returns>The converted Value</returns>
        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            String name = null;
            if ( value != null && value is Boolean )
            {
                // get resource manager
                ResourceManager resourceManager = GetResourceManager();

                Boolean val = (Boolean)value;

                // try to lookup string from resource using value and append return value
                name = resourceManager.GetString( GetLookupString( val ) );
            }

            // Non-boolean values, and keys missing from the resources, show as an empty string
            // instead of null.
            return name ?? string.Empty;
        }

        /// <summary>
        /// Tries to convert the sting value to it's true type
        /// </summary>
        /// <param name="context">Contextual information</param>
        /// <param name="culture">Culture information, NULL if not specified</param>
        /// <param name="value">String value to be converted</param>
        /// <returns>The true type</returns>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            // Do Conversion of from string to Boolean value
            Boolean b;

            // get resources
            ResourceManager resourceManager = GetResourceManager();

            // Direct cast, so a non-string value throws InvalidCastException even though
            // CanConvertFrom allows only strings.
            string s = (string)value;

            // return true if string works
            if ( resourceManager.GetString( GetLookupString( true ) ) == s )
            {
                b = true;
            }
            // return false if string works
            else if ( resourceManager.GetString( GetLookupString( false ) ) == s )
            {
                b = false;
            }
            else
            {
                throw new ApplicationException( "Cannot find BooleanTypeConverter Resource" );
            }

            return b;
        }

        /// <summary>
        /// Specifies that the sub properties of the value collection won't be used.
        /// </summary>
        /// <param name="context">Contextual information</param>
        /// <returns>Value collection</returns>
        public override Boolean GetStandardValuesExclusive( ITypeDescriptorContext context )
        {
            // The grid offers only the two standard values and accepts no free text.
            return true;
        }

        /// <summary>
        /// Specifies that you can use the standard values
        /// </summary>
        /// <param name="context">Contextual information</param>
        /// <returns>Value collection</returns>
        public override Boolean GetStandardValuesSupported( ITypeDescriptorContext context )
        {
            return true;
        }

        /// <summary>
        /// This method gets all the standard values
        /// </summary>
        /// <param name="context">Contextual information</param>
        /// <returns>Value collection</returns>
        public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
        {
            // True is listed first, so the drop-down shows the true text above the false text.
            return new StandardValuesCollection( new List<bool> { true, false } );
        }

        private ResourceManager GetResourceManager()
        {
            // derive name spaces in this assembly
            if ( s_resourceManager == null )
            {
                // Get full namespace
                string strFullNamespace = this.GetType().Assembly.GetName().Name;

                // Append the last namespace segment and the resource suffix
                string strAccessorClassFullname = strFullNamespace +
                    strFullNamespace.Substring( strFullNamespace.LastIndexOf( '.' ) ) + "Resource";

                s_resourceManager = new ResourceManager( strAccessorClassFullname, this.GetType().Assembly );
            }

            return s_resourceManager;
        }

        /// <summary>
        /// Resource keys looked up for true and false; subclasses override them to pick other
        /// wording.
        /// </summary>
        public virtual string TrueString
        {
            get
            {
                return "Bool.Enabled";
            }
        }

        public virtual string FalseString
        {
            get 
            {
                return "Bool.Disabled";
            }
        }

        private string GetLookupString( Boolean b )
        {
            // get proper string
            string strLookup = b.ToString();
            if ( b )
            {
                strLookup = TrueString;
            }
            else
            {
                strLookup = FalseString;
            }
            
            return strLookup;
        }
    }

    public class BooleanYesNoTypeConverter : BooleanTypeConverter
    {
        public override string TrueString
        {
            get
            {
                return "Bool.Yes";
            }
        }

        public override string FalseString
        {
            get
            {
                return "Bool.No";
            }
        }
    }

    public class BooleanOnOffTypeConverter : BooleanTypeConverter
    {
        public override string TrueString
        {
            get
            {
                return "Bool.On";
            }
        }

        public override string FalseString
        {
            get
            {
                return "Bool.Off";
            }
        }
    }

    /// <summary>
    /// Adds nothing, so it uses the base Enabled/Disabled keys under its own type name.
    /// </summary>
    public class BooleanEnabledDisabledTypeConverter : BooleanTypeConverter
    {

    }
}
