/*
 * Edits a Double angle inside a property-grid cell as a borderless TextBoxEx followed by a
 * degree-sign Label. The grid pushes text in through SetDisplayValue and reads back the text box
 * value reformatted to its precision; range and precision live in the text box's DecimalSettings.
 * Enter or Escape in the text box reach the inherited Commit and Rollback. Focus, keys and pastes
 * that land on the control itself are forwarded into the text box, and each display update
 * re-measures the text box and moves the label to its right edge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    public class InPlaceDecimalDegreesControl : InPlaceControl
    {
        #region Members

        private Label m_degreesLabel;
        private TextBoxEx m_degreesTextBox;
        #endregion Members

        #region Constructor

        public InPlaceDecimalDegreesControl()
        {
            m_degreesLabel = new Label();
            InitializeLabel(m_degreesLabel);

            m_degreesTextBox = new TextBoxEx();
            InitializeTextBox(m_degreesTextBox);
        }

        #endregion Constructor

        #region Initialization methods

        private void InitializeLabel(Label label)
        {
            label.Parent = this;
            label.AutoSize = true;
            label.Text = "°"; // UnitsExpert method GetWorkingValueUnitSuffix()
        }

        private void InitializeTextBox(TextBoxEx textBoxEx)
        {
            textBoxEx.Parent = this;
            textBoxEx.TabStop = true;
            textBoxEx.BorderStyle = BorderStyle.None;
            textBoxEx.BringToFront();
            // The Decimal type routes IsAllowed, FormattedValue and DefaultText to
            // DecimalSettings, which the range and precision properties below read and write.
            textBoxEx.Type = TextBoxExType.Decimal;


            // Setup the events
            textBoxEx.Commit += TextBoxEx_Commit;
            textBoxEx.Rollback += TextBoxEx_Rollback;

            // Re-raising MouseDown and KeyDown on this control lets handlers of the in-place
            // control see input aimed at the text box.
            textBoxEx.MouseDown += TextBoxEx_MouseDown;
            textBoxEx.KeyDown += TextBoxEx_KeyDown;
        }

        #endregion Initialization methods

        #region Properties

        public Double MinimumValue
        {
            get
            {
                return m_degreesTextBox.DecimalSettings.MinimumValue;
            }
            set
            {
                m_degreesTextBox.DecimalSettings.MinimumValue = value;
            }
        }
        public Double MaximumValue
        {
            get
            {
                return m_degreesTextBox.DecimalSettings.MaximumValue;
            }
            set
            {
                m_degreesTextBox.DecimalSettings.MaximumValue = value;
            }
        }
        public int Precision
        {
            get
            {
                return m_degreesTextBox.DecimalSettings.Precision;
            }
            set
            {
                m_degreesTextBox.DecimalSettings.Precision = value;
            }
        }
        #endregion Properties

        #region Event handlers

        /// <summary>
        /// When the inherited Commit() returns false, setting Cancel makes the text box consume the
        /// key, and selecting all lets the user retype the rejected value at once.
        /// </summary>
        private void TextBoxEx_Commit(object sender, CancelEventArgs e)
        {
            if (Commit() == false)
            {
                e.Cancel = true;
                ((TextBoxEx)sender).SelectAll();
            }
        }

        private void TextBoxEx_Rollback(object sender, EventArgs e)
        {
            Rollback();
        }

        private void TextBoxEx_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void TextBoxEx_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        #endregion Event handlers

        #region Overriden methods
        #region Values

        protected override String GetDisplayValue()
        {
            return m_degreesTextBox.FormattedValue;
        }

        protected override void SetDisplayValue(String value)
        {
            if (value != null)
            {
                // Trim removes degree signs only at the ends, so "45.5°" becomes "45.5" while an
                // inner sign stays.
                value = value.Trim(new char[] { '°' }); // UnitsExpert method RemoveWorkingValueUnitSuffix()
            }

            // For a multi-selection the incoming string is ignored, and each target instance's
            // value is read from the property and cast to Double.
            bool hasMutltipleValues = OwnerPropertyEnumerator.Property.Value.HasMultipleValues;

            if (hasMutltipleValues == true)
            {
                // Check if all values are the same
                List<Double> values = new List<Double>();
                for (int i = 0; i < OwnerPropertyEnumerator.Property.Value.TargetInstances.Length; i++)
                {
                    Double curValue = (double)OwnerPropertyEnumerator.Property.Value.GetValue(i);
                    values.Add(curValue);
                }

                // If all values are the same, use the value, otherwise clear the text
                if (values.Distinct().Count() == 1)
                {
                    m_degreesTextBox.DecimalValue = values[0];
                }
                else
                {
                    // ForceText is used because the validating Text setter refuses an empty
                    // string, and OnTextChanged would otherwise refill the emptied box with
                    // DefaultText.
                    m_degreesTextBox.ForceText(String.Empty);
                }
            }
            else if (String.IsNullOrEmpty(value))
            {
                m_degreesTextBox.ForceText(String.Empty);
            }
            else
            {
                // The Text setter checks range and precision; refused text leaves the previous
                // value in place, selected.
                m_degreesTextBox.Text = value;
            }

            RepositionChildren();
        }

        #endregion Values

        #region Sizing
        /// <summary>
        /// The text box sits 5 pixels from the left and is sized to its measured text, but never
        /// under 40 pixels. Adding 0.5 before truncating rounds to the nearest pixel, so a width of
        /// 57.6 gives 58 and 30.2 is widened to 40. The label starts at the text box's right edge.
        /// </summary>
        public override void RepositionChildren()
        {
            base.RepositionChildren();

            int textHeight = this.ClientRectangle.Top;

            m_degreesTextBox.Location = new System.Drawing.Point(5, textHeight);

            using (System.Drawing.Graphics gfx = m_degreesTextBox.CreateGraphics())
            {
                // Shrink TextBox to only be as wide as need
                m_degreesTextBox.Width = Math.Max(40, (int)(gfx.MeasureString(m_degreesTextBox.Text, m_degreesTextBox.Font).Width + 0.5 /*Round up*/));
            }

            m_degreesLabel.Location = new System.Drawing.Point(m_degreesTextBox.Location.X + m_degreesTextBox.Width, textHeight);
        }
        #endregion Sizing

        #region User input
        /// <summary>
        /// A key typed while the control itself has focus replaces the whole value through the
        /// validating Text setter. Focus then moves into the text box with the caret at the end; a
        /// non-editable box is left untouched.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            TextBoxEx textBoxExFitting = null;

            if (m_degreesTextBox.IsEditable == true)
                textBoxExFitting = m_degreesTextBox;

            if (textBoxExFitting != null)
            {
                textBoxExFitting.Text = e.KeyChar.ToString();
                textBoxExFitting.Focus();
                textBoxExFitting.SelectionStart = textBoxExFitting.Text.Length;
                textBoxExFitting.SelectionLength = 0;
            }
        }

        protected override void OnTextPasting(String text)
        {
            base.OnTextPasting(text);

            if (m_degreesTextBox.IsEditable == true)
                m_degreesTextBox.Text = text;

            m_degreesTextBox.Focus();
            m_degreesTextBox.SelectionStart = m_degreesTextBox.Text.Length;
            m_degreesTextBox.SelectionLength = 0;
        }

        /// <summary>
        /// A double-click from the grid focuses the text box and selects all of it instead of
        /// changing the value, and returns true; other sources keep the base behaviour.
        /// </summary>
        public override bool ScrollValueOnDoubleClick(Boolean forward,
            ScrollValueOnDoubleClickSource source)
        {
            Boolean result = false;

            if (source == ScrollValueOnDoubleClickSource.Grid)
            {
                m_degreesTextBox.Focus();
                m_degreesTextBox.SelectAll();
                result = true;
            }
            else
            {
                result = base.ScrollValueOnDoubleClick(forward, source);
            }

            return result;
        }

        #endregion User input

        #region Misc events
        /// <summary>
        /// Focus entering the control is handed to the text box with its contents selected, so
        /// typing replaces the value.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            m_degreesTextBox.Focus();
            m_degreesTextBox.SelectAll();
        }
        #endregion Misc events

        #endregion
    }
}
