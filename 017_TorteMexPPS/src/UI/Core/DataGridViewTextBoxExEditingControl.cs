/*
 * Serves as the grid's editor for DataGridViewTextBoxExCell by adding IDataGridViewEditingControl
 * to TextBoxEx. The grid gives it an owner and a row, pushes the cell style and value in, and then
 * calls PrepareEditingControlForEdit. Each text change then marks the value changed and the
 * current cell dirty, and Escape cancels the edit through the grid.
 */
using System;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    public class DataGridViewTextBoxExEditingControl : TextBoxEx, IDataGridViewEditingControl
    {
        private DataGridView m_dataGridView;
        private bool m_valueChanged;
        /// <summary>
        /// Stays -1 until the grid assigns a row through EditingControlRowIndex.
        /// </summary>
        private int m_rowIndex = -1;

        public DataGridViewTextBoxExEditingControl()
            : base()
        {
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool processed = false;

            // Escape is handled here so that the grid's CancelEdit restores the cell. With no
            // owning grid, the key is reported unprocessed and TextBoxEx never sees it.
            if (keyData == Keys.Escape)
            {
                if (m_dataGridView != null)
                {
                    m_dataGridView.CancelEdit();
                    processed = true;
                }
            }
            else
            {
                processed = base.ProcessCmdKey(ref msg, keyData);
            }

            return processed;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Only the font and colours come from the style. Alignment, padding and wrapping are
            // not applied.
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

        public DataGridView EditingControlDataGridView
        {
            get
            {
                return m_dataGridView;
            }
            set
            {
                m_dataGridView = value;
            }
        }

        public object EditingControlFormattedValue
        {
            get
            {
                return Text;
            }
            set
            {
                // A null value clears the text.
                Text = value == null ? string.Empty : value.ToString();
            }
        }

        public int EditingControlRowIndex
        {
            get
            {
                return m_rowIndex;
            }
            set
            {
                m_rowIndex = value;
            }
        }

        public bool EditingControlValueChanged
        {
            get
            {
                return m_valueChanged;
            }
            set
            {
                m_valueChanged = value;
            }
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Masking with KeyCode drops the modifiers, so Shift+Left still matches and stays with
            // the text box. The listed keys always stay with the control. Any other key goes to
            // the control only when the grid does not want it.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Escape:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Right:
                case Keys.Delete:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public Cursor EditingPanelCursor
        {
            get
            {
                return Cursor;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Mono's grid does not focus the editing control: its own text box control takes the
            // focus here, and so does this one.
            Focus();
            if (selectAll)
            {
                SelectAll();
            }
            else
            {
                // Without select-all, the caret goes after the last character with nothing
                // selected: for "abc" it sits at 3.
                SelectionStart = Text.Length;
                SelectionLength = 0;
            }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Mono's grid disposes its editing control when an edit ends: the error icon, drawn
            // in the grid, goes with it.
            if (disposing)
            {
                HideError();
            }
            base.Dispose(disposing);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Every text change, typed or set in code, raises the flag, which is cleared only
            // through the EditingControlValueChanged setter. Marking the cell dirty lets the grid
            // commit the new value, and both steps run before the base raises TextChanged to
            // handlers.
            m_valueChanged = true;

            if (m_dataGridView != null)
            {
                m_dataGridView.NotifyCurrentCellDirty(true);
            }

            base.OnTextChanged(e);
        }
    }
}
