/*
 * Exposes the range and precision settings of a decimal property editor by forwarding each read
 * and write to its in-place InPlaceDecimalControl, so the editor keeps no copy of these values.
 * Every accessor calls CreateControl first and then casts mInPlaceCtrl to the control type that
 * the constructor handed to the base class.
 */
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using TorteMex.PPS.Plugin.SPG.Validation;
using VisualHint.SmartPropertyGrid;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
  /// <summary>
  /// Represents the standard editor used for decimal (floating point) types.
  /// </summary>
  public class DecimalPropertyEditor : PropertyEditor, IDecimalPropertyEditor
  {
    /// <summary>
    /// Reserved editor name.
    /// </summary>
    public const string EditorName = "DecimalPropertyEditor";

    #region Public Constructor
    /// <summary>
    /// Creates a new editor.
    /// </summary>
    /// <param name="propertyEditor">Property editor.</param>
    public DecimalPropertyEditor(PropertyGrid propertyEditor)
      :
      base(propertyEditor, typeof(InPlaceDecimalControl))
    {
    }
    #endregion

    #region IDecimalPropertyEditor Members


    /// <summary>
    /// The cast throws InvalidCastException if mInPlaceCtrl holds any control other than an
    /// InPlaceDecimalControl, so the type given to the base constructor must stay in step with
    /// these casts.
    /// </summary>
    public double MinimumValue
    {
      get
      {
        CreateControl();
        return ((InPlaceDecimalControl)mInPlaceCtrl).MinimumValue;
      }
      set
      {
        CreateControl();
        ((InPlaceDecimalControl)mInPlaceCtrl).MinimumValue = value;
      }
    }

    public double MaximumValue
    {
      get
      {
        CreateControl();
        return ((InPlaceDecimalControl)mInPlaceCtrl).MaximumValue;
      }
      set
      {
        CreateControl();
        ((InPlaceDecimalControl)mInPlaceCtrl).MaximumValue = value;
      }
    }

    public int Precision
    {
      get
      {
        CreateControl();
        return((InPlaceDecimalControl)mInPlaceCtrl).Precision;
      }

      set
      {
        CreateControl();
        ((InPlaceDecimalControl)mInPlaceCtrl).Precision = value;
      }
    }
    #endregion

  }

}
