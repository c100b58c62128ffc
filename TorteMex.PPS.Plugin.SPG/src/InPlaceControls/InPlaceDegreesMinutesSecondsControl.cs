/*
 * Edits an angle as three child TextBoxEx fields (integer degrees, integer minutes and decimal
 * seconds), each followed by a °, ' or " label. SetDisplayValue fills the fields from the
 * property's display string, or from each target instance when several are selected, leaving blank
 * any field whose values differ. GetDisplayValue joins the fields back into one D° M' S" string,
 * which the base CommitChanges converts. Commit and rollback events of the fields go to the base
 * Commit and Rollback, mouse and key events are raised again on this control, and pasted text is
 * split by DegreesMinutesSecondsConverter.ParseDMSStr.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    public class InPlaceDegreesMinutesSecondsControl : InPlaceControl
    {
        /// <summary>
        /// Pixel offsets and widths of the fields. The viewer draws at DegreesX, MinutesX and
        /// SecondsX so a value shown outside editing lines up with the editor, while
        /// RepositionChildren places the seconds box right after the minutes label.
        /// </summary>
        public const int DegreesX = 5;
        public const int DegreesWidth = 22;
        public const int MinutesX = 37;
        public const int MinutesWidth = 15;
        public const int SecondsX = 62;
        public const int SecondsWidth = 40;

        private TextBoxEx m_degreesTextBox;
        private Label m_degreesLabel;
        private TextBoxEx m_minutesTextBox;
        private Label m_minutesLabel;
        private TextBoxEx m_secondsTextBox;
        private Label m_secondsLabel;

        /// <summary>
        /// The defaults leave the range open; the degrees box is bounded only once a setter runs.
        /// </summary>
        private double m_minimumValue = double.MinValue;

        public double MinimumValue
        {
            get
            {
                return m_minimumValue;
            }
            set
            {
                m_minimumValue = value;
                // The cast truncates toward zero before the margin is applied, so a minimum of
                // -180.5 becomes -180 and the box accepts down to -181. Only the degrees box is
                // bounded; minutes and seconds have no limits here.
                m_degreesTextBox.IntegerSettings.MinimumValue = (int)MinimumValue - 1; // -1 so that DD = -0, MM = 0, SS = 0 over MinimumValue is still valid
            }
        }

        private double m_maximumValue = double.MaxValue;

        public double MaximumValue
        {
            get
            {
                return m_maximumValue;
            }
            set
            {
                m_maximumValue = value;
                // Example: a maximum of 90.75 truncates to 90, and the degrees box accepts up to
                // 91.
                m_degreesTextBox.IntegerSettings.MaximumValue = (int)MaximumValue + 1; // +1 so that DD = 180, MM = 0, SS = 0 over MaximumValue is still valid
            }
        }

        /// <summary>
        /// Not stored here; the value lives on the seconds box's decimal settings.
        /// </summary>
        public int SecondsPrecision
        {
            get
            {
                return m_secondsTextBox.DecimalSettings.Precision;
            }
            set
            {
                m_secondsTextBox.DecimalSettings.Precision = value;
            }
        }

        /// <summary>
        /// Each box is created before its label. The degrees box exists once construction ends,
        /// which the MinimumValue and MaximumValue setters rely on.
        /// </summary>
        public InPlaceDegreesMinutesSecondsControl()
        {
            System.Text.StringBuilder sb;

            m_degreesTextBox = new TextBoxEx();
            InitializeTextBox(m_degreesTextBox);

            m_degreesLabel = new Label();
            sb = new System.Text.StringBuilder();
            sb.Append(new char[] { (char)0x00B0 }); // degree char
            InitializeLabel(m_degreesLabel, sb.ToString());

            m_minutesTextBox = new TextBoxEx();
            InitializeTextBox(m_minutesTextBox);

            m_minutesLabel = new Label();
            sb = new System.Text.StringBuilder();
            sb.Append(new char[] { (char)0x27 }); // single quote
            InitializeLabel(m_minutesLabel, sb.ToString());

            m_secondsTextBox = new TextBoxEx();
            InitializeTextBox(m_secondsTextBox, TextBoxExType.Decimal);

            m_secondsLabel = new Label();
            sb = new System.Text.StringBuilder();
            sb.Append(new char[] { (char)0x22 }); // double quote
            InitializeLabel(m_secondsLabel, sb.ToString());
        }

        /// <summary>
        /// AutoSize lets RepositionChildren place the next box at the label's measured right edge.
        /// </summary>
        private void InitializeLabel(Label label, string str)
        {
            label.Parent = this;
            label.AutoSize = true;
            label.Text = str;
        }

        /// <summary>
        /// Fields default to integer entry; only the seconds box is created as decimal. Each is
        /// borderless and centered, brought to front, and wired to the commit, rollback, mouse and
        /// key handlers below.
        /// </summary>
        private void InitializeTextBox(TextBoxEx textBoxEx, TextBoxExType type = TextBoxExType.Integer)
        {
            textBoxEx.Parent = this;
            textBoxEx.TabStop = true;
            textBoxEx.BorderStyle = BorderStyle.None;
            textBoxEx.BringToFront();
            textBoxEx.TextAlign = HorizontalAlignment.Center;
            textBoxEx.Type = type;

            textBoxEx.Commit += TextBoxEx_Commit;
            textBoxEx.Rollback += TextBoxEx_Rollback;
            textBoxEx.MouseDown += TextBoxEx_MouseDown;
            textBoxEx.KeyDown += TextBoxEx_KeyDown;
        }

        private void TextBoxEx_Commit(object sender, CancelEventArgs e)
        {
            // Commit returns false for a failed value in KeepFocus mode. Cancelling keeps the
            // field active, and selecting its text makes it easy to retype.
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

        /// <summary>
        /// Raising the child's mouse and key events on this control lets the grid treat them as
        /// input to the in-place control.
        /// </summary>
        private void TextBoxEx_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void TextBoxEx_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        /// <summary>
        /// Example: fields -12, 30 and 15.5 give -12° 30' 15.5". The "-" check is needed because
        /// IntegerValue of "-0" is 0, which would print without a sign.
        /// </summary>
        protected override string GetDisplayValue()
        {
            StringBuilder sb = new StringBuilder();

            // A degrees text of "-0" keeps the sign of an angle between -1 and 0.
            if (m_degreesTextBox.IntegerValue == 0 && m_degreesTextBox.Text.StartsWith("-")) sb.Append("-");
            sb.Append(m_degreesTextBox.IntegerValue.ToString());
            sb.Append((char)0x00B0); // degree char
            sb.Append(" ");
            sb.Append(m_minutesTextBox.IntegerValue.ToString());
            sb.Append((char)0x27); // single quote
            sb.Append(" ");
            sb.Append(m_secondsTextBox.DecimalValue);
            sb.Append((char)0x22); // double quote

            return sb.ToString();
        }

        /// <summary>
        /// With several targets the value argument is ignored: each target's value is read as a
        /// double and split by DDtoDMS. A field shows its value only when all targets agree, so
        /// degrees 10 and 10 show 10, while minutes 30 and 15 leave the minutes box blank.
        /// </summary>
        protected override void SetDisplayValue(string value)
        {
            bool hasMultipleValues = this.OwnerPropertyEnumerator.Property.Value.HasMultipleValues;
            if (hasMultipleValues == true)
            {
                // store values
                List<int> degreesList = new List<int>();
                List<int> minutesList = new List<int>();
                List<double> secondsList = new List<double>();

                int degrees;
                int minutes;
                double seconds;

                // process
                for (int idx = 0; idx < ((Array)OwnerPropertyEnumerator.Property.Value.TargetInstances).Length; idx++)
                {
                    // get the property value for each element in the array
                    double propertyValue = (double)OwnerPropertyEnumerator.Property.Value.GetValue(idx);

                    // separate
                    DegreesMinutesSecondsConverter.DDtoDMS(propertyValue, out degrees, out minutes, out seconds);

                    // add into respective list
                    degreesList.Add(degrees);
                    minutesList.Add(minutes);
                    secondsList.Add(seconds);
                }                

                // determine distinct values and force text or valid values to display accordingly for DEGREES
                if (degreesList.Distinct().Count() == 1)
                {
                    m_degreesTextBox.IntegerValue = degreesList[0];
                }
                else
                {
                    m_degreesTextBox.ForceText(String.Empty);
                }

                // determine distinct values and force text or valid values to display accordingly for MINUTES
                if (minutesList.Distinct().Count() == 1)
                {
                    m_minutesTextBox.IntegerValue = minutesList[0];
                }
                else
                {
                    m_minutesTextBox.ForceText(String.Empty);
                }

                // determine distinct values and force text or valid values to display accordingly for SECONDS
                if (secondsList.Distinct().Count() == 1)
                {
                    m_secondsTextBox.DecimalValue = secondsList[0];
                }
                else
                {
                    m_secondsTextBox.ForceText(String.Empty); // force text will force any value into the edit box, it will not validate it
                }
            }
            else if (String.IsNullOrEmpty(value) == true)
            {
                // An empty value for a single target clears only the degrees box; minutes and
                // seconds keep what they held.
                m_degreesTextBox.ForceText(String.Empty);
            }
            else
            {
                // get DMS values from converting value
                int degrees;
                int minutes;
                double seconds;
                DegreesMinutesSecondsConverter.ParseDMSStr(value, out degrees, out minutes, out seconds);

                // convert values into display text
                m_degreesTextBox.IntegerValue = degrees;
                // An angle between -1 and 0 has "-0" degrees, whose sign the integer value drops.
                if (degrees == 0 && value.TrimStart().StartsWith("-")) m_degreesTextBox.ForceText("-" + m_degreesTextBox.Text);
                m_minutesTextBox.IntegerValue = minutes;
                m_secondsTextBox.DecimalValue = seconds;
            }

            // Layout is refreshed on every fill, not only on move or resize.
            RepositionChildren();
        }

        /// <summary>
        /// All parts share the client area's top edge. Labels sit at their box's right edge, and
        /// the seconds box starts at the minutes label's right edge. For example, the minutes box
        /// at 37 plus width 15 puts the minutes label at 52, and the seconds box at 52 plus that
        /// label's width.
        /// </summary>
        public override void RepositionChildren()
        {
            base.RepositionChildren();
            int topPadding = base.ClientRectangle.Top;

            m_degreesTextBox.Location = new Point(InPlaceDegreesMinutesSecondsControl.DegreesX, topPadding);
            m_degreesTextBox.Width = InPlaceDegreesMinutesSecondsControl.DegreesWidth;
            m_degreesLabel.Location = new Point(m_degreesTextBox.Right, topPadding);

            m_minutesTextBox.Location = new Point(InPlaceDegreesMinutesSecondsControl.MinutesX, topPadding);
            m_minutesTextBox.Width = InPlaceDegreesMinutesSecondsControl.MinutesWidth;
            m_minutesLabel.Location = new Point(m_minutesTextBox.Right, topPadding);

            m_secondsTextBox.Location = new Point(m_minutesLabel.Right, topPadding);
            m_secondsTextBox.Width = InPlaceDegreesMinutesSecondsControl.SecondsWidth;
            m_secondsLabel.Location = new Point(m_secondsTextBox.Right, topPadding);
        }

        /// <summary>
        /// A key typed while this control, not a field, has focus replaces the degrees text with
        /// that character and moves focus there with the caret at the end, so typing starts a new
        /// degrees value. If the degrees box is not editable, the key is not placed anywhere.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            TextBoxEx textBoxEx = null;

            if (m_degreesTextBox.IsEditable)
            {
                textBoxEx = m_degreesTextBox;
            }

            if (textBoxEx != null)
            {
                textBoxEx.Text = e.KeyChar.ToString();
                textBoxEx.Focus();
                textBoxEx.SelectionStart = textBoxEx.Text.Length;
                textBoxEx.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Each parsed part is written only if its box is editable and the part is not int.MinValue
        /// or double.MinValue; such parts leave the box as it was. A zero degrees part from text
        /// starting with "-" is written as "-0" to keep the sign. Focus then moves to the end of
        /// the seconds box.
        /// </summary>
        protected override void OnTextPasting(string text)
        {
            base.OnTextPasting(text);

            int degrees;
            int minutes;
            double seconds;

            // split the pasted text into degrees, minutes and seconds
            DegreesMinutesSecondsConverter.ParseDMSStr(text, out degrees, out minutes, out seconds);

            // insert parts individually
            if (m_degreesTextBox.IsEditable && degrees != int.MinValue) m_degreesTextBox.IntegerValue = degrees;
            if (m_degreesTextBox.IsEditable && degrees == 0 && text.TrimStart().StartsWith("-")) m_degreesTextBox.ForceText("-" + m_degreesTextBox.Text);
            if (m_minutesTextBox.IsEditable && minutes != int.MinValue) m_minutesTextBox.IntegerValue = minutes;
            if (m_secondsTextBox.IsEditable && seconds != double.MinValue) m_secondsTextBox.DecimalValue = seconds;

            // set focus to last box
            m_secondsTextBox.Focus();
            m_secondsTextBox.SelectionStart = m_secondsTextBox.Text.Length;
            m_secondsTextBox.SelectionLength = 0;
        }

        /// <summary>
        /// A double-click from the drop-down container selects the whole degrees field and reports
        /// it handled; other sources get the base answer, false.
        /// </summary>
        public override bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            bool result = false;
            if (source == ScrollValueOnDoubleClickSource.DropDownContainer)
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

        /// <summary>
        /// The base records that focus is inside, and entering then always lands in the degrees
        /// field with its text selected.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            m_degreesTextBox.Focus();
            m_degreesTextBox.SelectAll();
        }
    }
}
