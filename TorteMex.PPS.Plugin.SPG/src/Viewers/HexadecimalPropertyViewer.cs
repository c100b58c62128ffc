/*
 * Formats an integer property value as uppercase hexadecimal text for display, optionally prefixed
 * with "0x". The static ToHex overloads chain down to the digit-count form, and GetDigits turns a
 * number into an even padding width. GenerateDisplayString pads each value to the width of
 * MaximumValue rather than its own width, so values of one property line up.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
  /// <summary>
  /// Represents a viewer created to view hexadecimal entries.
  /// </summary>
  public class HexadecimalPropertyViewer : TextPropertyViewer, IHexadecimalPropertyViewer
  {
    protected const int BASE = 16;
    private const string PREFIX = "0x";
    private int m_maximumValue;
    private bool m_showPrefix = true;

    #region Public Constructor
    /// <summary>
    /// Create a new instance of a HexadecimalPropertyViewer.
    /// </summary>
    public HexadecimalPropertyViewer()
    {
    }
    #endregion

    #region IHexadecimalPropertyViewer Members

    public int MaximumValue
    {
      get
      {
        return m_maximumValue;
      }
      set
      {
        m_maximumValue = value;
      }
    }

    public bool ShowPrefix
    {
      get
      {
        return m_showPrefix;
      }

      set
      {
        m_showPrefix = value;
      }
    }

    #endregion

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Dealing with an int")]
    public static int GetDigits(int number)
    {
      // Rounds up to an even count so the width covers whole bytes. For example, 0x1FF gives
      // "1FF", three digits, which becomes 4.
      var digits = ToHex(number).Length;
      if (digits % 2 == 1)
      {
        digits++;
      }
      return digits;
    }

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "0", Justification = "Dealing with an int")]
    public static string ToHex(int number)
    {
      return ToHex(number, false);
    }

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "0", Justification = "Dealing with an int")]
    public static string ToHex(int number, bool paddZeros)
    {
      // A width of zero makes PadLeft add nothing.
      var digits = 0;
      if(paddZeros)
      {
        digits = GetDigits(number);
      }
      return HexadecimalPropertyViewer.ToHex(number, digits);
    }

    public static string ToHex(int number, int digits)
    {

      // PadLeft never truncates, so a value wider than digits keeps all its digits.
      return Convert.ToString(number, HexadecimalPropertyViewer.BASE).ToUpper().PadLeft(digits, '0');
    }

    /// <summary>
    /// Hexadecimal prefix (i.e. 0x).
    /// </summary>
    public static string Prefix
    {
      get
      {
        return PREFIX;
      }
    }

    #region Overridden Methods
    /// <summary>
    /// Generates the display string.
    /// </summary>
    protected override string GenerateDisplayString()
    {
      string result = null;

      //Get the object value.  This should be an integer.
      object obj = Value.GetValue();

      if (obj != null)
      {
        //cast as integer
        int val = (int)obj;

        // With MaximumValue 255 and value 10, the width is 2 and the text is "0A". A MaximumValue
        // of 0 still gives width 2, because "0" is one digit.
        result = ToHex(val, GetDigits(m_maximumValue));
        if (ShowPrefix)
        {
          result = PREFIX + result;
        }
      }

      // A null value displays as an empty string, without the prefix.
      return result ?? string.Empty;
    }
    #endregion
  }
}
