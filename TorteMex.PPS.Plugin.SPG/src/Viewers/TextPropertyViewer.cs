using System.Drawing;
using System.Linq;
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    /// <summary>
    /// Abstract class for viewers that are text-based
    /// </summary>
    public abstract class TextPropertyViewer : PropertyViewer
    {
        #region Constructors
        /// <summary>
        /// SPG class constructs a viewer
        /// </summary>
        public TextPropertyViewer()
        { }
        #endregion

        //Abstract
        /// <summary>
        /// Abstract override grabs the display string to show within the grid. This is a forced override by inheriting classes.
        /// </summary>
        protected abstract string GenerateDisplayString();

        // Overrides
        /// <summary>
        /// Property that returns what string is shown when this viewer is used. 
        /// </summary>
        public override string DisplayString
        {
            get { return GenerateDisplayString(); }
        }

        /// <summary>
        /// Used to draw the value text
        /// </summary>
        /// <param name="graphics">Graphics object of the grid</param>
        /// <param name="valueRect">Rectangle object representing the bounding box of the value cell in the grid</param>
        /// <param name="textColor">the color to draw the text</param>
        /// <param name="propEnum">the enumerator for the property as it exists in the grid</param>
        public override void OnDraw(global::System.Drawing.Graphics graphics, global::System.Drawing.Rectangle valueRect, global::System.Drawing.Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            // An empty replacement string means draw nothing, not even the icon, while null means
            // draw the generated display string.
            if (drawAnotherString != null && drawAnotherString.Length == 0)
            {
                return;
            }
            // Draw Icon if applicable
            Value.DrawIcon(graphics, valueRect, drawValueIn);

            // This one-pixel height gain is applied before the text rectangle is computed, so the
            // vertical centering uses the taller cell.
            valueRect.Height += 1;
            Rectangle rect = GetDisplayStringRect(graphics, valueRect, Point.Empty);
            // The width is stretched to the cell's right edge so that the ellipsis flag can trim
            // the text at the cell boundary rather than at the text's own measured width.
            rect.Width = valueRect.Right - rect.Left;

            rect = Value.Grid.TransformRectIfRTL(rect);
            // Bit 2 of EllipsisMode selects end ellipsis for the value column, and RTL grids
            // additionally get right alignment and RTL reading order.
            Win32Calls.DrawText(graphics, drawAnotherString != null ? drawAnotherString : GenerateDisplayString(), ref rect, Value.Font, textColor, (int)(Win32Calls.DrawTextFormatFlags.DT_NOPREFIX | Win32Calls.DrawTextFormatFlags.DT_SINGLELINE | Win32Calls.DrawTextFormatFlags.DT_VCENTER) | ((((int)Value.Grid.EllipsisMode & 2) != 0) ? (int)Win32Calls.DrawTextFormatFlags.DT_END_ELLIPSIS : 0) | ((((Control)Value.Grid).RightToLeft == System.Windows.Forms.RightToLeft.Yes) ? (int)(Win32Calls.DrawTextFormatFlags.DT_RIGHT | Win32Calls.DrawTextFormatFlags.DT_RTLREADING) : 0));
        }

        /// <summary>
        /// Used to find the bounding box of the text being drawn. The name of this method is not indicative of what it does.
        /// </summary>
        public override Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point)
        {
            //Get icon size if applicable.
            Rectangle rectIcon = Value.DrawIcon(null, valueRect, 0);
            // A margin is added only when an icon exists, so text without an icon is offset by a
            // single margin.
            if (rectIcon.Width > 0)
            {
                rectIcon.Width += Value.Grid.GlobalTextMargin; //Get margin space.
            }

            //Get rectangle of selected text within the grid
            Size size = Win32Calls.GetTextExtent(graphics, GenerateDisplayString(), Value.Font);
            Rectangle r = valueRect;
            r.X += Value.Grid.GlobalTextMargin + rectIcon.Width; //Add icon area width if it existed
            // The width is the measured text width, not the cell width; OnDraw widens it
            // afterwards.
            r.Width = Size.Round(size).Width; //Round the size

            return r; //return the size
        }

        /// <summary>
        /// Used to grab string for the tooltip.
        /// </summary>
        public override string GetTooltipString(int line)
        {
            return GenerateDisplayString();
        }

        /// <summary>
        /// Grabs the size of the tooltip.
        /// </summary>
        public override Size GetTooltipStringSize(Graphics graphics, Rectangle valueRect, Point point, int line)
        {
            //Win32call to grab tooltip size from a graphics object.
            return Win32Calls.GetTextExtent(graphics, GetTooltipString(0), Value.Font);
        }

    }
}
