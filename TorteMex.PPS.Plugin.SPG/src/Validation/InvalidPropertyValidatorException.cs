using System;
using System.ComponentModel;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
  /// <summary>
  /// Represents an <see cref="Exception"/> that is specifically raised when a property validator
  /// was not set appropriately for a given property editor.
  /// This <see cref="Exception"/> may also be raised when a <see cref="IPropertyValidatorAttribute"/> is not set
  /// at all and is required.
  /// </summary>
  public class InvalidPropertyValidatorException : Exception
  {
    /// <summary>
    /// Create a new <see cref="InvalidPropertyValidatorException"/>.
    /// </summary>
    /// <param name="descriptor">Property descriptor.</param>
    /// <param name="expectedType">Expected validator type.</param>
    /// <param name="actualValidator">Actual validator (set NULL for none specified).</param>
    public InvalidPropertyValidatorException(PropertyDescriptor descriptor, Type expectedType, IPropertyValidatorAttribute actualValidator)
      : base(string.Format(SPGResource.RequiresValidator, 
                                          descriptor.Name,
                                          descriptor.ComponentType.FullName,
                                          expectedType.FullName,
                                          actualValidator == null ? SPGResource.NoValidatorSet :
                                                                    string.Format(SPGResource.ValidatorOfType, 
                                                                                  actualValidator.GetType().FullName)))
    {
      // The message is built in the base call before these are stored. A null descriptor or
      // expectedType throws NullReferenceException there, while a null actualValidator is reported
      // as "no validator set".
      PropertyDescriptor = descriptor;
      ExpectedType = expectedType;
      ActualValidator = actualValidator;
    }

    #region Public Properties

    /// <summary>
    /// Gets the property descriptor which raised this error.
    /// </summary>
    public PropertyDescriptor PropertyDescriptor
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the expected validator type.
    /// </summary>
    public Type ExpectedType
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the actual validator type.
    /// </summary>
    public IPropertyValidatorAttribute ActualValidator
    {
      get;
      private set;
    }

    #endregion
  }
}
