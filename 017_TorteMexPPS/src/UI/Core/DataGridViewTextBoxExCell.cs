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
            // set.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // This cast throws unless the owning column is the Ex column. Under Mono the base call
            // puts Mono's own text box editing control in place of the Ex editing control: the cell
            // is then edited in that one, without the column settings.
            DataGridViewTextBoxExColumn column = (DataGridViewTextBoxExColumn)OwningColumn;
            DataGridViewTextBoxExEditingControl ctrl = DataGridView.EditingControl as DataGridViewTextBoxExEditingControl;
            if (ctrl == null)
            {
                return;
            }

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
