/*
 * Lets callers switch each of the four octets of an IP address editor on or off by forwarding the
 * flag to its InPlaceIPAddressControl, with no state held in the editor. Every accessor calls
 * CreateControl before casting mInPlaceCtrl to the control type given to the base constructor.
 */
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using TorteMex.PPS.Plugin.SPG.Validation;
using VisualHint.SmartPropertyGrid;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
  /// <summary>
  /// Represents the standard editor used for IPAddress types.
  /// </summary>
  public class IPAddressPropertyEditor : PropertyEditor, IIPAddressPropertyEditor
  {
    /// <summary>
    /// Reserved editor name.
    /// </summary>
    public const string EditorName = "IPAddressPropertyEditor";

    #region Public Constructor
    /// <summary>
    /// Creates a new editor.
    /// </summary>
    /// <param name="propertyEditor">Property editor.</param>
    public IPAddressPropertyEditor(PropertyGrid propertyEditor)
      : 
      base(propertyEditor, typeof(InPlaceIPAddressControl))
    {
    }
    #endregion


    /// <summary>
    /// The four Octet properties differ only in their index. Octet 1 is the leftmost part of a
    /// dotted address, matching IPAddressPropertyValidator.Parse, where split position 0 is checked
    /// against Octet1Min and Octet1Max.
    /// </summary>
    public bool Octet1Enabled
    {
      get
      {
        CreateControl();
        return ((InPlaceIPAddressControl)mInPlaceCtrl).Octet1Enabled;
      }
      set
      {
        CreateControl();
        ((InPlaceIPAddressControl)mInPlaceCtrl).Octet1Enabled = value;
      }
    }

    public bool Octet2Enabled
    {
      get
      {
        CreateControl();
        return ((InPlaceIPAddressControl)mInPlaceCtrl).Octet2Enabled;
      }
      set
      {
        CreateControl();
        ((InPlaceIPAddressControl)mInPlaceCtrl).Octet2Enabled = value;
      }
    }

    public bool Octet3Enabled
    {
      get
      {
        CreateControl();
        return ((InPlaceIPAddressControl)mInPlaceCtrl).Octet3Enabled;
      }
      set
      {
        CreateControl();
        ((InPlaceIPAddressControl)mInPlaceCtrl).Octet3Enabled = value;
      }
    }

    public bool Octet4Enabled
    {
      get
      {
        CreateControl();
        return ((InPlaceIPAddressControl)mInPlaceCtrl).Octet4Enabled;
      }
      set
      {
        CreateControl();
        ((InPlaceIPAddressControl)mInPlaceCtrl).Octet4Enabled = value;
      }
    }
  }

}
