/*
 * Base class for property attributes that check a candidate value and report a message and a
 * notification type. The static helpers find the validator for a named property with a two-step
 * lookup. They first search the attributes declared on the component's property, inherited ones
 * included, and then, only if none is found, the attributes the component supplies at run time
 * through IDynamicAttributes. In both steps the first match wins. ValidateProperty runs the
 * validator it finds, and HasValidator only reports whether one exists.
 */
using System;
using System.Collections.Generic;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public abstract class ValidatorAttribute : Attribute, IValidatorAttribute
    {
        /// <summary>
        /// Set by subclasses; exposed read-only through NotificationType.
        /// </summary>
        protected ValidatorNotificationType notificationType;

        #region IValidatorAttribute Members        
        /// <summary>
        /// Implementations return false and fill message to reject the value.
        /// </summary>
        public abstract bool Validate(object value, out string message);
        #endregion

        #region Properties
        public static Type TypeOf
        {
            get { return typeof(ValidatorAttribute); }
        }

        public ValidatorNotificationType NotificationType
        {
            get { return this.notificationType; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Looks up the validator in the order above and returns its verdict. With no validator the
        /// value passes, the message is empty and the notification type is ExceptionBox.
        /// </summary>
        public static bool ValidateProperty(object component, string propertyName, object value, out string message, out ValidatorNotificationType outNotifyType)
        {
            // Grab the IValidatorAttribute
            IValidatorAttribute validateAttribute = null;

            // Check the Native Properties First
            System.Reflection.PropertyInfo propertyInfo = component.GetType().GetProperty(propertyName);
            if (propertyInfo != null)
            {
                // Only attributes assignable to IValidatorAttribute are returned, and inherit is
                // set to true.
                object[] attribList = propertyInfo.GetCustomAttributes(typeof(IValidatorAttribute), true);
                if ((attribList != null) && (attribList.Length > 0))
                {
                    foreach (Attribute attrib in attribList)
                    {
                        if (attrib is IValidatorAttribute)
                        {
                            validateAttribute = (IValidatorAttribute)attrib;
                            break;
                        }
                    }
                }
            }

            // If native attributes didn't work, and the component contains attributes, try it out know...
            if ((validateAttribute == null) && (component is IDynamicAttributes))
            {
                IDynamicAttributes dynamicAttribs = (IDynamicAttributes)component;

                // Reached only when the declared property has no validator or does not exist, so
                // dynamic attributes never override a declared one.
                List<Attribute> attribList = dynamicAttribs.GetAttributes(propertyName);

                foreach (Attribute attrib in attribList)
                {
                    if (attrib is IValidatorAttribute)
                    {
                        validateAttribute = (IValidatorAttribute)attrib;
                        break;
                    }
                }
            }

            // Now do the real validation work
            if (validateAttribute != null)
            {
                // The validator's notification type is reported whether or not validation passes.
                outNotifyType = validateAttribute.NotificationType;
                return validateAttribute.Validate(value, out message);
            }

            // No ValidatorAttribute found, return success
            message = string.Empty;
            outNotifyType = ValidatorNotificationType.ExceptionBox;
            return true;
        }

        /// <summary>
        /// Repeats the lookup in ValidateProperty step for step, so a change to one lookup has to
        /// be made in the other as well.
        /// </summary>
        public static bool HasValidator(object component, string propertyName)
        {
            // Grab the IValidatorAttribute
            IValidatorAttribute validateAttribute = null;

            // Check the Native Properties First
            System.Reflection.PropertyInfo propertyInfo = component.GetType().GetProperty(propertyName);
            if (propertyInfo != null)
            {
                object[] attribList = propertyInfo.GetCustomAttributes(typeof(IValidatorAttribute), true);
                if ((attribList != null) && (attribList.Length > 0))
                {
                    foreach (Attribute attrib in attribList)
                    {
                        if (attrib is IValidatorAttribute)
                        {
                            validateAttribute = (IValidatorAttribute)attrib;
                            break;
                        }
                    }
                }
            }

            // If native attributes didn't work, and the component contains attributes, try it out know...
            if ((validateAttribute == null) && (component is IDynamicAttributes))
            {
                IDynamicAttributes dynamicAttribs = (IDynamicAttributes)component;

                List<Attribute> attribList = dynamicAttribs.GetAttributes(propertyName);

                foreach (Attribute attrib in attribList)
                {
                    if (attrib is IValidatorAttribute)
                    {
                        validateAttribute = (IValidatorAttribute)attrib;
                        break;
                    }
                }
            }

            return !(validateAttribute == null);
        }

        /// <summary>
        /// Convenience overload that discards the notification type.
        /// </summary>
        public static bool ValidateProperty(object component, string propertyName, object value, out string message)
        {
            ValidatorNotificationType validationType;
            return ValidateProperty(component, propertyName, value, out message, out validationType);
        }

        public static bool ValidateProperty(object component, string propertyName, object value)
        {
            string message;
            ValidatorNotificationType validationType;
            return ValidateProperty(component, propertyName, value, out message, out validationType);
        }
        #endregion
    }
}
