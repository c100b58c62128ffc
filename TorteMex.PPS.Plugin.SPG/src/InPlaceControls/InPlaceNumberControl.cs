using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using TorteMex.PPS.SPG.Core;
using TorteMex.PPS.Utility;
namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  /// <summary>
  /// Represents the base class for in place number controls.
  /// </summary>
  /// <typeparam name="T">Type of number.</typeparam>
  public abstract class InPlaceNumberControl<T> : InPlaceTextBoxControl
  {
    /// <summary>
    /// Storage associated with the MinValue property.
    /// </summary>
    private T m_min;

    /// <summary>
    /// Storage associated with the MaxValue property.
    /// </summary>
    private T m_max;

    /// <summary>
    /// Flag to indicate whether negative numbers should be allowed.
    /// </summary>
    private bool m_allowNegative;

    /// <summary>
    /// Max number of positive integers.
    /// </summary>
    private int m_maxPosInt;

    /// <summary>
    /// Max number of negative integers.
    /// </summary>
    private int m_maxNegInt;

    /// <summary>
    /// Max number of decimals.
    /// </summary>
    private int m_maxDecimal;

    /// <summary>
    /// Characters allowed (same for int and float).
    /// </summary>
    private string m_allowedChars = SPGResource.Numeric;

    /// <summary>
    /// Show all decimal places, default true.
    /// </summary>
    private bool m_showAllDecimalPlaces = true;

    /// <summary>
    /// Number input is never masked as a password.
    /// </summary>
    public InPlaceNumberControl()
      : base(false)
    {
    }

    #region Protected Methods

    /// <summary>
    /// Gets and sets the minimum value allowed.
    /// </summary>
    protected T MinValue
    {
      get
      {
        return m_min;
      }
      set
      {
        //store away value
        m_min = value;

        //convert to string
        string minStr = m_min.ToString();

        //get the first part of the value
        string minIntPart = GetIntPart(minStr);

        //determine if minimum value allows for a negative value
        m_allowNegative = minIntPart.Contains(CultureHelper.NegativeSign);

        //remove possible negative signs from allowed characters
        m_allowedChars = m_allowedChars.Replace(CultureHelper.NegativeSign, string.Empty);

        //add in negative sign (possibly on again or off again)
        if (m_allowNegative)
        {
          // The sign is added only when the minimum's integer part contains one. For example,
          // MinValue -5 allows '-', while MinValue 0 removes it.
          m_allowedChars += CultureHelper.NegativeSign;
        }

        //store number of characters allowed in the integral part
        //including the negative sign (if allowed)
        m_maxNegInt = minIntPart.Length;
      }
    }

    /// <summary>
    /// Gets and sets the maximum value allowed.
    /// </summary>
    protected T MaxValue
    {
      get
      {
        return m_max;
      }
      set
      {
        //store away value
        m_max = value;

        //convert to string
        string maxStr = m_max.ToString();

        //get the first part of the value
        string maxIntPart = GetIntPart(maxStr);

        //store number of characters allowed in the integral part
        m_maxPosInt = maxIntPart.Length;
      }
    }

    /// <summary>
    /// Gets and sets the maximum number of decimal places as defined
    /// in the validation attribute. If no decimal places are allowed (i.e. it is an integer)
    /// set to 0.
    /// </summary>
    protected int MaxDecimalPlaces
    {
      get
      {
        return m_maxDecimal;
      }
      set
      {
        //store away
        m_maxDecimal = value;

        //remove possible decimal separator signs from allowed characters
        m_allowedChars = m_allowedChars.Replace(CultureHelper.DecimalSeparator, string.Empty);

        //add in decimal separator if needed (possibly on again or off again)
        if (m_maxDecimal != 0)
        {
          // An integer control (0 places) loses the decimal separator from its allowed characters.
          // Setting this again is idempotent because the separator is stripped first.
          m_allowedChars += CultureHelper.DecimalSeparator;
        }
      }
    }

    /// <summary>
    /// Gets and sets whether all decimal places are shown.
    /// </summary>
    protected bool ShowAllDecimalPlaces
    {
      get
      {
        return m_showAllDecimalPlaces;
      }
      set
      {
        m_showAllDecimalPlaces = value;
      }
    }
    #endregion

    #region InPlaceTextBoxControl Overrides

    /// <summary>
    /// Performs validation of this input.
    /// </summary>
    /// <param name="value">Input value.</param>
    /// <returns>True if valid, false otherwise.</returns>
    protected override bool IsAllowed(string value)
    {
      bool allowed = true;

      //make sure all allowed chars are correct
      foreach (char valueChar in value)
      {
        if (!m_allowedChars.Contains(valueChar.ToString()))
        {
          allowed = false;
          // A single disallowed character rejects the whole text, including an empty culture sign
          // that MinValue never added.
          break;
        }
      }

      //if it passed the allowed characters check,
      if (allowed)
      {
        //but there are more negative signs than allowed,
        if (value.IndexOf(CultureHelper.NegativeSign) != value.LastIndexOf(CultureHelper.NegativeSign))
        {
          allowed = false;
        }
      }

      //if it passed the allowed characters check,
      //determine if negative signs would be allowed
      if (allowed)
      {
        int negIdx = value.IndexOf(CultureHelper.NegativeSign);

        //if in the middle of the string
        if (negIdx > 0)
        {
          // A sign anywhere but the first position is rejected, so "1-2" fails.
          allowed = false;
        }

        //if it is allowed, but minimum value is positive
        //if in the initial part of the string
        else if (negIdx == 0 && !m_allowNegative)
        {
          allowed = false;
        }
      }

      //if it passed the allowed characters check,
      //but there are more decimals than allowed,
      if (allowed)
      {
        //but there are more decimals than allowed,
        if (value.IndexOf(CultureHelper.DecimalSeparator) != value.LastIndexOf(CultureHelper.DecimalSeparator))
        {
          allowed = false;
        }
      }

      //if it passed the allowed characters check,
      //determine if the value allows too many digits in the integer part (max negative allowed)
      if (allowed)
      {
        // GetIntPart drops leading zeros and doubles a leading sign, so lengths are compared the
        // same way as the limits computed from MinValue and MaxValue.
        string intPart = GetIntPart(value);

        //if it starts with the negative sign, then check exactly against max allowed
        if (intPart.StartsWith(CultureHelper.NegativeSign))
        {
          if (intPart.Length > m_maxNegInt)
          {
            allowed = false;
          }
        }

        //otherwise use the max positive length
        else
          if (intPart.Length > m_maxPosInt)
        {
          // The length limit allows digit counts, not values. With MaxValue 255, "999" passes here
          // and only the range validator rejects it.
          allowed = false;
        }


        //if it passed the allowed characters test, ascertain if
        if (allowed)
        {
          //fetch the decimal part
          string decimalPart = GetDecimalPart(value);

          //MaxDecimalPlaces = -1 to indicate trailing decimal places allowed

          //if it passed the allowed characters check,
          //determine if the value allows too many digits in the decimal part
          //*only if specific decimal length specified
          if (m_maxDecimal >= 0 && decimalPart.Length > m_maxDecimal)
          {
            // A negative m_maxDecimal disables the decimal-length check entirely.
            allowed = false;
          }
        }
      }

      //return state
      return allowed;
    }
    #endregion


    #region Protected Methods
    /// <summary>
    /// Utility function to return the number part of the string
    /// </summary>
    /// <param name="value">Value to be parsed.</param>
    /// <returns>Integer part of the string (including negative sign if applicable).</returns>
    protected string GetIntPart(string value)
    {
      //fix string to remove scientific notation
      value = Fix(value);

      // Only the first separator counts; IsAllowed has already rejected a second one.
      int idx = value.IndexOf(CultureHelper.DecimalSeparator);
      string intPart = null;

      //if decimal separator not found,
      if (idx == -1)
      {
        //fetch entire string
        intPart = value;
      }
      else
      {
        // For "-12.5" this yields "-12".
        intPart = value.Substring(0, idx);

      }

      //look for any int parts (may have negative)
      string onlyIntWithNeg = intPart;

      //parse out any left over characters
      idx = intPart.IndexOfAny(SPGResource.Numeric123456789.ToCharArray());
      // A part with only zeros or a lone sign has no 1-9 digit and is returned unchanged. For
      // example, "000" stays "000".
      if (idx != -1)
      {
        // Leading zeros and the sign are cut off. For example, "-007" becomes "7", then "--7"
        // below.
        onlyIntWithNeg = intPart.Substring(idx);


        //look for a negative sign (OK if missing)
        //if there is one, prepend an extra negative sign so we can start checking the length
        //of the string
        if (intPart.StartsWith(CultureHelper.NegativeSign))
        {
          // A sign is prepended to a string that still carries one, giving "--7". This keeps the
          // negative lengths consistent with m_maxNegInt, which is computed through this same
          // method.
          onlyIntWithNeg = CultureHelper.NegativeSign + onlyIntWithNeg;
        }
      }

      // For long.MinValue this gives "--9223372036854775808" (21 characters). For long.MaxValue it
      // gives 19 characters.
      return onlyIntWithNeg;
    }

    /// <summary>
    /// Utility function to return the decimal part of the string
    /// </summary>
    /// <param name="value">Value to be parsed.</param>
    /// <returns>Decimal part of the string (empty if not found).</returns>
    protected string GetDecimalPart(string value)
    {
      //fix string to remove scientific notation
      value = Fix(value);

      // An empty string or text with no separator yields an empty decimal part.
      int idx = value.IndexOf(CultureHelper.DecimalSeparator);
      if (idx == -1)
      {
        //no decimal point
        return "";
      }
      else
      {
        // A trailing separator, as in "12.", yields an empty decimal part and passes any limit.
        return value.Substring(idx + 1);
      }
    }

    /// <summary>
    /// Parses string for exponential E-notation and if found,
    /// pads it with zeros and returns as fully expanded number.
    /// </summary>
    /// <param name="value">Value to be parsed.</param>
    /// <returns>Adjusted string.</returns>
    protected string Fix(string value)
    {
      //format: ###E+##
      int eiPos = value.IndexOf("E" + CultureHelper.PositiveSign);

      //if eiPos is -1, then there is no positive sign
      if (eiPos != -1)
      {
        // The exponent digits start two characters after 'E', just past the sign. A non-numeric
        // exponent throws FormatException from int.Parse.
        int e = int.Parse(value.Substring(eiPos + 2));
        value = value.Substring(0, eiPos).Replace(CultureHelper.DecimalSeparator, string.Empty);
        // The zero count is derived from the exponent and the mantissa's string position.
        value += new string('0', e - eiPos + 2);
      }
      else
      {
        //format: ###E-##
        eiPos = value.IndexOf("E" + CultureHelper.NegativeSign);

        if (eiPos != -1)
        {
          int e = int.Parse(value.Substring(eiPos + 2));
          value = value.Substring(0, eiPos).Replace(CultureHelper.DecimalSeparator, string.Empty);
          // A negative exponent prepends e - 1 zeros in front of the mantissa with its separator
          // removed. An exponent of 0 makes the count -1, and new string then throws.
          value = (new string('0', e - 1)) + value;
        }
      }

      return value;
    }

    #endregion




  }
}
