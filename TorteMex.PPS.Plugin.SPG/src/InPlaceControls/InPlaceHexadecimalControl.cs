using System;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  /// <summary>
  /// Represents an in place hexadecimal control: an optional "0x" prefix and at most as many hex
  /// digits as the maximum value has.
  /// </summary>
  public class InPlaceHexadecimalControl : InPlaceTextBoxControl
  {
    private int m_minimumValue;
    private int m_maximumValue = int.MaxValue;

    public InPlaceHexadecimalControl()
      : base(false)
    {
    }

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

    protected override bool IsAllowed(string value)
    {
      string digits = StripPrefix(value);
      if (digits.Length > HexadecimalPropertyViewer.GetDigits(m_maximumValue))
      {
        return false;
      }
      foreach (char c in digits)
      {
        if (SPGResource.NumericPlusUpperLowerCaseABCDEF.IndexOf(c) == -1)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// The property's converter reads hexadecimal only with the prefix, so it is added before the
    /// value is committed.
    /// </summary>
    public override PropertyValue.ValueValidationResult CommitChanges(bool final)
    {
      string digits = StripPrefix(Text);
      if (digits.Length > 0 && digits.Length == Text.Length)
      {
        Text = HexadecimalPropertyViewer.Prefix + digits;
      }
      return base.CommitChanges(final);
    }

    private static string StripPrefix(string value)
    {
      string prefix = HexadecimalPropertyViewer.Prefix;
      if (value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
      {
        return value.Substring(prefix.Length);
      }
      // A partly typed prefix ("0" then "x") is allowed while typing.
      return prefix.StartsWith(value, StringComparison.OrdinalIgnoreCase) ? string.Empty : value;
    }
  }
}
