/*
 * Edits a six-part colon-separated hexadecimal string inside a property grid cell, using six
 * two-character segment boxes with five colon labels laid between them. The grid's value comes in
 * through SetDisplayValue, which splits on the colon, and goes back out through GetDisplayValue,
 * which rejoins the segments. A commit or rollback raised by any segment is routed to the base
 * control's Commit and Rollback for the whole value. Segments signal when the caret should move to
 * a neighbour, and the container moves focus to that neighbour and selects its text. The layout
 * constants are exposed as static properties so HexadecimalStringPropertyViewer can draw the
 * unedited value with matching geometry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.SPG.Validation;
using VisualHint.SmartPropertyGrid;
using System.ComponentModel;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    internal class InPlaceHexadecimalStringControl : InPlaceControl
    {
        /// <summary>
        /// The same character is the text of every label, splits incoming values and joins outgoing
        /// ones, so changing it changes the value format in both directions.
        /// </summary>
        private const char SEPARATOR = ':';
        private const int MARGIN = 4;
        private const int SPACING = 3;
        private const int WIDTH = 20;
        private const int OFFSET = 3;
        /// <summary>
        /// Label n sits between segment n and segment n+1, so there is one label fewer than
        /// segments.
        /// </summary>
        private Label m_label1, m_label2, m_label3, m_label4, m_label5;
        private InPlaceHexadecimalSegmentControl m_textBox1, m_textBox2, m_textBox3, m_textBox4, m_textBox5, m_textBox6;

        /// <summary>
        /// Read from the resource once per instance and handed to every segment as its set of
        /// accepted input characters.
        /// </summary>
        private string ALLOWED_CHARS = SPGResource.NumericPlusUpperLowerCaseABCDEF;

        /// <summary>
        /// Static read-only copies of the layout constants, so the viewer can draw the unedited
        /// value with the same spacing as this editor.
        /// </summary>
        public static char Separator { get { return SEPARATOR; } }
        public static int LeftMargin { get { return MARGIN; } }
        public static int Spacing { get { return SPACING; } }
        public static int OctetWidth { get { return WIDTH; } }
        public static int Offset { get { return OFFSET; } }

        public InPlaceHexadecimalStringControl()
            : base()
        {
            // labels
            m_label1 = new Label();
            m_label2 = new Label();
            m_label3 = new Label();
            m_label4 = new Label();
            m_label5 = new Label();

            InitializeLabel(m_label1);
            InitializeLabel(m_label2);
            InitializeLabel(m_label3);
            InitializeLabel(m_label4);
            InitializeLabel(m_label5);

            // text boxes
            m_textBox1 = new InPlaceHexadecimalSegmentControl(1, true, false);
            m_textBox2 = new InPlaceHexadecimalSegmentControl(2);
            m_textBox3 = new InPlaceHexadecimalSegmentControl(3);
            m_textBox4 = new InPlaceHexadecimalSegmentControl(4);
            m_textBox5 = new InPlaceHexadecimalSegmentControl(5);
            m_textBox6 = new InPlaceHexadecimalSegmentControl(6, false, true);

            // Every segment gets identical setup and the same handler methods, and those handlers
            // tell the segments apart by reference.
            InitializeTextBox(m_textBox1);
            InitializeTextBox(m_textBox2);
            InitializeTextBox(m_textBox3);
            InitializeTextBox(m_textBox4);
            InitializeTextBox(m_textBox5);
            InitializeTextBox(m_textBox6);
        }

        #region Init

        private void InitializeLabel(Label label)
        {
            // Setting Parent adds the label to this control's children; AutoSize lets it shrink to
            // the width of the single separator character.
            label.Parent = this;
            label.AutoSize = true;
            label.Text = SEPARATOR.ToString();
        }

        private void InitializeTextBox(InPlaceHexadecimalSegmentControl textBox)
        {
            textBox.Parent = this;
            textBox.TabStop = true;
            textBox.BorderStyle = BorderStyle.None;
            textBox.TextAlign = HorizontalAlignment.Center;
            // BringToFront keeps the segment above the labels in z-order, so where a label
            // overlaps the last Offset pixels of a segment the segment is drawn on top.
            textBox.BringToFront();
            // Typed letters are converted to capitals, and MaxLength of 2 limits what the user can
            // type into a segment to one two-character octet.
            textBox.CharacterCasing = CharacterCasing.Upper;
            textBox.MaxLength = 2;

            textBox.AllowCharacters = ALLOWED_CHARS;

            // Commit and Rollback from any segment act on the whole control, not on that segment
            // alone.
            textBox.Commit += new CancelEventHandler(TextBox_Commit);
            textBox.Rollback += new EventHandler(TextBox_Rollback);

            textBox.MoveNextOctet += new EventHandler(TextBox_MoveNextOctet);
            textBox.MovePreviousOctet += new EventHandler(TextBox_MovePreviousOctet);

            // Mouse and key presses inside a segment are re-raised as this control's own events,
            // so code listening on the container also sees them.
            textBox.MouseDown += new MouseEventHandler(TextBox_MouseDown);
            textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
        }

        #endregion Init

        #region TextBox handlers

        /// <summary>
        /// Runs the base commit for the whole value; on failure it cancels the segment's event and
        /// selects the sender's text so the user can retype it.
        /// </summary>
        private void TextBox_Commit(object sender, CancelEventArgs e)
        {
            if (!Commit())
            {
                e.Cancel = true;
                // These checks compare exact runtime types, so a sender of a derived type is
                // neither cast nor selected.
                if (sender.GetType().Equals(typeof(InPlaceHexadecimalSegmentControl)))
                {
                    ((InPlaceHexadecimalSegmentControl)sender).SelectAll();
                }
                else if (sender.GetType().Equals(typeof(InPlaceTextBoxControl)))
                {
                    ((InPlaceTextBoxControl)sender).SelectAll();
                }
            }
        }

        private void TextBox_Rollback(object sender, EventArgs e)
        {
            Rollback();
        }

        /// <summary>
        /// Maps each segment to its left neighbour; segment 1 has none, so for it nothing is
        /// selected and focus stays where it is.
        /// </summary>
        private void TextBox_MovePreviousOctet(object sender, EventArgs e)
        {
            TextBox textBoxToSelect = null;
            if (object.ReferenceEquals(sender, m_textBox2)) textBoxToSelect = m_textBox1;
            else if (object.ReferenceEquals(sender, m_textBox3)) textBoxToSelect = m_textBox2;
            else if (object.ReferenceEquals(sender, m_textBox4)) textBoxToSelect = m_textBox3;
            else if (object.ReferenceEquals(sender, m_textBox5)) textBoxToSelect = m_textBox4;
            else if (object.ReferenceEquals(sender, m_textBox6)) textBoxToSelect = m_textBox5;    
            
            if (textBoxToSelect != null)
            {
                textBoxToSelect.Focus();
                textBoxToSelect.SelectAll();
            }
        }

        /// <summary>
        /// Mirror of the previous-octet handler: segment 6 has no right neighbour, and a sender
        /// that is not one of the segments is ignored.
        /// </summary>
        private void TextBox_MoveNextOctet(object sender, EventArgs e)
        {
            TextBox textBoxToSelect = null;
            if (object.ReferenceEquals(sender, m_textBox1)) textBoxToSelect = m_textBox2;
            else if (object.ReferenceEquals(sender, m_textBox2)) textBoxToSelect = m_textBox3;
            else if (object.ReferenceEquals(sender , m_textBox3)) textBoxToSelect = m_textBox4;
            else if (object.ReferenceEquals(sender, m_textBox4)) textBoxToSelect = m_textBox5;
            else if (object.ReferenceEquals(sender, m_textBox5)) textBoxToSelect = m_textBox6; 
            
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

        /// <summary>
        /// Always returns six parts joined by five colons, even when segments are blank: six empty
        /// boxes give ":::::".
        /// </summary>
        protected override string GetDisplayValue()
        {
            string result = string.Empty;
            
            result = string.Join(SEPARATOR.ToString(), new string[] { m_textBox1.Text, m_textBox2.Text, m_textBox3.Text, m_textBox4.Text, m_textBox5.Text, m_textBox6.Text });
            
            return result;
        }

        /// <summary>
        /// Null or empty input returns early and leaves the current segment texts in place.
        /// Otherwise the value must split into exactly six parts: "0A:1B:2C:3D:4E:5F" fills the
        /// boxes in order, while a five- or seven-part string changes nothing. Parts are assigned
        /// to Text as they are, and MaxLength only limits typing, so no length check happens here.
        /// </summary>
        protected override void SetDisplayValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            string[] segments = value.Split(SEPARATOR);
            if (segments.Length == 6)
            {
                m_textBox1.Text = segments[0];
                m_textBox2.Text = segments[1];
                m_textBox3.Text = segments[2];
                m_textBox4.Text = segments[3];
                m_textBox5.Text = segments[4];
                m_textBox6.Text = segments[5];
            }
        }

        /// <summary>
        /// Lays segments left to right at X = LeftMargin + (n-1) * (OctetWidth + Spacing), which
        /// gives 4, 27, 50, 73, 96 and 119, each 20 wide. Each label starts Offset pixels before
        /// its segment's right edge, at 21, 44, 67, 90 and 113, so the colon sits in the 3-pixel
        /// gap and slightly over the segment end. Every child is placed at the client area's top.
        /// </summary>
        public override void RepositionChildren()
        {
            base.RepositionChildren();

            int top = this.ClientRectangle.Top;
            
            //position each textbox with a label in between
            //each label is a place holder for the segment separator ":"
            m_textBox1.Location = new System.Drawing.Point(LeftMargin, top);
            m_textBox1.Width = OctetWidth;

            m_label1.Location = new System.Drawing.Point(m_textBox1.Location.X + m_textBox1.Width - Offset, top);

            m_textBox2.Location = new System.Drawing.Point(m_textBox1.Location.X + m_textBox1.Width + Spacing, top);
            m_textBox2.Width = OctetWidth;

            m_label2.Location = new System.Drawing.Point(m_textBox2.Location.X + m_textBox2.Width - Offset, top);
            
            m_textBox3.Location = new System.Drawing.Point(m_textBox2.Location.X + m_textBox2.Width + Spacing, top);
            m_textBox3.Width = OctetWidth;

            m_label3.Location = new System.Drawing.Point(m_textBox3.Location.X + m_textBox3.Width - Offset, top);

            m_textBox4.Location = new System.Drawing.Point(m_textBox3.Location.X + m_textBox3.Width + Spacing, top);
            m_textBox4.Width = OctetWidth;

            m_label4.Location = new System.Drawing.Point(m_textBox4.Location.X + m_textBox4.Width - Offset, top);

            m_textBox5.Location = new System.Drawing.Point(m_textBox4.Location.X + m_textBox4.Width + Spacing, top);
            m_textBox5.Width = OctetWidth;

            m_label5.Location = new System.Drawing.Point(m_textBox5.Location.X + m_textBox5.Width - Offset, top);

            m_textBox6.Location = new System.Drawing.Point(m_textBox5.Location.X + m_textBox5.Width + Spacing, top);
            m_textBox6.Width = OctetWidth;
        }

        /// <summary>
        /// Reading reports the segment's Editable flag, while writing sets its Enabled flag; the
        /// same pattern repeats for all six segments.
        /// </summary>
        public bool Octet1Enabled
        {
            get { return m_textBox1.Editable; }
            set { m_textBox1.Enabled = value; }
        }

        public bool Octet2Enabled
        {
            get { return m_textBox2.Editable; }
            set { m_textBox2.Enabled = value; }
        }

        public bool Octet3Enabled
        {
            get { return m_textBox3.Editable; }
            set { m_textBox3.Enabled = value; }
        }

        public bool Octet4Enabled
        {
            get { return m_textBox4.Editable; }
            set { m_textBox4.Enabled = value; }
        }

        public bool Octet5Enabled
        {
            get { return m_textBox5.Editable; }
            set { m_textBox5.Enabled = value; }
        }

        public bool Octet6Enabled
        {
            get { return m_textBox6.Editable; }
            set { m_textBox6.Enabled = value; }
        }

        /// <summary>
        /// A key pressed while the container itself has focus becomes the entire text of segment 1,
        /// and the caret is placed after it so further typing continues there; pressing 7 when
        /// segment 1 holds 3F leaves it holding 7.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            m_textBox1.Text = e.KeyChar.ToString();
            m_textBox1.Focus();                             
            m_textBox1.SelectionStart = m_textBox1.Text.Length;
            m_textBox1.SelectionLength = 0;
        }

        /// <summary>
        /// Acts only when the parser returns an array: each of its first six numbers is written
        /// with int.ToString into the matching segment, and the caret is then placed at the end of
        /// segment 6. A null result leaves every segment unchanged.
        /// </summary>
        protected void OnTextPasting(string text)
        {
            int[] val = TorteMex.PPS.Plugin.SPG.Validation.IPAddressPropertyValidator.Parse(text);
            if (val != null)
            {
                m_textBox1.Text = val[0].ToString();
                m_textBox2.Text = val[1].ToString();
                m_textBox3.Text = val[2].ToString();
                m_textBox4.Text = val[3].ToString();
                m_textBox5.Text = val[4].ToString();
                m_textBox6.Text = val[5].ToString();
                m_textBox6.Focus();
                m_textBox6.SelectionStart = m_textBox6.Text.Length;
                m_textBox6.SelectionLength = 0;

            }
        }

        /// <summary>
        /// A mouse-wheel request is absorbed here: focus moves to segment 1 with its text selected
        /// and true is returned, so the base class does not step the value. Every other source
        /// keeps the base behaviour.
        /// </summary>
        public override bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            bool processed = false;

            if (source == ScrollValueOnDoubleClickSource.MouseWheel)
            {
                m_textBox1.Focus();
                m_textBox1.SelectAll();
                processed = true;
            }
            else
            {
                processed = base.ScrollValueOnDoubleClick(forward, source);
            }

            return processed;
        }

        /// <summary>
        /// Focus arriving on the container is passed straight to segment 1 with its text selected,
        /// so tabbing into the cell starts editing at the first octet.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            m_textBox1.Focus();
            m_textBox1.SelectAll();
        }

    }
}
