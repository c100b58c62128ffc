namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  /// <summary>
  /// Represents an in place decimal (floating point) control; the bounds limit the digits that can
  /// be typed and Precision the decimal places (-1 for any number).
  /// </summary>
  public class InPlaceDecimalControl : InPlaceNumberControl<double>
  {
    public InPlaceDecimalControl()
    {
      MinimumValue = double.MinValue;
      MaximumValue = double.MaxValue;
      Precision = -1;
    }

    #region Public Properties

    public double MinimumValue
    {
      get { return MinValue; }
      set { MinValue = value; }
    }

    public double MaximumValue
    {
      get { return MaxValue; }
      set { MaxValue = value; }
    }

    public int Precision
    {
      get { return MaxDecimalPlaces; }
      set { MaxDecimalPlaces = value; }
    }

    #endregion
  }
}
