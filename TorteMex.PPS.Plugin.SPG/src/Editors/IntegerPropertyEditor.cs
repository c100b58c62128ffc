using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
  /// <summary>
  /// Represents the standard editor used for integer types; the range comes from the property's
  /// IntegerPropertyValidatorAttribute and limits what can be typed.
  /// </summary>
  public class IntegerPropertyEditor : PropertyEditor, IIntegerPropertyEditor
  {
    /// <summary>
    /// Reserved editor name.
    /// </summary>
    public const string EditorName = "IntegerPropertyEditor";

    public IntegerPropertyEditor(PropertyGrid propertyEditor)
      : base(propertyEditor, typeof(InPlaceLongControl))
    {
    }

    #region IIntegerPropertyEditor Members

    public int MinimumValue
    {
      get
      {
        CreateControl();
        return (int)((InPlaceLongControl)mInPlaceCtrl).MinimumValue;
      }
      set
      {
        CreateControl();
        ((InPlaceLongControl)mInPlaceCtrl).MinimumValue = value;
      }
    }

    public int MaximumValue
    {
      get
      {
        CreateControl();
        return (int)((InPlaceLongControl)mInPlaceCtrl).MaximumValue;
      }
      set
      {
        CreateControl();
        ((InPlaceLongControl)mInPlaceCtrl).MaximumValue = value;
      }
    }

    #endregion
  }
}
