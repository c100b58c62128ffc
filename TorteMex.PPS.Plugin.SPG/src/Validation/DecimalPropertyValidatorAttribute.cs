/*
 * Checks that a property value reads as a number in the current culture and lies within an
 * inclusive range, and reports a failure as an exception whose text names that range. Validate
 * yields either a FormatException, with the range text in its inner exception, or a
 * ToolTipException that carries the range text. Both build that text through
 * GenerateValueRangeMessage, which writes each bound with FormatValue at the configured precision.
 */
namespace TorteMex.PPS.Plugin.SPG.Validation
{
  using System;
  using System.Globalization;
  using TorteMex.PPS.Core.Contracts;
  using TorteMex.PPS.SPG.Core;

  /// <summary>
  /// Validates a floating point property against an inclusive range; Precision is the number of
  /// decimal places the decimal editor lets the user type and the viewer shows.
  /// </summary>
  public class DecimalPropertyValidatorAttribute : PropertyValidatorAttribute, IDecimalPropertyValidatorAttribute
  {
    private double m_minimumValue;
    private double m_maximumValue;
    /// <summary>
    /// Defaults to 2 through the two-argument constructor, and also decides how the bounds are
    /// written in error messages.
    /// </summary>
    private int m_precision;

    public DecimalPropertyValidatorAttribute(double minimumValue, double maximumValue)
      : this(minimumValue, maximumValue, 2)
    {
    }

    public DecimalPropertyValidatorAttribute(double minimumValue, double maximumValue, int precision)
    {
      m_minimumValue = minimumValue;
      m_maximumValue = maximumValue;
      m_precision = precision;
    }

    #region IDecimalPropertyValidatorAttribute Members

    public double MinimumValue
    {
      get { return m_minimumValue; }
      set { m_minimumValue = value; }
    }

    public double MaximumValue
    {
      get { return m_maximumValue; }
      set { m_maximumValue = value; }
    }

    public int Precision
    {
      get { return m_precision; }
      set { m_precision = value; }
    }

    #endregion

    #region Public Override Methods
    public override bool Validate(object value, out Exception ex, params object[] args)
    {
      ex = null;
      double number;
      // The value becomes text and is parsed back with the current culture on both sides, so a
      // double and a typed string are handled alike. A null value fails the same way as text that
      // does not parse.
      if (value == null || !double.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
      {
        ex = new FormatException(SPGResource.InvalidFormat, new Exception(GenerateValueRangeMessage()));
      }
      else if (number < m_minimumValue || number > m_maximumValue)
      {
        // Both bounds are inclusive: with a range of 0 to 100, the value 100 passes and 100.5 ends
        // up here.
        ex = new ToolTipException(SPGResource.OutOfRange, GenerateValueRangeMessage(), new ArgumentOutOfRangeException());
      }
      return ex == null;
    }
    #endregion

    private string GenerateValueRangeMessage()
    {
      return string.Format(SPGResource.ValueBetweenTwo, FormatValue(m_minimumValue), FormatValue(m_maximumValue));
    }

    private string FormatValue(double value)
    {
      // A positive precision appends that many zeros to the resource prefix, so 3 gives three
      // fixed decimals. Zero or less falls back to the whole-number format "0".
      return m_precision > 0 ? value.ToString(SPGResource.ZeroPoint + new string('0', m_precision)) : value.ToString("0");
    }
  }
}
