using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
  /// <summary>
  /// Represents a viewer created to view decimal (floating point) values.
  /// </summary>
  public class DecimalPropertyViewer : TextPropertyViewer, IDecimalPropertyViewer
  {
    /// <summary>
    /// -1 means no fixed precision, and the value is shown with default double formatting.
    /// </summary>
    private int m_precision = -1;

    #region Public Constructor
    /// <summary>
    /// Create a new instance of a DecimalPropertyViewer.
    /// </summary>
    public DecimalPropertyViewer()
    {
    }
    #endregion

    #region Public Properties
    public int Precision
    {
      get
      {
        return m_precision;
      }

      set
      {
        m_precision = value;
      }
    }
    #endregion

    #region Overridden Methods
    /// <summary>
    /// Generates the display string.
    /// </summary>
    protected override string GenerateDisplayString()
    {
      string result = null;

      //Get the object value.  This should be a double.
      object obj = Value.GetValue();

      // A null value displays as an empty string.
      if (obj != null)
      {
        //cast as double
        double val = (double)obj;

        //if no precision defined, simply return entire string
        if (m_precision == -1)
        {
          result = val.ToString();
        }
        //otherwise, return with proper formatting
        else
        {
          // -1 is the only sentinel. For example, precision 3 uses format "0.000", so 1.5 shows as
          // "1.500". Precision 0 gives "0.", and a value below -1 makes new string throw.
          result = val.ToString("0." + new string('0', m_precision));
        }
      }

      return result ?? string.Empty;
    }
    #endregion
  }
}
