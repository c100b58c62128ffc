namespace TorteMex.PPS.Plugin.SPG.Validation
{
  using System;
  using TorteMex.PPS.Core.Contracts;
  using TorteMex.PPS.SPG.Core;

  /// <summary>
  /// Validates an integer property against an inclusive range; Digits is the number of digits the
  /// integer viewer shows (padded with leading zeros).
  /// </summary>
  public class IntegerPropertyValidatorAttribute : PropertyValidatorAttribute, IIntegerPropertyValidatorAttribute
  {
    private int m_minimumValue;
    private int m_maximumValue;
    private int m_digits;

    public IntegerPropertyValidatorAttribute()
      : this(int.MinValue, int.MaxValue)
    {
    }

    public IntegerPropertyValidatorAttribute(int minimumValue, int maximumValue)
      : this(minimumValue, maximumValue, 1)
    {
    }

    public IntegerPropertyValidatorAttribute(int minimumValue, int maximumValue, int digits)
    {
      m_minimumValue = minimumValue;
      m_maximumValue = maximumValue;
      m_digits = digits;
    }

    #region IIntegerPropertyValidatorAttribute Members

    public int MinimumValue
    {
      get { return m_minimumValue; }
      set { m_minimumValue = value; }
    }

    public int MaximumValue
    {
      get { return m_maximumValue; }
      set { m_maximumValue = value; }
    }

    public int Digits
    {
      get { return m_digits; }
      set { m_digits = value; }
    }

    #endregion

    #region Public Override Methods
    public override bool Validate(object value, out Exception ex, params object[] args)
    {
      ex = null;
      int number;
      // A value whose text is not an integer is a format error; one outside the range is out of range.
      if (value == null || !int.TryParse(value.ToString(), out number))
      {
        ex = new FormatException(SPGResource.InvalidFormat, new Exception(GenerateValueRangeMessage()));
      }
      else if (number < m_minimumValue || number > m_maximumValue)
      {
        ex = new ToolTipException(SPGResource.OutOfRange, GenerateValueRangeMessage(), new ArgumentOutOfRangeException());
      }
      return ex == null;
    }
    #endregion

    private string GenerateValueRangeMessage()
    {
      return string.Format(SPGResource.ValueBetweenTwo, FormatValue(m_minimumValue), FormatValue(m_maximumValue));
    }

    private string FormatValue(int value)
    {
      return value.ToString(new string('0', Math.Max(1, m_digits)));
    }
  }
}
