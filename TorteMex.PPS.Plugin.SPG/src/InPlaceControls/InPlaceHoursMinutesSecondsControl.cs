/*
 * Edits an hours:minutes:seconds value in a property grid cell with three numeric boxes and two
 * colon labels between them. Values arrive through SetDisplayValue, which splits on the colon, and
 * leave through GetDisplayValue, which reparses each box as an integer and rejoins the three
 * results. A commit or rollback raised in any box is handed to the base control for the whole
 * value, and the boxes ask the container to move focus to a neighbouring box. Entering the control
 * or pressing a key on it starts editing in the hours box, while a successful paste leaves the
 * caret in the seconds box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.SPG.Validation;
using VisualHint.SmartPropertyGrid;
using System.ComponentModel;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    public class InPlaceHoursMinutesSecondsControl : InPlaceControl
    {
        /// <summary>
        /// This character is the label text, splits incoming values and joins outgoing ones, so the
        /// three uses stay in step.
        /// </summary>
        private const char SEPARATOR = ':';
        private const int WIDTH = 15;
        private const int MARGIN = 4;
        private const int SPACING = 3;
        private const int OFFSET = 3;
        /// <summary>
        /// m_label1 sits between the hours and minutes boxes, m_label2 between minutes and seconds.
        /// </summary>
        private Label m_label1, m_label2;
        private InPlaceHoursMinutesSecondsTextBoxControl m_hoursControl, m_minutesControl, m_secondsControl;

        /// <summary>
        /// Static copies of the layout constants for code that must draw with the same geometry as
        /// this editor.
        /// </summary>
        public static char Separator { get { return SEPARATOR; } }
        public static int NumberWidth { get { return WIDTH; } }
        public static int LeftMargin { get { return MARGIN; } }
        public static int Spacing { get { return SPACING; } }
        public static int Offset { get { return OFFSET; } }

        public InPlaceHoursMinutesSecondsControl()
        {
            // labels
            m_label1 = new Label();
            m_label2 = new Label();

            InitializeLabel(m_label1);
            InitializeLabel(m_label2);

            // integers
            m_hoursControl = new InPlaceHoursMinutesSecondsTextBoxControl(0, 24, true, false);
            m_minutesControl = new InPlaceHoursMinutesSecondsTextBoxControl(0, 59, false, false);
            m_secondsControl = new InPlaceHoursMinutesSecondsTextBoxControl(0, 59, false, true);
          
            InitializeIntegerControl(m_hoursControl);
            InitializeIntegerControl(m_minutesControl);
            InitializeIntegerControl(m_secondsControl);
        }

        #region Init

        /// <summary>
        /// Gives each box the same look and the same handler methods, which tell the three boxes
        /// apart by reference. BringToFront keeps each box above the labels that overlap its right
        /// edge.
        /// </summary>
        private void InitializeIntegerControl(InPlaceHoursMinutesSecondsTextBoxControl integerControl)
        {
            integerControl.Parent = this;
            integerControl.TabStop = true;
            integerControl.BorderStyle = BorderStyle.None;
            integerControl.TextAlign = HorizontalAlignment.Center;
            integerControl.BringToFront();

            // A commit or rollback from any box applies to the whole value.
            integerControl.Commit += new CancelEventHandler(TextBox_Commit);
            integerControl.Rollback += new EventHandler(TextBox_Rollback);

            integerControl.MoveNextNumber += new EventHandler(TextBox_MoveNextNumber);
            integerControl.MovePreviousNumber += new EventHandler(TextBox_MovePreviousNumber);

            integerControl.MouseDown += new MouseEventHandler(TextBox_MouseDown);
            integerControl.KeyDown += new KeyEventHandler(TextBox_KeyDown);
        }

        #endregion Init

        #region TextBox handlers

        /// <summary>
        /// On a failed base commit the event is cancelled and the sender's text is selected for
        /// retyping. The direct cast relies on this handler being attached only to the three boxes.
        /// </summary>
        private void TextBox_Commit(object sender, CancelEventArgs e)
        {
            if (!Commit())
            {
                e.Cancel = true;
                ((InPlaceHoursMinutesSecondsTextBoxControl)sender).SelectAll();
            }
        }

        private void TextBox_Rollback(object sender, EventArgs e)
        {
            Rollback();
        }

        /// <summary>
        /// Seconds moves back to minutes and minutes to hours; hours has no left neighbour, so its
        /// request does nothing.
        /// </summary>
        private void TextBox_MovePreviousNumber(object sender, EventArgs e)
        {
            TextBox textBoxToSelect = null;
            if (object.ReferenceEquals(sender, m_minutesControl)) textBoxToSelect = m_hoursControl;
            else if (object.ReferenceEquals(sender, m_secondsControl)) textBoxToSelect = m_minutesControl;

            if (textBoxToSelect != null)
            {
                textBoxToSelect.Focus();
                textBoxToSelect.SelectAll();
            }
        }

        /// <summary>
        /// Hours moves on to minutes and minutes to seconds; a request from the seconds box is
        /// ignored.
        /// </summary>
        private void TextBox_MoveNextNumber(object sender, EventArgs e)
        {
            TextBox textBoxToSelect = null;
            if (object.ReferenceEquals(sender, m_hoursControl)) textBoxToSelect = m_minutesControl;
            else if (object.ReferenceEquals(sender, m_minutesControl)) textBoxToSelect = m_secondsControl;

            if (textBoxToSelect != null)
            {
                textBoxToSelect.Focus();
                textBoxToSelect.SelectAll();
            }
        }

        private void TextBox_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        #endregion TextBox handlers

        #region Other

        private void InitializeLabel(Label label)
        {
            label.Parent = this;
            label.AutoSize = true;
            label.Text = SEPARATOR.ToString();
        }

        /// <summary>
        /// Null or empty input clears all three boxes, so an unset value shows as blank. Otherwise
        /// only a string of exactly three colon-separated parts is applied: "12:30:05" fills the
        /// boxes, while "12:30" leaves them as they were.
        /// </summary>
        protected override void SetDisplayValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                m_hoursControl.Text = string.Empty;
                m_minutesControl.Text = string.Empty;
                m_secondsControl.Text = string.Empty;
                return;
            }

            string[] cells = value.Split(SEPARATOR);
            if (cells.Length == 3)
            {
                m_hoursControl.Text = cells[0];
                m_minutesControl.Text = cells[1];
                m_secondsControl.Text = cells[2];
            }
        }

        /// <summary>
        /// Each box is parsed as an integer, and a blank or unparsable box is marked -1 and written
        /// back as empty. If all three boxes fail, the result is the empty string rather than "::".
        /// Because parsed numbers are reformatted, leading zeros drop: boxes holding 07, nothing
        /// and 05 give "7::5".
        /// </summary>
        protected override string GetDisplayValue()
        {
            string result = string.Empty;
            int hoursInt;
            if (!Int32.TryParse(m_hoursControl.Text, out hoursInt)) hoursInt = -1;
            int minutesInt;
            if (!Int32.TryParse(m_minutesControl.Text, out minutesInt)) minutesInt = -1;
            int secondsInt;
            if (!Int32.TryParse(m_secondsControl.Text, out secondsInt)) secondsInt = -1;

            if (hoursInt != -1 || minutesInt != -1 || secondsInt != -1)
            {
                result = string.Join(SEPARATOR.ToString(), new string[] { hoursInt == -1 ? string.Empty : hoursInt.ToString(),
                    minutesInt == -1 ? string.Empty : minutesInt.ToString(),
                    secondsInt == -1 ? string.Empty : secondsInt.ToString()});
            }
            return result;
        }

        /// <summary>
        /// Boxes sit at X = LeftMargin + n * (NumberWidth + Spacing) for n from 0, which gives 4,
        /// 22 and 40, each 15 wide. Each label starts Offset pixels before the preceding box's
        /// right edge, at 16 and 34, so the colon lands in the 3-pixel gap.
        /// </summary>
        public override void RepositionChildren()
        {
            base.RepositionChildren();

            int top = this.ClientRectangle.Top;

            m_hoursControl.Location = new System.Drawing.Point(LeftMargin, top);
            m_hoursControl.Width = NumberWidth;
            m_label1.Location = new System.Drawing.Point(m_hoursControl.Location.X + m_hoursControl.Width - Offset, top);
            m_minutesControl.Location = new System.Drawing.Point(m_hoursControl.Location.X + m_hoursControl.Width + Spacing, top);
            m_minutesControl.Width = NumberWidth;
            
            m_label2.Location = new System.Drawing.Point(m_minutesControl.Location.X + m_minutesControl.Width - Offset, top);
            m_secondsControl.Location = new System.Drawing.Point(m_minutesControl.Location.X + m_minutesControl.Width + Spacing, top);
            m_secondsControl.Width = NumberWidth;
        }

        /// <summary>
        /// Runs the base paste handling first. If the hours-minutes-seconds parser then returns an
        /// array, its first three numbers are written into the boxes and the caret is placed at the
        /// end of the seconds box. A null result leaves the boxes as they are.
        /// </summary>
        protected override void OnTextPasting(string text)
        {
            base.OnTextPasting(text);
            int[] val = HoursMinutesSecondsPropertyValidatorAttribute.Parse(text);
            if (val != null)
            {
                m_hoursControl.Text = val[0].ToString();
                m_minutesControl.Text = val[1].ToString();
                m_secondsControl.Text = val[2].ToString();
                m_secondsControl.Focus();
                m_secondsControl.SelectionStart = m_secondsControl.Text.Length;
                m_secondsControl.SelectionLength = 0;
            }
        }
        /// <summary>
        /// A wheel request is consumed: focus goes to the hours box with its text selected and true
        /// is returned, so the base class does not scroll the value. Every other source keeps the
        /// base behaviour.
        /// </summary>
        public override bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            bool processed = false;

            if (source == ScrollValueOnDoubleClickSource.MouseWheel)
            {
                m_hoursControl.Focus();
                m_hoursControl.SelectAll();
                processed = true;
            }
            else
            {
                processed = base.ScrollValueOnDoubleClick(forward, source);
            }

            return processed;
        }

        /// <summary>
        /// Focus arriving on the container is forwarded to the hours box with its text selected.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            m_hoursControl.Focus();
            m_hoursControl.SelectAll();
        }

        /// <summary>
        /// A key pressed while the container holds focus replaces the hours text with that one
        /// character and puts the caret after it, so pressing 9 starts a fresh hours entry of 9.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            m_hoursControl.Text = e.KeyChar.ToString();
            m_hoursControl.Focus();
            m_hoursControl.SelectionStart = m_hoursControl.Text.Length;
            m_hoursControl.SelectionLength = 0;
        }

        #endregion Other
    }
}
