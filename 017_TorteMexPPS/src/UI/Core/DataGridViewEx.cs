using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

namespace TorteMex.PPS.UI.Core
{
	/// <summary>
	/// Grid with configurable Enter and Tab navigation, an error icon placed on a row or cell,
	/// greyed-out checkbox support and single-cell copy.
	/// </summary>
	public class DataGridViewEx : DataGridView
	{
		#region Public Data Members

		protected DataGridViewExEnterBehavior m_enterBehavior;
		protected DataGridViewExTabBehavior m_tabBehavior;

		#endregion

		#region Constructor

		public DataGridViewEx()
		{
			AllowUserToOrderColumns = false;
			AllowUserToResizeRows = false;
			RowHeadersVisible = false;

			// The error panel is a sibling control that only carries the ErrorProvider icon; it
			// stays hidden until SetError gets a non-empty message.
			m_errorPanel.Visible = false;
			// The panel is as tall as one row so the middle-right icon lines up with the row it
			// marks.
			m_errorPanel.Size = new Size(16, RowTemplate.Height);

			m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			m_errorProvider.SetIconAlignment(m_errorPanel, ErrorIconAlignment.MiddleRight);
		}

		#endregion

		#region Properties

		public DataGridViewExEnterBehavior EnterKeyBehavior
		{
			get
			{
				return m_enterBehavior;
			}

			set
			{
				m_enterBehavior = value;
			}
		}

		public DataGridViewExTabBehavior TabKeyBehavior
		{
			get
			{
				return m_tabBehavior;
			}

			set
			{
				m_tabBehavior = value;
			}
		}

		/// <summary>
		/// A negative stored value means unset; then this returns 0, or -1 when there are no
		/// columns.
		/// </summary>
		public int FirstEditColumnIndex
		{
			get
			{
				if (m_firstEditColumnIndex < 0)
				{
					if (ColumnCount <= 0) 
					{
						return -1;
					}
					else
					{
						return 0;
					}
				}
				else
				{
					return m_firstEditColumnIndex;
				}
			}

			set
			{
				m_firstEditColumnIndex = value;
			}
		}
		#region Public Data Members

		protected int m_firstEditColumnIndex = -1;

		#endregion

		/// <summary>
		/// A negative stored value means unset; then this falls back to the last column, which is
		/// -1 when there are no columns.
		/// </summary>
		public int LastEditColumnIndex
		{
			get
			{
				if (m_lastEditColumnIndex < 0)
				{
					return ColumnCount - 1;
				}
				else
				{
					return m_lastEditColumnIndex;
				}
			}

			set
			{
				m_lastEditColumnIndex = value;
			}
		}
		#region Public Data Members

		protected int m_lastEditColumnIndex = -1;

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Handles Enter while a cell editor has focus; ProcessDataGridViewKey handles it when no
		/// editor is active, so both must stay in step.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys key = (keyData & Keys.KeyCode);

