/*
 * Defines a property-grid editor that only passes InPlaceHoursMinutesSecondsControl to the base
 * editor as its in-place control type and exposes a name constant.
 */
using System;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
    public class HoursMinutesSecondsPropertyEditor : PropertyEditor
    {
        public const String EditorName = "HoursMinutesSecondsPropertyEditor";

        public HoursMinutesSecondsPropertyEditor(
            PropertyGrid propertyEditor)
            : base(propertyEditor, typeof(InPlaceHoursMinutesSecondsControl))
        {
        }
    }
}
