/*
 * Adds an enabled flag to a checkbox cell: when it is off, Paint draws a greyed glyph itself
 * instead of the base rendering, and the grid's dirty-state handler puts back the formatted value
 * so a click does not change it. AlwaysDisabled pins the flag off, because the Enabled setter
 * ignores writes while it is set. Clone copies both flags, since the grid clones a column's
 * template cell to make each new row's cell.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace TorteMex.PPS.UI.Core
{
	public class DataGridViewExCheckBoxCell : DataGridViewCheckBoxCell
	{
		#region Data Members

		private bool m_enabled = true;
		private bool m_alwaysDisabled;

		#endregion

		#region Constructor

		public DataGridViewExCheckBoxCell()
		{
		}

		#endregion

		#region Properties

		public bool Enabled
		{
			get
			{
				return m_enabled;
			}
			set
			{
				// While AlwaysDisabled is set, writes are dropped, so the grid's loop that
				// re-enables cells cannot turn this one back on.
				if (!m_alwaysDisabled)
				{
					m_enabled = value;
					Invalidate();
				}
			}
		}

		public bool AlwaysDisabled
		{
			get
			{
				return m_alwaysDisabled;
			}
			set
			{
				// Clearing AlwaysDisabled leaves m_enabled false; Enabled must be set afterwards
				// to turn the cell back on.
				m_alwaysDisabled = value;
				if (m_alwaysDisabled)
				{
					m_enabled = false;
				}
				Invalidate();
			}
		}
		#endregion

		#region Methods

		private void Invalidate()
		{
			// A cell not yet added to a grid has nothing to repaint.
			if (this.DataGridView != null)
			{
				this.DataGridView.InvalidateCell(this);
			}
		}

		public override object Clone()
		{
			DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)base.Clone();
			// base.Clone cannot copy this subclass's private fields, so without these lines every
			// cell made from a column template would start enabled.
			cell.m_enabled = m_enabled;
			cell.m_alwaysDisabled = m_alwaysDisabled;
			return cell;
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			if (!m_enabled)
			{
				// An unselected cell gets its normal background and a selected one gets the
				// selection colour, so a disabled cell still shows the row selection.
				if (((elementState & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected) && ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background))
				{
					SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
					graphics.FillRectangle(cellBackground, cellBounds);
					cellBackground.Dispose();
				}
				else if ((paintParts & DataGridViewPaintParts.SelectionBackground) == DataGridViewPaintParts.SelectionBackground)
				{
					SolidBrush cellSelectionBackground = new SolidBrush(cellStyle.SelectionBackColor);
					graphics.FillRectangle(cellSelectionBackground, cellBounds);
					cellSelectionBackground.Dispose();
				}

				if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
				{
					this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
				}

				CheckBoxState state = CheckBoxState.UncheckedDisabled;
				// The passed formattedValue is a bool, or a CheckState in a three-state column; any
				// other value leaves the glyph unchecked.
				if ((formattedValue is bool && (bool)formattedValue) || (formattedValue is CheckState && (CheckState)formattedValue == CheckState.Checked))
				{
					state = CheckBoxState.CheckedDisabled;
				}
				else if (formattedValue is CheckState && (CheckState)formattedValue == CheckState.Indeterminate)
				{
					state = CheckBoxState.MixedDisabled;
				}

				Point point = new Point();
				// Centres the glyph: a 13-pixel glyph in a 40-pixel-wide cell at X 100 lands at
				// 100 + (40 - 13) / 2 = 113.
				point.X = cellBounds.X + ((cellBounds.Width - CheckBoxRenderer.GetGlyphSize(graphics, state).Width) / 2);
				point.Y = cellBounds.Y + ((cellBounds.Height - CheckBoxRenderer.GetGlyphSize(graphics, state).Height) / 2);
				CheckBoxRenderer.DrawCheckBox(graphics, point, state);
			}
			else
			{
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
			}
		}
		#endregion
	}
}
