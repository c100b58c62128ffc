namespace TorteMex.PPS.Plugin.SPG.Validation
{
  /// <summary>
  /// Represents a validator for decimal degrees edited and shown as degrees, minutes and seconds;
  /// SecondsPrecision is the number of decimal places of the seconds (-1 for all).
  /// </summary>
  public class DegreesMinutesSecondsPropertyValidatorAttribute : DecimalPropertyValidatorAttribute
  {
    private int m_secondsPrecision;

    public DegreesMinutesSecondsPropertyValidatorAttribute(double minimumValue, double maximumValue)
      : this(minimumValue, maximumValue, -1)
    {
    }

    public DegreesMinutesSecondsPropertyValidatorAttribute(double minimumValue, double maximumValue, int secondsPrecision)
      : base(minimumValue, maximumValue)
    {
      m_secondsPrecision = secondsPrecision;
    }

    public int SecondsPrecision
    {
      get { return m_secondsPrecision; }
      set { m_secondsPrecision = value; }
    }
  }
}
