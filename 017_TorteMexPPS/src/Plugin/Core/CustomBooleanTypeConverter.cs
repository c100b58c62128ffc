namespace TorteMex.PPS.Plugin.Core {
    using System.ComponentModel;
    using System.Globalization;
    using System;

    /// <summary>
    /// API to associate an alternate display value to a boolean
    /// but to send the boolean value in structures.
    /// </summary>
    public class CustomBooleanTypeConverter : TypeConverter {

        /// <summary>
        /// The display value for the true value.
        /// </summary>
        public const string TRUE_DISPLAY_VALUE = "Enabled";

        /// <summary>
        /// The display value for the false value.
        /// </summary>
        public const string FALSE_DISPLAY_VALUE = "Disabled";

        /// <summary>
        /// Overrides CanConvertTo base method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            bool retVal = false;

            // Only conversion to bool is added here; ConvertTo below, however, always produces
            // display strings.
            if (destinationType == typeof(bool)) {
                retVal = true;
            } else {
                retVal = base.CanConvertTo(context, destinationType);
            }
            return retVal;
        }

        /// <summary>
        /// Converts bool to string
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            object value, Type destinationType) {

            bool boolValue = true;

            object retVal = null;
            // A null value is shown as Disabled.
            if (value == null) {
                retVal = FALSE_DISPLAY_VALUE;
            } else if (value is bool) {
                bool inValue = (bool)value;
                // A true value is always shown as Enabled, because boolValue is fixed at true.
                if (inValue) {
                    if (inValue == boolValue) {
                        retVal = TRUE_DISPLAY_VALUE;
                    }
                } else {
                    retVal = FALSE_DISPLAY_VALUE;
                }
            }

            // A value that is neither null nor a bool returns null.
            return retVal;
        }

        /// <summary>
        /// Overrides CanConvertFrom base method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            bool retVal = false;

            if (sourceType == typeof(string)) {
                retVal = true;
            } else {
                retVal = base.CanConvertFrom(context, sourceType);
            }
            return retVal;
        }

        /// <summary>
        /// Converts string to bool
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
            object value) {

            object retVal = null;
            // The match is exact and case-sensitive, so any other text, including "enabled",
            // converts to false.
            if (Convert.ToString(value) == TRUE_DISPLAY_VALUE) {
                retVal = true;
            } else {
                // A disabled value will also be returned for invalid values
                // passed in.
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Overrides GetStandardValuesSupported base method.  
        /// Returns true for proper functionality.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            bool retVal = false;

            // Standard values are offered only when a descriptor context exists, which lets a
            // property grid show a true/false drop-down.
            if (context != null) {
                retVal = true;
            } else {
                retVal = base.GetStandardValuesSupported(context);
            }

            return retVal;
        }

        /// <summary>
        /// Overrides base method to return standard values.
        /// Returns true and false.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues
            (ITypeDescriptorContext context) {

            bool[] values = new bool[]{ true, false };
            System.ComponentModel.TypeConverter.StandardValuesCollection retVal =
                new StandardValuesCollection(values);

            return retVal;
        }
    }
}