			if (key == Keys.Return)
			{
				switch(m_enterBehavior)
				{
					case DataGridViewExEnterBehavior.Normal :
						//do nothing, let base class handle it
						break;

					case DataGridViewExEnterBehavior.CommitValue :
						// The key is consumed even when validation fails, so Enter never reaches
						// the base grid in this mode.
						ValidateParentForm();
						return true;

					case DataGridViewExEnterBehavior.Right :
						return ProcessRightKey(keyData);

					case DataGridViewExEnterBehavior.RightAndNextRow :
						// With no current cell this falls through to the right-key handling.
						if (this.CurrentCell != null && this.CurrentCell.ColumnIndex == this.LastEditColumnIndex)
						{
							// Moving down first and then jumping to the first edit column gives
							// the wrap to the start of the next row.
							this.ProcessDownKey(keyData);
							if (this.FirstEditColumnIndex >= 0)
							{
								this.CurrentCell = this.CurrentRow.Cells[this.FirstEditColumnIndex];
							}
							return true;
						}
						else
						{
							return ProcessRightKey(keyData);
						}
				}
			}
			else if (key == Keys.Tab)
			{
				//we don't want to let the container tab
				//out of us, we want our internal tab
				//to take care of it if possible
				if (!ValidateParentForm())
				{
					// Validation failed, so the Tab is swallowed and focus stays in the grid.
					return true;
				}
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Walks up the parents to the first Form, validates it and ends the edit on success; with
		/// no Form above, this returns true and ends no edit.
		/// </summary>
		protected virtual bool ValidateParentForm()
		{
			bool validated = true;
			Control parent = this;
			while (parent != null)
			{
				if (parent is Form)
				{
					Form form = (Form)parent;
					validated = form.Validate();
					if (validated)
					{
						EndEdit();
					}
					break;
				}
				parent = parent.Parent;
			}
			return validated;
		}

		/// <summary>
		/// CommitValue is not handled here, so without an active editor Enter falls through to the
		/// base grid.
		/// </summary>
		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				switch(m_enterBehavior)
				{
					case DataGridViewExEnterBehavior.Normal :
						//do nothing, let base class handle it
						break;

					case DataGridViewExEnterBehavior.Right :
						return ProcessRightKey(e.KeyData);

					case DataGridViewExEnterBehavior.RightAndNextRow :
						if (this.CurrentCell != null && this.CurrentCell.ColumnIndex == this.LastEditColumnIndex)
						{
							this.ProcessDownKey(e.KeyData);
							if (this.FirstEditColumnIndex >= 0)
							{
								this.CurrentCell = this.CurrentRow.Cells[this.FirstEditColumnIndex];
							}
							return true;
						}
						else
						{
							return ProcessRightKey(e.KeyData);
						}
				}
			}	
			return base.ProcessDataGridViewKey(e);
		}

		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
		{
			base.OnEditingControlShowing(e);

			//when editing, stop processing of tabs so we can select the
			//text within text box cells
			if (TabKeyBehavior == DataGridViewExTabBehavior.NextCellWhenEditing)
			{
				// With StandardTab off, Tab moves between cells rather than leaving the grid; it
				// is set back to true in OnLeave.
				this.StandardTab = false;
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);

			//start processing tabs again when we leave
			if (TabKeyBehavior == DataGridViewExTabBehavior.NextCellWhenEditing)
			{
				this.StandardTab = true;
			}
		}

