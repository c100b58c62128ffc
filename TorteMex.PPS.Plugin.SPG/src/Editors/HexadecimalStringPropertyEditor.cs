/*
 * Exposes six on/off octet flags of a grid property editor whose in-place control is an
 * InPlaceHexadecimalStringControl. Each read and write goes straight through to that control, and
 * the editor keeps no copy of its own. Every accessor calls CreateControl before it casts
 * mInPlaceCtrl, so callers can set the flags before the user ever opens the editor.
 */
using VisualHint.SmartPropertyGrid.PropertyEditor;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using System.Windows.Forms;


namespace TorteMex.PPS.Plugin.SPG.Editors
{
    /// <summary>
    /// Implementing IHexadecimalStringPropertyEditor lets the octet flags be set through that
    /// contract rather than through this concrete grid editor type.
    /// </summary>
    public class HexadecimalStringPropertyEditor : PropertyEditor, IHexadecimalStringPropertyEditor
    {
        /// <summary>
        /// Name string for this editor; nothing in this class reads it.
        /// </summary>
        public const string EditorName = "HexAStringPropertyEditor";

        /// <summary>
        /// The control type handed to the base constructor is the type that every property below
        /// casts mInPlaceCtrl to, so the two must stay in step.
        /// </summary>
        public HexadecimalStringPropertyEditor(VisualHint.SmartPropertyGrid.PropertyGrid propertyEditor)
            : base(propertyEditor, typeof(InPlaceHexadecimalStringControl))
        {

        }

        #region IHexadecimalStringPropertyEditor Members
        public bool Octet1Enabled
        {
            get
            {
                // CreateControl comes before the cast in each getter and setter. The other five
                // properties repeat this pattern for their own octet.
                this.CreateControl();
                return ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet1Enabled;
            }
            set
            {
                this.CreateControl();
                ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet1Enabled = value;
            }
        }

        public bool Octet2Enabled
        {
            get
            {
                this.CreateControl();
                return ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet2Enabled;
            }
            set
            {
                this.CreateControl();
                ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet2Enabled = value;
            }
        }

        public bool Octet3Enabled
        {
            get
            {
                this.CreateControl();
                return ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet3Enabled;
            }
            set
            {
                this.CreateControl();
                ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet3Enabled = value;
            }
        }

        public bool Octet4Enabled
        {
            get
            {
                this.CreateControl();
                return ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet4Enabled;
            }
            set
            {
                this.CreateControl();
                ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet4Enabled = value;
            }
        }

        public bool Octet5Enabled
        {
            get
            {
                this.CreateControl();
                return ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet5Enabled;
            }
            set
            {
                this.CreateControl();
                ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet5Enabled = value;
            }
        }

        public bool Octet6Enabled
        {
            get
            {
                this.CreateControl();
                return ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet6Enabled;
            }
            set
            {
                this.CreateControl();
                ((InPlaceHexadecimalStringControl)mInPlaceCtrl).Octet6Enabled = value;
            }
        }
        #endregion
    }
}
