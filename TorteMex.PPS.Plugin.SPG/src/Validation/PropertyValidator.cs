using System;
using System.Collections.Generic;
using System.Reflection;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
	/// <summary>
	/// Provides validation based on properties marked with IPropertyValidatorAttribute.
	/// </summary>
	public static class PropertyValidator
	{
		/// <summary>
		/// Validates the passed value or throws an exception if the value is invalid.
		/// </summary>
		/// <param name="context">
		/// The object to test the given values.
		/// </param>
		/// <param name="propertyName">
		/// The name of the property to test.
		/// </param>
		/// <param name="value">
		/// The value to test.
		/// </param>
		public static void Validate(object context, string propertyName, object value, params object[] args)
		{
			Exception ex;
			bool valid = Validate(context, propertyName, value, out ex, args);

			// A validator may return false without supplying an exception, so a generic
			// invalid-value exception is built before throwing.
			if (valid == false)
			{
				if (ex == null)
				{
					ex = new Exception(SPGResource.InvalidValue);
				}

				throw ex;
			}
		}

    public static IPropertyValidatorAttribute GetValidatorAttribute(object context, string propertyName)
    {
      IPropertyValidatorAttribute validator = null;
      IDynamicAttributes dynamic = context as IDynamicAttributes;

      // Without dynamic attributes only public instance properties are searched; if none matches
      // the name, null is returned.
      if (dynamic == null)
      {
        PropertyInfo info = context.GetType().GetProperty(
            propertyName, BindingFlags.Instance | BindingFlags.Public);

        if (info != null)
        {
          object[] attrs = info.GetCustomAttributes(true);

          if (attrs != null)
          {
            foreach (Attribute attribute in attrs)
            {
              // Matches any attribute implementing IPropertyValidatorAttribute through any
              // interface or base class; the first match wins.
              if (IsTypeOf(attribute.GetType(), typeof(IPropertyValidatorAttribute)))
              {
                validator = (IPropertyValidatorAttribute)attribute;
                break;
              }
            }
          }
        }
      }
      else
      {
        List<Attribute> attributes = dynamic.GetAttributes(propertyName);

        foreach (Attribute attribute in attributes)
        {
          if (IsTypeOf(attribute.GetType(), typeof(IPropertyValidatorAttribute)))
          {
            validator = (IPropertyValidatorAttribute)attribute;
            break;
          }
        }
      }

      return validator;
    }

		/// <summary>
		/// Validates the passed value.
		/// </summary>
		/// <param name="context">
		/// The object to test the given values.
		/// </param>
		/// <param name="propertyName">
		/// The name of the property to test.
		/// </param>
		/// <param name="value">
		/// The value to test.
		/// </param>
		/// <param name="ex">
		/// Initialized to an exception containing information on why the value
		/// was invalid if the method returns false.  Otherwise, it is set to null.
		/// </param>
		/// <returns>
		/// True if the value is valid.
		/// </returns>
		public static bool Validate(object context, string propertyName, object value, out Exception ex, params object[] args)
		{
			return Validate(context, propertyName, value, out ex, true, args);
		}

    public static bool Validate(object context, string propertyName, object value, out Exception ex, bool errorIfNoValidatorAttribute, params object[] args)
    {
      bool valid = true;
      IPropertyValidatorAttribute validator = GetValidatorAttribute(context, propertyName);

      if (validator == null)
      {
        // By default a property without a validator is an error; passing false treats the value as
        // valid and sets ex to null.
        if (errorIfNoValidatorAttribute)
        {
          throw new InvalidOperationException(SPGResource.NoProperty + propertyName + SPGResource.OnType + context.GetType().FullName);
        }
        else
        {
          ex = null;
        }
      }
      else
      {
        valid = validator.Validate(value, out ex, args);
      }

      return valid;
    }

    /// <summary>
    /// Walks interfaces and base types recursively, so an interface inherited by another interface
    /// is still found.
    /// </summary>
    private static bool IsTypeOf(Type typeToTest, Type typeToLookFor)
    {
      bool isType = false;

      if (typeToTest == typeToLookFor)
      {
        isType = true;
      }
      else
      {
        foreach (Type type in typeToTest.GetInterfaces())
        {
          if (IsTypeOf(type, typeToLookFor))
          {
            isType = true;
            break;
          }
        }

        if (isType == false && typeToTest.BaseType != null)
        {
          isType = IsTypeOf(typeToTest.BaseType, typeToLookFor);
        }
      }

      return isType;
    }
	}
}
