/*
 * Passes eight on/off flags, four for each address of the range, from the grid's editor interface
 * straight to an InPlaceIPAddressRangeControl. The editor keeps no state of its own: every getter
 * and setter goes through RangeControl, which makes sure the control exists first.
 */
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
  /// <summary>
  /// Edits an IP address range (a minimum and a maximum address) in place; each octet can be
  /// enabled or disabled through the property's IPAddressRangePropertyValidatorAttribute.
  /// </summary>
  public class IPAddressRangePropertyEditor : PropertyEditor, IIPAddressRangePropertyEditor
  {
    public const string EditorName = "IPAddressRangePropertyEditor";

    public IPAddressRangePropertyEditor(PropertyGrid propertyEditor)
      : base(propertyEditor, typeof(InPlaceIPAddressRangeControl))
    {
    }

    /// <summary>
    /// CreateControl runs before each cast, so a flag can be read or set before the grid has shown
    /// the editor. The cast holds because the constructor names this control type.
    /// </summary>
    private InPlaceIPAddressRangeControl RangeControl
    {
      get
      {
        CreateControl();
        return (InPlaceIPAddressRangeControl)mInPlaceCtrl;
      }
    }

    #region IIPAddressRangePropertyEditor Members

    /// <summary>
    /// The flags come in two groups of four, Octet1_* and Octet2_*. Each one maps to the control's
    /// property of the same name.
    /// </summary>
    public bool Octet1_1Enabled
    {
      get { return RangeControl.Octet1_1Enabled; }
      set { RangeControl.Octet1_1Enabled = value; }
    }

    public bool Octet1_2Enabled
    {
      get { return RangeControl.Octet1_2Enabled; }
      set { RangeControl.Octet1_2Enabled = value; }
    }

    public bool Octet1_3Enabled
    {
      get { return RangeControl.Octet1_3Enabled; }
      set { RangeControl.Octet1_3Enabled = value; }
    }

    public bool Octet1_4Enabled
    {
      get { return RangeControl.Octet1_4Enabled; }
      set { RangeControl.Octet1_4Enabled = value; }
    }

    public bool Octet2_1Enabled
    {
      get { return RangeControl.Octet2_1Enabled; }
      set { RangeControl.Octet2_1Enabled = value; }
    }

    public bool Octet2_2Enabled
    {
      get { return RangeControl.Octet2_2Enabled; }
      set { RangeControl.Octet2_2Enabled = value; }
    }

    public bool Octet2_3Enabled
    {
      get { return RangeControl.Octet2_3Enabled; }
      set { RangeControl.Octet2_3Enabled = value; }
    }

    public bool Octet2_4Enabled
    {
      get { return RangeControl.Octet2_4Enabled; }
      set { RangeControl.Octet2_4Enabled = value; }
    }

    #endregion
  }
}
