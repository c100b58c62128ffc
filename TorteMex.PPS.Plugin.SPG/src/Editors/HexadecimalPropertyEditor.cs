/*
 * Forwards the integer minimum and maximum of a hexadecimal property editor to its
 * InPlaceHexadecimalControl, keeping no copy in the editor. Each getter and setter first calls
 * CreateControl, then casts mInPlaceCtrl to the type passed to the base constructor.
 */
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
  /// <summary>
  /// Represents the standard editor used for hexadecimal (base 16) types.
  /// </summary>
  public class HexadecimalPropertyEditor : PropertyEditor, IHexadecimalPropertyEditor
  {
    /// <summary>
    /// Reserved editor name.
    /// </summary>
    public const string EditorName = "HexPropertyEditor";

    #region Public Constructor
    /// <summary>
    /// Creates a new editor.
    /// </summary>
    /// <param name="propertyEditor">Property editor.</param>
    public HexadecimalPropertyEditor(PropertyGrid propertyEditor)
      :
      base(propertyEditor, typeof(InPlaceHexadecimalControl))
    {
    }
    #endregion


    /// <summary>
    /// The bounds are plain ints, and the editor does not compare the minimum with the maximum, so
    /// the control receives whatever order is set here.
    /// </summary>
    public int MinimumValue
    {
      get
      {
        CreateControl();
        return ((InPlaceHexadecimalControl)mInPlaceCtrl).MinimumValue;
      }
      set
      {
        CreateControl();
        ((InPlaceHexadecimalControl)mInPlaceCtrl).MinimumValue = value;
      }
    }

    public int MaximumValue
    {
      get
      {
        CreateControl();
        return ((InPlaceHexadecimalControl)mInPlaceCtrl).MaximumValue;
      }
      set
      {
        CreateControl();
        ((InPlaceHexadecimalControl)mInPlaceCtrl).MaximumValue = value;
      }
    }
  }
}