		/// <summary>
		/// Checkbox and combo values are committed as soon as they turn dirty, so CellValueChanged
		/// fires at once instead of on leaving the cell.
		/// </summary>
		protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
		{
			//From MSDN (DataGridView.CurrentCellDirtyStateChanged Event)
			//Occurs when the value of a cell has changed but has not been committed to the underlying data store and is pending commitment.

			if (this.Columns[this.CurrentCell.ColumnIndex] is DataGridViewExCheckBoxColumn)
			{
				// A DataGridViewExCheckBoxColumn is assumed to hold only
				// DataGridViewExCheckBoxCell cells; any other cell type makes this cast throw.
				DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)this.CurrentCell;
				if (cell.Enabled == false)
				{
					// For a disabled checkbox the pending edit is reset to the shown value, so the
					// click has no effect, and the commit below keeps the old value.
					cell.EditingCellFormattedValue = cell.FormattedValue;
				}

				this.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
			else if (this.Columns[this.CurrentCell.ColumnIndex] is DataGridViewCheckBoxColumn)
			{
				this.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
			else if (this.Columns[this.CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn)
			{
				this.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}

			base.OnCurrentCellDirtyStateChanged (e);
		}

		#endregion

		#region Error Provider Helper

		private Panel m_errorPanel = new Panel();
		private ErrorProvider m_errorProvider = new ErrorProvider();
		private int m_lastErrorRowIndex = -1;
		private int m_lastErrorColumnIndex = -1;
		private string m_lastErrorText = string.Empty;
		private Point m_errorPanelOffset = new Point();

		private void AddErrorProviderPanelToControl(Control control)
		{
			control.Controls.Add(m_errorPanel);
			// Moves the panel to the last place in the z-order of its new parent.
			control.Controls.SetChildIndex(m_errorPanel, control.Controls.Count - 1);
			m_errorPanel.Visible = false;
			// Mono's ErrorProvider draws the icon in a control of its own that it puts right behind
			// the panel, so behind the grid: it is brought to the front, where .NET draws the icon.
			foreach (Control icon in control.Controls.OfType<Control>().Where(c => c.GetType().DeclaringType == typeof(ErrorProvider)).ToList())
			{
				icon.BringToFront();
			}
		}

		private void RemoveErrorProviderPanelFromParent()
		{
			if (m_errorPanel.Parent != null)
			{
				m_errorPanel.Parent.Controls.Remove(m_errorPanel);
			}
		}

		/// <summary>
		/// The panel goes in the grandparent when it can, so the icon is not clipped by the grid's
		/// own container; the offset turns grid coordinates into coordinates of the panel's parent.
		/// </summary>
		private void UpdateErrorProviderPanelParent()
		{
			RemoveErrorProviderPanelFromParent();

			if (this.Parent != null && !this.Parent.Controls.IsReadOnly)
			{
				Control panelParent = null;
				if ((this.Parent.Parent == null) || 
					(this.Parent.Parent.Controls.IsReadOnly))
				{
					panelParent = this.Parent;
					m_errorPanelOffset = new Point(0, 0);
					// If the parent is later reparented, this handler unsubscribes and places the
					// panel again.
					this.Parent.ParentChanged += Parent_ParentChanged;
				}
				else
				{
					panelParent = this.Parent.Parent;
					m_errorPanelOffset = new Point(this.Parent.Location.X, this.Parent.Location.Y);
					// This subscription is never removed here, so a later reparent of the grid
					// adds one more handler to the same parent.
					this.Parent.LocationChanged += Parent_LocationChanged;
				}
				AddErrorProviderPanelToControl(panelParent);
			}
		}

		void Parent_ParentChanged(object sender, EventArgs e)
		{
			Control control = sender as Control;
			if (control != null)
			{
				control.ParentChanged -= Parent_ParentChanged;
			}
			UpdateErrorProviderPanelParent();
		}

		private void Parent_LocationChanged(object sender, EventArgs e)
		{
			Control control = sender as Control;
			if (control != null)
			{
				m_errorPanelOffset = new Point(control.Location.X, control.Location.Y);
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			UpdateErrorProviderPanelParent();
			base.OnParentChanged (e);
		}

		public void ClearError()
		{
			SetError(-1, -1, null);
		}

		public void SetError(DataGridViewRow row, string message)
		{
			SetError(row.Index, message);
		}

		public void SetError(int rowIndex, string message)
		{
			SetError(rowIndex, -1, message);
		}

		public void SetError(DataGridViewCell cell, string message)
		{
			SetError(cell.RowIndex, cell.ColumnIndex, message);
		}

		/// <summary>
		/// rowIndex -1 is not handled here; ClearError returns before it reaches the location code.
		/// A columnIndex of -1 puts the icon at the right edge of the row.
		/// </summary>
		public void SetError(int rowIndex, int columnIndex, string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				m_errorPanel.Visible = false;
				m_errorProvider.SetError(m_errorPanel, string.Empty);
				return;
			}
			else
			{
				if (UpdateErrorProviderPanelLocation(rowIndex, columnIndex))
				{
					UpdateErrorProviderText(message);
				}
				else
				{
					//error doesn't apply to visible range
					//update text but don't display info
					m_lastErrorText = message;
				}
				m_errorPanel.Visible = true;
			}

			// This is not reached for an empty message, so the last row and column stay as they
			// were.
			m_lastErrorRowIndex = rowIndex;
			m_lastErrorColumnIndex = columnIndex;
		}

		public string GetError()
		{
			string message = string.Empty;
			if (m_errorPanel.Visible)
			{
				message = m_lastErrorText;
			}
			return message;
		}

		/// <summary>
		/// Returns true only when the row is on screen. Otherwise the panel is pinned to the top or
		/// bottom edge with a scroll hint, without replacing the stored message.
		/// </summary>
		private bool UpdateErrorProviderPanelLocation(int rowIndex, int columnIndex)
		{
			// Every row is assumed to be as tall as row 0; with no rows the template height is used.
			int rowHeight = Rows.Count > 0 ? Rows[0].Height : RowTemplate.Height;
			int firstDisplayedRowIndex = this.FirstDisplayedScrollingRowIndex;
			// Example: Height 200, header 24, rows 22 gives (200-24)/22 = 8 rows; one fewer when a
			// horizontal scrollbar is shown.
			int maxDisplayableRows = (Height - this.ColumnHeadersHeight) / rowHeight;
			int totalWidth = 0;
			foreach(DataGridViewColumn col in this.Columns)
			{
				totalWidth += col.Width;
			}
			if (Width < totalWidth)
			{
				if (ScrollBars == ScrollBars.Horizontal ||
					ScrollBars == ScrollBars.Both)
				{
					maxDisplayableRows--;
				}
			}
			int lastDisplayedRowIndex = firstDisplayedRowIndex + maxDisplayableRows - 1;
			int positionY = 0;
			int positionX = 0;
			bool positionYSet = false;
			bool positionXSet = false;
			if (rowIndex < firstDisplayedRowIndex)
			{
				m_errorPanel.Location = new Point(m_errorPanelOffset.X + Location.X + Width - m_errorPanel.Width,
					m_errorPanelOffset.Y + Location.Y);
				UpdateErrorProviderText("Please scroll up to view the error.", false);
				positionYSet = false;
			}
			else if (rowIndex > lastDisplayedRowIndex)
			{
				m_errorPanel.Location = new Point(m_errorPanelOffset.X + Location.X + Width - m_errorPanel.Width,
					m_errorPanelOffset.Y + Location.Y + Height - m_errorPanel.Height);
				UpdateErrorProviderText("Please scroll down to view the error.", false);
				positionYSet = false;
			}
			else
			{
				// Unlike the off-screen branches, the grid's own Location is added here, while the
				// offset is added later at assignment.
				positionY = Location.Y + ColumnHeadersHeight + ((rowIndex - firstDisplayedRowIndex) * rowHeight);
				positionYSet = true;
			}

			if (positionYSet)
			{
				if (columnIndex == -1)
				{
					//not a particular column, set string at end (I think this looks better then the start)
					positionX = Location.X + Width - m_errorPanel.Width;
					positionXSet = true;
				}
				else
				{
					//is a particular column, place bitmap at start of column
					positionX = 0;
					// The loop sums up to and including columnIndex, so it gives the right edge of
					// that column; the two panel widths taken off below put the icon inside the
					// cell.
					for (int i=0; i<=columnIndex; i++)
					{
						positionX += Columns[i].Width;
					}

					//Don't want to go past the right side of the control
					positionX = Math.Min(Width, positionX);

					//Need to take our left offset into account
					positionX += Location.X;
					
					//For some reason the last columns still pad a little something, so subtract off extra space that they seem to have
					//need double the error width to produce nicer results
					positionX -= (2 * m_errorPanel.Width);
					positionXSet = true;
				}
			}

			if (positionYSet && positionXSet)
			{
				m_errorPanel.Location = new Point(m_errorPanelOffset.X + positionX, m_errorPanelOffset.Y + positionY);
			}

			return (positionYSet && positionXSet);
		}

		private void UpdateErrorProviderText(string message)
		{
			UpdateErrorProviderText(message, true);
		}

		private void UpdateErrorProviderText(string message, bool updateLastErrorText)
		{
			ErrorProviderShowLongerTip.SetError(m_errorProvider, m_errorPanel, message);

			if (updateLastErrorText)
			{
				m_lastErrorText = message;
			}
		}

		protected override void OnScroll(ScrollEventArgs e)
		{
			base.OnScroll (e);
			OnRowPositionChanged();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			OnRowPositionChanged();
		}

		/// <summary>
		/// Keeps the icon on its row after a scroll or resize, and puts back the real message once
		/// the row is visible again.
		/// </summary>
		private void OnRowPositionChanged()
		{
			if (m_errorPanel.Visible)
			{
				if (UpdateErrorProviderPanelLocation(m_lastErrorRowIndex, m_lastErrorColumnIndex))
				{
					UpdateErrorProviderText(m_lastErrorText, false);
				}
			}
		}

		#endregion

		#region Clipboard Copy/Paste for DataGridViews

		public override DataObject GetClipboardContent()
		{
			DataObject dataObject = base.GetClipboardContent();

			if (dataObject != null)
			{
				string value = dataObject.GetText();
				if (!string.IsNullOrEmpty(value))
				{
					// With no newline, the whole value is the last line.
					int lastNewLineIndex = value.LastIndexOf(Environment.NewLine);
					string lastLine = lastNewLineIndex < 0 ? value : value.Substring(lastNewLineIndex + Environment.NewLine.Length);

					string[] cellValues = lastLine.Split('\t');
					// Splits the last copied line on tabs and keeps only the current cell's text;
					// an empty value leaves the full copy as it is.
					if (cellValues.Length > CurrentCell.ColumnIndex)
					{
						// Indexing by column index assumes the copied line starts at column 0 and
						// has no header or hidden-column shift.
						string currentValue = cellValues[CurrentCell.ColumnIndex];
						if (!string.IsNullOrEmpty(currentValue))
						{
							dataObject.SetText(currentValue);
						}
					}
				}
			}

			return dataObject;
		}

		#endregion

		#region DisableLastChecked

		private bool disableLastChecked = false;

		public bool DisableLastChecked
		{
			get
			{
				return disableLastChecked;
			}
			set
			{
				disableLastChecked = value;
			}
		}

		/// <summary>
		/// With DisableLastChecked set, a lone ticked box in a column is disabled so it can't be
		/// unticked, and it is enabled again once a second box is ticked.
		/// </summary>
		protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
		{
			base.OnCellValueChanged (e);

			if ((e.RowIndex != -1) && (disableLastChecked == true))
			{
				if (this.Rows[e.RowIndex].Cells[e.ColumnIndex] is TorteMex.PPS.UI.Core.DataGridViewExCheckBoxCell)
				{
					int checkedCount = 0;
					DataGridViewExCheckBoxCell checkedCell = null;
					foreach(DataGridViewRow row in this.Rows)
					{
						// Every row must hold a DataGridViewExCheckBoxCell in this column, or the
						// cast throws; a Value that is not a bool counts as unticked.
						DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)row.Cells[e.ColumnIndex];
						if (cell.Value is bool && (bool)cell.Value == true)
						{
							checkedCell = cell;
							checkedCount++;
						}
					}

					if ((checkedCount == 1) && (checkedCell.Enabled == true))
					{
						checkedCell.Enabled = false;
					}
					else if (checkedCell != null)
					{
						//Another item is being checked, 
						//enable any checkbox that is currently disabled because it was checked
						foreach(DataGridViewRow row in this.Rows)
						{
							DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)row.Cells[e.ColumnIndex];
							if (!cell.Enabled && !cell.AlwaysDisabled)
							{
								cell.Enabled = true;
								// Only the first disabled, not always-disabled cell is enabled
								// again, which is the one the single-ticked rule locked.
								break;
							}
						}
					}
				}
			}
		}

