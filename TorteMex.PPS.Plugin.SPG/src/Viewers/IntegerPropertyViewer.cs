using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
  /// <summary>
  /// Shows an integer value padded with leading zeros to Digits places.
  /// </summary>
  public class IntegerPropertyViewer : TextPropertyViewer, IIntegerPropertyViewer
  {
    private int m_digits = 1;

    public IntegerPropertyViewer()
    {
    }

    public int Digits
    {
      get { return m_digits; }
      set { m_digits = value; }
    }

    protected override string GenerateDisplayString()
    {
      object value = Value.GetValue();
      // A null value is shown as an empty string; for example, 7 with 3 digits shows "007".
      return value == null ? string.Empty : Convert.ToInt64(value).ToString(new string('0', Math.Max(1, m_digits)));
    }
  }
}
