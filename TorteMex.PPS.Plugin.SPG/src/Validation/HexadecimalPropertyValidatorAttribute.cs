namespace TorteMex.PPS.Plugin.SPG.Validation
{
  using System;
  using TorteMex.PPS.Core.Contracts;
  using TorteMex.PPS.Plugin.SPG.Viewers;
  using TorteMex.PPS.SPG.Core;

  /// <summary>
  /// Represents a hexadecimal property validator.
  /// </summary>
  public class HexadecimalPropertyValidatorAttribute : PropertyValidatorAttribute, IHexadecimalPropertyValidatorAttribute
  {
    private int m_minimumValue;
    private int m_maximumValue;

    public HexadecimalPropertyValidatorAttribute()
      : this(0, int.MaxValue)
    {
    }

    /// <summary>
    /// Creates a new instance of a HexadecimalPropertyValidatorAttribute.
    /// </summary>
    /// <param name="minimumValue">Minimum range value</param>
    /// <param name="maximumValue">Maximum range value</param>
    public HexadecimalPropertyValidatorAttribute(int minimumValue, int maximumValue)
      : this(minimumValue, maximumValue, true)
    {
    }

    private bool m_showPrefix = true;

    /// <summary>
    /// Create a hexadecimal property attribute.
    /// </summary>
    /// <param name="minimumValue">Minimum value.</param>
    /// <param name="maximumValue">Maximum value.</param>
    /// <param name="showPrefix">True to show prefix, 0x, false otherwise.</param>
    public HexadecimalPropertyValidatorAttribute(int minimumValue, int maximumValue, bool showPrefix)
    {
      this.m_minimumValue = minimumValue;
      this.m_maximumValue = maximumValue;
      m_showPrefix = showPrefix;
    }
    #region IHexidecimalPropertyValidatorAttribute Members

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

    public int MinimumValue
    {
      get
      {
        return m_minimumValue;
      }
      set
      {
        m_minimumValue = value;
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

    #region Public Override Methods
    /// <summary>
    /// Validate integer.
    /// </summary>
    /// <returns>True if valid, false otherwise.</returns>
    public override bool Validate(object value, out Exception ex, params object[] args)
    {
      ex = null;
      var number = 0;
      if (!int.TryParse(value.ToString(), out number))
      {
        var inner = new Exception(this.GenerateValueRangeMessage());
        ex = new FormatException(SPGResource.InvalidFormat, inner);
      }
      else if (number < m_minimumValue || number > m_maximumValue)
      {
        var inner = new Exception(this.GenerateValueRangeMessage());
        ex = new ArgumentOutOfRangeException(SPGResource.OutOfRange, inner);
      }
      return ex == null;
    }

    /// <summary>
    /// Generates value range string message.
    /// </summary>
    /// <returns>Generate range format.</returns>
    /// <remarks>
    /// The value range format is defined in SPG.Core's SPGResource.resx.
    /// </remarks>
    private string GenerateValueRangeMessage()
    {
      return string.Format(SPGResource.ValueBetweenTwo, 
                           HexadecimalPropertyViewer.ToHex(m_minimumValue, 
                                                           HexadecimalPropertyViewer.GetDigits(m_maximumValue)),
                           HexadecimalPropertyViewer.ToHex(m_maximumValue, 
                                                           true));
    }
    #endregion
  }
}
