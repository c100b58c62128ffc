namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  using System;

  /// <summary>
  /// Indicates the type of input to be accepted by the TextBoxEx control.
  /// </summary>
  public enum TextBoxExType
  {
    /// <summary>
    /// Selects integer-only input; Decimal also accepts a fractional part.
    /// </summary>
    Integer,
    Decimal
  }
}
