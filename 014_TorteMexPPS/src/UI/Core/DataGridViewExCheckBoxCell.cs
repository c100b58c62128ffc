/*
 * A check box cell with two flags: Enabled, which a grid can turn off to lock the value, and
 * AlwaysDisabled, which forces Enabled off and blocks later changes to it. Disabled cells are
 * drawn by their own path with a disabled glyph, and enabled ones use the base painting.
 * DataGridViewEx reads both flags to undo clicks on disabled cells and to keep the last checked
 * box in a column locked.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using System.Drawing;

////////////////////////////////////////////////////////////////////////////////
namespace TorteMex.PPS.UI.Core
////////////////////////////////////////////////////////////////////////////////
{
    ////////////////////////////////////////////////////////////////////////////
    public class DataGridViewExCheckBoxCell : DataGridViewCheckBoxCell
    ////////////////////////////////////////////////////////////////////////////
    {
        ////////////////////////////////////////////////////////////////////////
        public DataGridViewExCheckBoxCell()
        ////////////////////////////////////////////////////////////////////////
        {
        }

        ////////////////////////////////////////////////////////////////////////
        public bool Enabled
        ////////////////////////////////////////////////////////////////////////
        {
            get
            {
                return m_enabled;
            }

            set
            {
                // Ignored while AlwaysDisabled is set, so such a cell stays disabled whatever the
                // grid does.
                if( !m_alwaysDisabled )
                {
                    m_enabled = value;
                    Invalidate();
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////
        public bool AlwaysDisabled
        /////////////////////////////////////////////////////////////////////////////////
        {
            get
            {
                return m_alwaysDisabled;
            }

            set
            {
                m_alwaysDisabled = value;
                // Turning it on forces Enabled off; turning it off does not enable the cell again,
                // so Enabled must be set afterwards.
                if( m_alwaysDisabled )
                {
                    m_enabled = false;
                }
                Invalidate();
            }
        }

        ////////////////////////////////////////////////////////////////////////
        private void Invalidate()
        ////////////////////////////////////////////////////////////////////////
        {
            // Nothing to repaint when the cell is not in a grid; the flags are still stored.
            if( DataGridView != null )
            {
                // Asks the owning grid to repaint just this cell so the new look shows.
                DataGridView.InvalidateCell( this );
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        public override object Clone()
        /////////////////////////////////////////////////////////////////////////////////
        {
            // The grid clones cells, for example from the column's cell template when it makes new
            // rows, so the flags are copied here to carry over.
            DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)base.Clone();
            cell.m_enabled = m_enabled;
            cell.m_alwaysDisabled = m_alwaysDisabled;

            return cell;
        }

        /////////////////////////////////////////////////////////////////////////////////
        protected override void Paint( Graphics graphics,
                                       Rectangle clipBounds,
                                       Rectangle cellBounds,
                                       int rowIndex,
                                       DataGridViewElementStates elementState,
                                       object value,
                                       object formattedValue,
                                       string errorText,
                                       DataGridViewCellStyle cellStyle,
                                       DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                       DataGridViewPaintParts paintParts )
        /////////////////////////////////////////////////////////////////////////////////
        {
            // Only the disabled look is drawn here; an enabled cell goes to base.Paint.
            if( !m_enabled )
            {
                // rip from the base class, so we can do our custom rendering path.
                if( ( ( elementState & DataGridViewElementStates.Selected ) != DataGridViewElementStates.Selected ) && ( ( paintParts & DataGridViewPaintParts.Background ) == DataGridViewPaintParts.Background ) )
                {
                    // An unselected cell is filled with the normal back colour; a selected one is
                    // filled with the selection colour when that part is requested.
                    SolidBrush backBrush = new SolidBrush( cellStyle.BackColor );
                    graphics.FillRectangle( backBrush, cellBounds );
                    backBrush.Dispose();
                }
                else if( ( paintParts & DataGridViewPaintParts.SelectionBackground ) == DataGridViewPaintParts.SelectionBackground )
                {
                    SolidBrush selectionBackBrush = new SolidBrush( cellStyle.SelectionBackColor );
                    graphics.FillRectangle( selectionBackBrush, cellBounds );
                    selectionBackBrush.Dispose();
                }

                if( ( paintParts & DataGridViewPaintParts.Border ) == DataGridViewPaintParts.Border )
                {
                    PaintBorder( graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle );
                }

                // Starts from the unchecked disabled glyph and upgrades it to checked or mixed
                // from the value.
                CheckBoxState checkBoxState = CheckBoxState.UncheckedDisabled;
                // Uses the passed formatted value: a bool, or a CheckState in a three-state column;
                // any other value leaves the glyph unchecked.
                if( ( ( formattedValue is bool ) && (bool)formattedValue ) || ( ( formattedValue is CheckState ) && ( (CheckState)formattedValue == CheckState.Checked ) ) )
                {
                    checkBoxState = CheckBoxState.CheckedDisabled;
                }
                else if( ( formattedValue is CheckState ) && ( (CheckState)formattedValue == CheckState.Indeterminate ) )
                {
                    checkBoxState = CheckBoxState.MixedDisabled;
                }

                Point p = new Point();
                // Centres the glyph with integer division: a 100 by 22 cell with a 13 by 13 glyph
                // puts it 43 pixels in and 4 down.
                p.X = cellBounds.X + ( cellBounds.Width - CheckBoxRenderer.GetGlyphSize( graphics, checkBoxState ).Width ) / 2;
                p.Y = cellBounds.Y + ( cellBounds.Height - CheckBoxRenderer.GetGlyphSize( graphics, checkBoxState ).Height ) / 2;

                CheckBoxRenderer.DrawCheckBox( graphics, p, checkBoxState );
            }
            else
            {
                base.Paint( graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts );
            }
        }

        /// <summary>
        /// New cells start enabled and not locked.
        /// </summary>
        private bool m_enabled = true;
        private bool m_alwaysDisabled = false;
    }
}