		#endregion

		#region ClearSelectionWhenBackgroundClicked

		private bool m_clearSelectionWhenBackgroundClicked = false;

		public bool ClearSelectionWhenBackgroundClicked
		{
			get
			{
				return m_clearSelectionWhenBackgroundClicked;
			}
			set
			{
				m_clearSelectionWhenBackgroundClicked = value;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (this.ClearSelectionWhenBackgroundClicked)
			{
				DataGridView.HitTestInfo hitInfo = this.HitTest(e.Location.X, e.Location.Y);
				// Both indexes being -1 means a click on empty background or the top-left header
				// cell.
				if (hitInfo.ColumnIndex == -1 &&
					hitInfo.RowIndex == -1 &&
					this.ValidateParentForm())
				{
					this.ClearSelection();
				}
			}

			base.OnMouseDown (e);
		}
		#endregion
		
		#region Enabled changing 
		protected override void OnEnabledChanged(EventArgs e) {
			if (this.Enabled) {
				this.BackgroundColor = SystemColors.Window;
				this.DefaultCellStyle.ForeColor = SystemColors.ControlText;
				this.DefaultCellStyle.BackColor = SystemColors.Window;
				this.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.ControlText;
			} else {
				BackgroundColor = SystemColors.Control;
				this.DefaultCellStyle.ForeColor = SystemColors.GrayText;
				this.DefaultCellStyle.BackColor = SystemColors.Control;
				this.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.GrayText;
				this.ClearError();
				this.ClearSelection();
			}
			base.OnEnabledChanged(e);
		}
		#endregion

		#region Combo Boxing
		/// <summary>
		/// When change cell not in edit mode this puts the control in edit mode. Otherwise the 
		/// user would need to click in control to put it in edit mode.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnCurrentCellChanged(EventArgs e) {
			// Starting the edit at once opens combo cells on the first click instead of the
			// second.
			if (this.CurrentCell != null && this.CurrentCell.ColumnIndex != -1 && this.Columns[this.CurrentCell.ColumnIndex] is System.Windows.Forms.DataGridViewComboBoxColumn) {
				this.BeginEdit(true);
			}
			base.OnCurrentCellChanged(e);
		}

		/// <summary>
		/// Selects all text for the current text box in edit mode. Something like a combo box doesn't
		/// care about this since it puts the whole thing in focus when selecting field.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e) {
			base.OnCellValidating(e);
			// After a failed validation all text is selected so the user can retype it.
			if (e.Cancel) {
				TextBox textBox = this.EditingControl as TextBox;
				if (textBox != null) {
					textBox.SelectAll();
				}
			}
		}
		#endregion
	}
}
