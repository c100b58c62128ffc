using System.Windows.Forms;
namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  /// <summary>
  /// Represents an in place long control.
  /// </summary>
  public class InPlaceLongControl : InPlaceNumberControl<long>
  {
    /// <summary>
    /// Setting full long bounds here derives the allowed sign and digit counts before any caller
    /// narrows them.
    /// </summary>
    public InPlaceLongControl()
    {
      // The minimum must be set so that '-' becomes an allowed character.
      MinimumValue = long.MinValue;
      MaximumValue = long.MaxValue;
      // Zero places strips the decimal separator, so only whole numbers can be typed.
      MaxDecimalPlaces = 0;
    }

    #region Public Properties

    /// <summary>
    /// Gets and sets the minimum value allowed.
    /// </summary>
    public long MinimumValue
    {
      get
      {
        return MinValue;
      }
      set
      {
        MinValue = value;
      }
    }

    /// <summary>
    /// Gets and sets the maximum value allowed.
    /// </summary>
    public long MaximumValue
    {
      get
      {
        return MaxValue;
      }
      set
      {
        MaxValue = value;
      }
    }

    #endregion
  }
}
