/*
 * Declares a decimal degrees validator attribute that adds no checks to
 * DecimalPropertyValidatorAttribute; its two-argument constructor only fills in a precision of 8.
 */
namespace TorteMex.PPS.Plugin.SPG.Validation
{
  /// <summary>
  /// Represents a decimal degrees property validator.
  /// </summary>
public class DecimalDegreesPropertyValidatorAttribute : DecimalPropertyValidatorAttribute
  {
    public DecimalDegreesPropertyValidatorAttribute(double minimumValue, double maximumValue)
      : this(minimumValue, maximumValue, 8)
    {
    }

    public DecimalDegreesPropertyValidatorAttribute(double minimumValue, double maximumValue, int precision) 
      : base(minimumValue, maximumValue, precision)
    {
    }
  }
}
