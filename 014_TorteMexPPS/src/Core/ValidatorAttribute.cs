using System;
using System.Reflection;
using System.Collections.Generic;

using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
  /// <summary>
  /// Summary description for ValidatorAttribute.
  /// </summary>
  public abstract class ValidatorAttribute : Attribute, IValidatorAttribute
  {

    /// <summary>
    /// static type of this object
    /// </summary>
    public static Type TypeOf
    {
      get
      {
        return typeof(ValidatorAttribute);
      }//get
    }//static Type TypeOf

    /// <summary>
    /// the notification type of this validator attribute
    /// </summary>
    protected ValidatorNotificationType notificationType;

    /// <summary>
    /// Pure-virtual definition of a Validate call
    /// </summary>
    /// <param name="value"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public abstract bool Validate( object value, out string message );


    /// <summary>
    /// gets the notification type
    /// </summary>
    public ValidatorNotificationType NotificationType
    {
      get
      {
        return notificationType;
      }//get
    }//ValidatorNotificationType NotificationType


    /// <summary>
    /// locates the validator by name for a give if the object is a component
    /// and validates the property
    /// </summary>
    /// <param name="component"></param>
    /// <param name="propertyName"></param>
    /// <param name="value"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public static bool ValidateProperty( object component, string propertyName, 
        object value, out string message, out ValidatorNotificationType outNotifyType )
    {
      // The component must not be null, because GetType is called on it before any check.
      bool ret = true;

      IValidatorAttribute validatorAttr = null;

      // locate the property
      PropertyInfo pInfo = component.GetType().GetProperty( propertyName );

      // GetProperty returns null when the component has no public property of this name. The
      // dynamic attributes below can still supply a validator in that case.
      if ( pInfo != null )
      {
        // locate the validator attributes associated with this property
        object[] attrs = pInfo.GetCustomAttributes( typeof(IValidatorAttribute), true );

        if ( attrs != null && attrs.Length > 0 )
        {
          // Only the first validator found is used; any further validator attributes on the same
          // property are ignored.
          foreach ( Attribute attr in attrs )
          {
            if ( attr is IValidatorAttribute )
            {
              validatorAttr = (IValidatorAttribute)attr;
              break;
            }//if validator
          }//if loop thru each attr
        }//if attrs not null and non-empty
      }//if pInfo != null

      // no validator attr found yet?  check to see if object supports the DynamicAttributes concept
      if ( validatorAttr == null )
      {
        // Dynamic attributes are consulted only when reflection found nothing, so a declared
        // attribute always takes precedence over one supplied at run time.
        if ( component is IDynamicAttributes )
        {
          IDynamicAttributes dynAttrObj = (IDynamicAttributes)component;
          List<Attribute> attrs = dynAttrObj.GetAttributes( propertyName );

          foreach( Attribute attr in attrs )
          {
            if ( attr is IValidatorAttribute )
            {
              validatorAttr = (IValidatorAttribute)attr;
              break;
            }//if validator
          }//foreach attr
        }//if IDynmaicAttributes
      }//if !found yet

      // did we find a match for validator attr?
      if ( validatorAttr != null )
      {
        // get the notification type
        outNotifyType = validatorAttr.NotificationType;

        // validate the value with the validator attribute
        ret = validatorAttr.Validate( value, out message );
      }//if validatorAttr
      else
      {
        // no match, return true
        ret = true;
        // A property without a validator counts as valid, with an empty message, and the caller is
        // told of the change.
        message = string.Empty;
        outNotifyType = ValidatorNotificationType.NOTIFY_CALLER_OF_CHANGE;
      }//else (no validatorAttr)

      return ret;
    }//static bool ValidateProperty()


    /// <summary>
    /// Locates the validator by property name and determines if it is present
    /// </summary>
    /// <param name="component"></param>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    public static bool HasValidator( object component, string propertyName )
    {
      // Same lookup order as ValidateProperty: reflected attributes first, then
      // IDynamicAttributes. Keep the two in step, or ValidationTypeConverter will disagree with
      // the validator that is actually run.
      IValidatorAttribute validatorAttr = null;

      // locate the property
      PropertyInfo pInfo = component.GetType().GetProperty( propertyName );

      if ( pInfo != null )
      {
        // locate the validator attributes associated with this property
        object[] attrs = pInfo.GetCustomAttributes( typeof(IValidatorAttribute), true );

        if ( attrs != null && attrs.Length > 0 )
        {
          foreach ( Attribute attr in attrs )
          {
            if ( attr is IValidatorAttribute )
            {
              validatorAttr = (IValidatorAttribute)attr;
              break;
            }//if validator
          }//if loop thru each attr
        }//if attrs not null and non-empty
      }//if pInfo != null

      // no validator attr found yet?  check to see if object supports the DynamicAttributes concept
      if ( validatorAttr == null )
      {
        if ( component is IDynamicAttributes )
        {
          IDynamicAttributes dynAttrObj = (IDynamicAttributes)component;
          List<Attribute> attrs = dynAttrObj.GetAttributes( propertyName );

          foreach( Attribute attr in attrs )
          {
            if ( attr is IValidatorAttribute )
            {
              validatorAttr = (IValidatorAttribute)attr;
              break;
            }//if validator
          }//foreach attr
        }//if IDynmaicAttributes
      }//if !found yet

      // did we find a match for validator attr?
      return ( validatorAttr != null ? true : false );
    }//static bool HasValidator()


    /// <summary>
    /// Convenience overloads that discard the notification type, and the message as well in the
    /// last one.
    /// </summary>
    public static bool ValidateProperty( object component, string propertyName, 
        object value, out string message )
    {
      ValidatorNotificationType outNotifyType;
      return ValidateProperty( component, propertyName, value, out message, out outNotifyType );
    }//static bool ValidateProperty()

    public static bool ValidateProperty( object component, string propertyName, 
        object value )
    {
      string message;
      ValidatorNotificationType outNotifyType;
      return ValidateProperty( component, propertyName, value, out message, out outNotifyType );
    }//static bool ValidateProperty()
  }//public abstract class ValidatorAttribute
}
