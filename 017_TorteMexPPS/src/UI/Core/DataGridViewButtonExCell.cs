/*
 * Paints a DataGridView button cell that can be switched off through Enabled. When enabled,
 * painting is left to the base button cell. When disabled, the cell paints its background, its
 * border and a grayed push button itself. Clone copies the flag, so copies made from a template
 * cell keep it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// A button cell that can be disabled: a disabled button is drawn grayed out.
    /// </summary>
    public class DataGridViewButtonExCell : DataGridViewButtonCell
    {
        private bool m_enabled = true;

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public override object Clone()
        {
            DataGridViewButtonExCell cell = (DataGridViewButtonExCell)base.Clone();
            // base.Clone does not know this field, so without this line every copy would be
            // enabled again.
            cell.m_enabled = m_enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (m_enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            // The disabled path follows paintParts itself, painting the background and border only
            // when the grid asks for them.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                using (SolidBrush brush = new SolidBrush(cellStyle.BackColor))
                {
                    graphics.FillRectangle(brush, cellBounds);
                }
            }
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }
            Rectangle buttonArea = cellBounds;
            // BorderWidths holds the left, top, right and bottom border widths in X, Y, Width and
            // Height.
            Rectangle borderWidths = BorderWidths(advancedBorderStyle);
            buttonArea.X += borderWidths.X;
            buttonArea.Y += borderWidths.Y;
            // The button sits inside the borders: a 100x22 cell with 1-pixel right and bottom
            // borders gives a 99x21 button at the cell's origin.
            buttonArea.Width -= borderWidths.X + borderWidths.Width;
            buttonArea.Height -= borderWidths.Y + borderWidths.Height;
            // A formattedValue that is not a string gives a button with no text; the button is
            // never drawn focused.
            ButtonRenderer.DrawButton(graphics, buttonArea, formattedValue as string, cellStyle.Font, false, PushButtonState.Disabled);
        }
    }
}
