/*
 * Holds the per-column settings for the extended text box in a grid: input type, casing, four
 * option sets and four behaviour switches. The constructor installs DataGridViewTextBoxExCell as
 * the cell template. When a cell of this column starts an edit, that cell reads these properties
 * and copies them onto the DataGridViewTextBoxExEditingControl, so a change made here affects the
 * next edit that begins, not one already open.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace TorteMex.PPS.UI.Core
{
    public class DataGridViewTextBoxExColumn : DataGridViewColumn
    {
        private TextBoxExType m_type;
        private CharacterCasing m_characterCasing;
        /// <summary>
        /// Each option object is created once per column and never replaced. Callers and the
        /// designer change its contents, and the cell copies them into the editing control with
        /// CopyFrom instead of sharing the instance.
        /// </summary>
        private TextBoxExStringOptions m_stringOptions = new TextBoxExStringOptions();
        private TextBoxExIntegerOptions m_integerOptions = new TextBoxExIntegerOptions();
        private TextBoxExUnsignedIntegerOptions m_unsignedIntegerOptions = new TextBoxExUnsignedIntegerOptions();
        private TextBoxExDecimalOptions m_decimalOptions = new TextBoxExDecimalOptions();

        /// <summary>
        /// All four switches start as true. Type and casing start at their enum's zero value, which
        /// for CharacterCasing is Normal.
        /// </summary>
        private bool m_commitOnEnterKeyPress = true;
        private bool m_allowCopyToClipboard = true;
        private bool m_showToolTipOnError = true;
        private bool m_validateInput = true;

        /// <summary>
        /// Passing a new DataGridViewTextBoxExCell to the base makes it the cell template, so cells
        /// the grid creates for this column open the extended editing control.
        /// </summary>
        public DataGridViewTextBoxExColumn()
            : base(new DataGridViewTextBoxExCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Null goes to the base unchecked. Any other template is tested against
                // DataGridViewTextBoxExCell and refused with an InvalidCastException before the
                // base stores it.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DataGridViewTextBoxExCell)))
                {
                    throw new InvalidCastException("Must be a DataGridViewTextBoxExCell");
                }
                base.CellTemplate = value;
            }
        }

        public virtual TextBoxExType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        /// <summary>
        /// Content visibility makes the designer serialize the values inside the option object
        /// rather than assign a new one, which the get-only property could not accept.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual TextBoxExStringOptions StringOptions
        {
            get
            {
                return m_stringOptions;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual TextBoxExIntegerOptions IntegerOptions
        {
            get
            {
                return m_integerOptions;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual TextBoxExUnsignedIntegerOptions UnsignedIntegerOptions
        {
            get
            {
                return m_unsignedIntegerOptions;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual TextBoxExDecimalOptions DecimalOptions
        {
            get
            {
                return m_decimalOptions;
            }
        }

        public virtual bool CommitValueOnEnterKeyPress
        {
            get
            {
                return m_commitOnEnterKeyPress;
            }
            set
            {
                m_commitOnEnterKeyPress = value;
            }
        }

        public virtual bool AllowCopyToClipboard
        {
            get
            {
                return m_allowCopyToClipboard;
            }
            set
            {
                m_allowCopyToClipboard = value;
            }
        }

        public virtual bool ShowToolTipOnError
        {
            get
            {
                return m_showToolTipOnError;
            }
            set
            {
                m_showToolTipOnError = value;
            }
        }

        public virtual bool ValidateInput
        {
            get
            {
                return m_validateInput;
            }
            set
            {
                m_validateInput = value;
            }
        }

        public virtual CharacterCasing CharacterCasing
        {
            get
            {
                return m_characterCasing;
            }
            set
            {
                m_characterCasing = value;
            }
        }
    }
}
