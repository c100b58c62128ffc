/*
 * Paints a grid property value as three parts split on
 * InPlaceHoursMinutesSecondsControl.Separator. Each part is drawn in a fixed-width box, with the
 * separator drawn between parts, using the same layout constants as that control. The same
 * constants size the display-string rectangle, and the tooltip repeats the whole display string.
 */
using System;
using System.Drawing;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.PropertyEditor;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
namespace TorteMex.PPS.Plugin.SPG.Viewers
{


    public class HoursMinutesSecondsPropertyViewer : PropertyViewer
    {
        #region Update

        public HoursMinutesSecondsPropertyViewer()
        {
        }

        public override void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            // Nothing is drawn for an empty display string. A non-empty one must split into at
            // least three parts, since units[0] to units[2] are read.
            if (DisplayString != string.Empty)
            {
                string[] units = DisplayString.Split(InPlaceHoursMinutesSecondsControl.Separator);

                // The first box starts one pixel left of the control's left margin.
                Rectangle hmsRect = new Rectangle(valueRect.Left + InPlaceHoursMinutesSecondsControl.LeftMargin - 1, valueRect.Top + 1,
                                                       InPlaceHoursMinutesSecondsControl.NumberWidth, valueRect.Height);

                Win32Calls.DrawText(graphics, units[0], ref hmsRect, Value.Font, textColor, 2085);

                // Each separator box is Spacing wide and begins Offset pixels before the next
                // number box, which starts Spacing after the previous box's right edge.
                Rectangle sepRect1 = new Rectangle(hmsRect.Right + InPlaceHoursMinutesSecondsControl.Spacing - InPlaceHoursMinutesSecondsControl.Offset, hmsRect.Top,
                InPlaceHoursMinutesSecondsControl.Spacing, hmsRect.Height);
                Win32Calls.DrawText(graphics, InPlaceHoursMinutesSecondsControl.Separator.ToString(), ref sepRect1, Value.Font, textColor, 2085);

                Rectangle haRect = new Rectangle(hmsRect.Right + InPlaceHoursMinutesSecondsControl.Spacing, hmsRect.Top,
                InPlaceHoursMinutesSecondsControl.NumberWidth, hmsRect.Height);
                Win32Calls.DrawText(graphics, units[1], ref haRect, Value.Font, textColor, 2085);

                Rectangle sepRect2 = new Rectangle(haRect.Right + InPlaceHoursMinutesSecondsControl.Spacing - InPlaceHoursMinutesSecondsControl.Offset, haRect.Top,
                InPlaceHoursMinutesSecondsControl.Spacing, haRect.Height);
                Win32Calls.DrawText(graphics, InPlaceHoursMinutesSecondsControl.Separator.ToString(), ref sepRect2, Value.Font, textColor, 2085);

                Rectangle amRect = new Rectangle(haRect.Right + InPlaceHoursMinutesSecondsControl.Spacing, haRect.Top,
                InPlaceHoursMinutesSecondsControl.NumberWidth, haRect.Height);
                Win32Calls.DrawText(graphics, units[2], ref amRect, Value.Font, textColor, 2085);
            }
        }

        public override Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point)
        {
            // The width covers four number widths and three spacings; for example, NumberWidth 20
            // and Spacing 6 give 98 pixels.
            return new Rectangle(valueRect.Left + InPlaceHoursMinutesSecondsControl.LeftMargin, valueRect.Top,
                InPlaceHoursMinutesSecondsControl.NumberWidth * 4 + InPlaceHoursMinutesSecondsControl.Spacing * 3, valueRect.Height);
        }

        public override string GetTooltipString(int line)
        {
            return DisplayString;
        }

        public override System.Drawing.Size GetTooltipStringSize(Graphics graphics, Rectangle valueRect, Point point, int line)
        {
            // Measured with the value's font, so the size fits the whole display string shown as
            // the tooltip.
            return Win32Calls.GetTextExtent(graphics, GetTooltipString(0), Value.Font);
        }
        #endregion
    }
}
