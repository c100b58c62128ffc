/*
 * Exposes the degrees-minutes-seconds in-place control's settings on a grid property editor. The
 * constructor hands that control type to the base PropertyEditor. Each property calls
 * CreateControl before casting mInPlaceCtrl, so limits and seconds precision can be set before the
 * control is first shown.
 */
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
    public class DegreesMinutesSecondsPropertyEditor : PropertyEditor
    {
        public const string EditorName = "DegreesMinutesSecondsPropertyEditor";

        public DegreesMinutesSecondsPropertyEditor(PropertyGrid propertyEditor)
            : base(propertyEditor, typeof(InPlaceDegreesMinutesSecondsControl))
        {
        }

        /// <summary>
        /// Values pass straight through to the control. Setting MinimumValue or MaximumValue there
        /// also moves the degrees box bounds, so a maximum of 90.75 lets the degrees box accept up
        /// to 91.
        /// </summary>
        public double MinimumValue
        {
            get
            {
                CreateControl();
                return ((InPlaceDegreesMinutesSecondsControl)mInPlaceCtrl).MinimumValue;
            }
            set
            {
                CreateControl();
                ((InPlaceDegreesMinutesSecondsControl)mInPlaceCtrl).MinimumValue = value;
            }
        }

        public double MaximumValue
        {
            get
            {
                CreateControl();
                return ((InPlaceDegreesMinutesSecondsControl)mInPlaceCtrl).MaximumValue;
            }
            set
            {
                CreateControl();
                ((InPlaceDegreesMinutesSecondsControl)mInPlaceCtrl).MaximumValue = value;
            }
        }

        public int SecondsPrecision
        {
            get
            {
                CreateControl();
                return ((InPlaceDegreesMinutesSecondsControl)mInPlaceCtrl).SecondsPrecision;
            }
            set
            {
                CreateControl();
                ((InPlaceDegreesMinutesSecondsControl)mInPlaceCtrl).SecondsPrecision = value;
            }
        }
    }
}
