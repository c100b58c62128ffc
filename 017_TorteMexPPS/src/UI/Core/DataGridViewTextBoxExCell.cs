using System;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Cell that hands its owning column's settings to the shared editing control.
    /// </summary>
    public class DataGridViewTextBoxExCell : DataGridViewTextBoxCell
    {
        public DataGridViewTextBoxExCell()
            : base()
        {
            
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The base call runs first, then the column settings are applied on top of what it
            // set. Mono's base call puts Mono's own text box editing control in place of the Ex
            // editing control, so there the Ex control is given the cell's text here instead.
            if (Type.GetType("Mono.Runtime") == null)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            }
            else
            {
                DataGridView.EditingControl.Text = Convert.ToString(initialFormattedValue);
            }

            // These casts throw unless the owning column is the Ex column and the grid's editing
            // control is the Ex editing control.
            DataGridViewTextBoxExColumn column = (DataGridViewTextBoxExColumn)OwningColumn;
            DataGridViewTextBoxExEditingControl ctrl = (DataGridViewTextBoxExEditingControl)DataGridView.EditingControl;

            ctrl.Type = column.Type;

            // Options are copied with CopyFrom rather than assigned, so editing the box's options
            // during an edit does not touch the column's objects.
            ctrl.StringOptions.CopyFrom(column.StringOptions);
            ctrl.IntegerOptions.CopyFrom(column.IntegerOptions);
            ctrl.UnsignedIntegerOptions.CopyFrom(column.UnsignedIntegerOptions);
            ctrl.DecimalOptions.CopyFrom(column.DecimalOptions);

            ctrl.CharacterCasing = column.CharacterCasing;

            ctrl.CommitValueOnEnterKeyPress = column.CommitValueOnEnterKeyPress;
            ctrl.AllowCopyToClipboard = column.AllowCopyToClipboard;
            ctrl.ShowToolTipOnError = column.ShowToolTipOnError;
            ctrl.ValidateInput = column.ValidateInput;
        }

        public override Type EditType
        {
            get
            {
                return typeof(DataGridViewTextBoxExEditingControl);
            }
        }
    }
}
