/*
 * Exposes the decimal-degrees in-place control's range and precision settings on a property-grid
 * editor. The base editor is given InPlaceDecimalDegreesControl as its in-place control type. Each
 * property accessor calls CreateControl() before casting mInPlaceCtrl to that type and forwarding
 * the value, and the control in turn keeps the value in its text box's decimal settings.
 */
using System;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
    public class DecimalDegreesPropertyEditor : PropertyEditor
    {
        public const String EditorName = "DecimalDegreesPropertyEditor";

        public DecimalDegreesPropertyEditor(
            PropertyGrid propertyEditor)
            : base(propertyEditor, typeof(InPlaceDecimalDegreesControl))
        {
        }

        public Double MinimumValue
        {
            get
            {
                // CreateControl() runs before the cast on every get and set; if mInPlaceCtrl holds
                // any other control type, the cast throws InvalidCastException.
                CreateControl();
                return ((InPlaceDecimalDegreesControl)mInPlaceCtrl).MinimumValue;
            }
            set
            {
                CreateControl();
                ((InPlaceDecimalDegreesControl)mInPlaceCtrl).MinimumValue = value;
            }
        }
        public Double MaximumValue
        {
            get
            {
                CreateControl();
                return ((InPlaceDecimalDegreesControl)mInPlaceCtrl).MaximumValue;
            }
            set
            {
                CreateControl();
                ((InPlaceDecimalDegreesControl)mInPlaceCtrl).MaximumValue = value;
            }
        }
        public int Precision
        {
            get
            {
                CreateControl();
                return ((InPlaceDecimalDegreesControl)mInPlaceCtrl).Precision;
            }
            set
            {
                CreateControl();
                ((InPlaceDecimalDegreesControl)mInPlaceCtrl).Precision = value;
            }
        }
    }
}
