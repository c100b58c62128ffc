using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Plugin.SPG.Validation;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    /// <summary>
    /// A <see cref="T:VisualHint.SmartPropertyGrid.InPlaceControl"/> that represents an IPAddress with a '-' such as 0.0.0.0-255.255.255.255
    /// </summary>
    public class InPlaceIPAddressRangeControl
        :InPlaceControl
    {
        private const char DOT_SEPARATOR = '.';
        private const char SEPATATOR = '-';
        /// <summary>
        /// RepositionChildren starts each row one pixel left of this margin, at
        /// ClientRectangle.Left + 3.
        /// </summary>
        private const int MARGIN = 4;
        private const int SPACING = 3;
        private const int WIDTH = 20;
        /// <summary>
        /// Each dot label starts this many pixels before the right edge of the box it follows, so a
        /// 20-pixel box at x puts its dot at x+17 and the next box at x+23.
        /// </summary>
        private const int OFFSET = 3;
        private const int heigth = 16;
        #region Instance Variables ...
        /// <summary>
        /// Dot labels of the lower-address row.
        /// </summary>
        private Label m_label1_1 = null;
        private Label m_label1_2 = null;
        private Label m_label1_3 = null;


        /// <summary>
        /// Lower-address octet boxes, from left to right.
        /// </summary>
        private InPlaceIPAddressOctetTextBox m_textBox1_1 = null;
        private InPlaceIPAddressOctetTextBox m_textBox1_2 = null;
        private InPlaceIPAddressOctetTextBox m_textBox1_3 = null;
        private InPlaceIPAddressOctetTextBox m_textBox1_4 = null;

        /// <summary>
        /// Dot labels of the upper-address row.
        /// </summary>
        private Label m_label2_1 = null;
        private Label m_label2_2 = null;
        private Label m_label2_3 = null;
        /// <summary>
        /// This rectangle is static, so all instances share it. RepositionChildren takes both the
        /// control's Height and its Location from it, so any change through ClientHeight affects
        /// every instance at its next layout.
        /// </summary>
        private static Rectangle clientControlHeight = new Rectangle (231, 426, 136, 33);


        /// <summary>
        /// Upper-address octet boxes, from left to right.
        /// </summary>
        private InPlaceIPAddressOctetTextBox m_textBox2_1 = null;
        private InPlaceIPAddressOctetTextBox m_textBox2_2 = null;
        private InPlaceIPAddressOctetTextBox m_textBox2_3 = null;
        private InPlaceIPAddressOctetTextBox m_textBox2_4 = null;
        #endregion
        /// <summary>
        /// Static read-only accessors for the constants above. GetDisplayValue and
        /// RepositionChildren read the values through these accessors.
        /// </summary>
        public static char DotSeparator
        {
            get { return DOT_SEPARATOR; }
        }

        public static char Separator
        {
            get { return SEPATATOR; }
        }

        public static int LeftMargin
        {
            get { return MARGIN; }
        }

        public static int Spacing
        {
            get { return SPACING; }
        }

        public static int OctetWidth
        {
            get { return WIDTH; }
        }

        public static int Offset
        {
            get { return OFFSET; }
        }

        public static int StandartHeight
        {
            get { return heigth; }
        }

        /// <summary>
        /// Despite its name, this property holds a whole rectangle: RepositionChildren uses its
        /// Height and its Location. The setter changes the value for all instances.
        /// </summary>
        public static Rectangle ClientHeight
        {
            get { return InPlaceIPAddressRangeControl.clientControlHeight; }
            set { InPlaceIPAddressRangeControl.clientControlHeight = value; }
        }
        

        #region ... Constructors and Initializations ...
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public InPlaceIPAddressRangeControl()
            : base()
        {
            // Labels and boxes are created in display order, and each one is parented to this
            // control before any layout happens.
            m_label1_1 = new Label();
            m_label1_2 = new Label();
            m_label1_3 = new Label();

            InitializeLabel(m_label1_1);
            InitializeLabel(m_label1_2);
            InitializeLabel(m_label1_3);

            // Only m_textBox1_1 is marked as first and only m_textBox2_4 as last. Shift+Tab and
            // Tab therefore commit and leave the control only from these two ends; from any other
            // box they move to the neighbouring box.
            m_textBox1_1 = new InPlaceIPAddressOctetTextBox(1, true, false);
            m_textBox1_2 = new InPlaceIPAddressOctetTextBox(2);
            m_textBox1_3 = new InPlaceIPAddressOctetTextBox(3);
            m_textBox1_4 = new InPlaceIPAddressOctetTextBox(4);

            InitializeTextBox(m_textBox1_1);
            InitializeTextBox(m_textBox1_2);
            InitializeTextBox(m_textBox1_3);
            InitializeTextBox(m_textBox1_4);

            m_label2_1 = new Label();
            m_label2_2 = new Label();
            m_label2_3 = new Label();

            InitializeLabel(m_label2_1);
            InitializeLabel(m_label2_2);
            InitializeLabel(m_label2_3);

            m_textBox2_1 = new InPlaceIPAddressOctetTextBox(1);
            m_textBox2_2 = new InPlaceIPAddressOctetTextBox(2);
            m_textBox2_3 = new InPlaceIPAddressOctetTextBox(3);
            m_textBox2_4 = new InPlaceIPAddressOctetTextBox(4, false, true);

            InitializeTextBox(m_textBox2_1);
            InitializeTextBox(m_textBox2_2);
            InitializeTextBox(m_textBox2_3);
            InitializeTextBox(m_textBox2_4);

        }

        /// <summary>
        /// A label only shows a dot and sizes itself to fit it. Its position is set later in
        /// RepositionChildren.
        /// </summary>
        private void InitializeLabel(Label label)
        {
            label.Parent = this;
            label.AutoSize = true;
            label.Text = DOT_SEPARATOR.ToString();
        }

        /// <summary>
        /// All eight boxes share the same handlers, and each handler tells boxes apart by comparing
        /// the sender reference.
        /// </summary>
        private void InitializeTextBox(InPlaceIPAddressOctetTextBox textBox)
        {
            // Parent must be set before Editable is ever assigned, because the Editable setter
            // copies Parent.ForeColor.
            textBox.Parent = this;
            textBox.TabStop = true;
            textBox.BorderStyle = BorderStyle.None;
            textBox.TextAlign = HorizontalAlignment.Center;
            textBox.BringToFront();

            //Events
            textBox.Commit += new CancelEventHandler(TextBox_Commit);
            textBox.Rollback += new EventHandler(TextBox_Rollback);
            textBox.MoveNextOctet += new EventHandler(TextBox_MoveNextOctet);
            textBox.MovePreviousOctet += new EventHandler(TextBox_MovePreviousOctet);
            // A box's MouseDown and KeyDown are raised again as this control's own events.
            textBox.MouseDown += new MouseEventHandler(TextBox_MouseDown);
            textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
        }

        /// <summary>
        /// When the grid's Commit returns false, the event is cancelled. For Tab and Shift+Tab this
        /// keeps focus in the control, and selecting the sender's text lets the user retype the
        /// octet.
        /// </summary>
        private void TextBox_Commit(object sender, CancelEventArgs e)
        {
            if (!Commit())
            {
                e.Cancel = true;
                ((TextBox)sender).SelectAll();

            }
        }

        private void TextBox_Rollback(object sender, EventArgs e)
        {
            Rollback();
        }


        /// <summary>
        /// Maps each box to the one before it in reading order; the first upper box goes back to
        /// the last lower box. m_textBox1_1 has no predecessor, so it leaves focus where it is.
        /// </summary>
        private void TextBox_MovePreviousOctet(object sender, EventArgs e)
        {
            TextBox _setFocusTo = null;

            if (ReferenceEquals(sender, m_textBox1_2))
            {
                _setFocusTo = m_textBox1_1;
            }
            else if (ReferenceEquals(sender, m_textBox1_3))
            {
                _setFocusTo = m_textBox1_2;
            }
            else if (ReferenceEquals(sender, m_textBox1_4))
            {
                _setFocusTo = m_textBox1_3;
            }
            else if (ReferenceEquals(sender, m_textBox2_1))
            {
                _setFocusTo = m_textBox1_4;
            }
            else if (ReferenceEquals(sender, m_textBox2_2))
            {
                _setFocusTo = m_textBox2_1;
            }
            else if (ReferenceEquals(sender, m_textBox2_3))
            {
                _setFocusTo = m_textBox2_2;
            }
            else if (ReferenceEquals(sender, m_textBox2_4))
            {
                _setFocusTo = m_textBox2_3;
            }

            // Selecting all of the target's text means the next keystroke replaces the octet
            // instead of adding to it.
            if (_setFocusTo != null)
            {
                _setFocusTo.Focus();
                _setFocusTo.SelectAll();
            }
        }

        /// <summary>
        /// Focus moves from m_textBox1_4 down to m_textBox2_1. m_textBox2_4 matches no branch, so
        /// moving past the last box does nothing.
        /// </summary>
        private void TextBox_MoveNextOctet(object sender, EventArgs e)
        {
            TextBox _setFocusTo = null;

            if (ReferenceEquals(sender, m_textBox1_1))
            {
                _setFocusTo = m_textBox1_2;
            }
            else if (ReferenceEquals(sender, m_textBox1_2))
            {
                _setFocusTo = m_textBox1_3;
            }
            else if (ReferenceEquals(sender, m_textBox1_3))
            {
                _setFocusTo = m_textBox1_4;
            }
            else if (ReferenceEquals(sender, m_textBox1_4))
            {
                _setFocusTo = m_textBox2_1;
            }
            else if (ReferenceEquals(sender, m_textBox2_1))
            {
                _setFocusTo = m_textBox2_2;
            }
            else if (ReferenceEquals(sender, m_textBox2_2))
            {
                _setFocusTo = m_textBox2_3;
            }
            else if (ReferenceEquals(sender, m_textBox2_3))
            {
                _setFocusTo = m_textBox2_4;
            }

            if (_setFocusTo != null)
            {
                _setFocusTo.Focus();
                _setFocusTo.SelectAll();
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
        #endregion

        #region ... Overrides ...


        /// <summary>
        /// Get the display value from relevant controls and returns it
        /// </summary>
        protected override string GetDisplayValue()
        {
            // A box whose text does not parse as an integer is marked -1 and written as an empty
            // part, so the dots and dash stay in place. For example, boxes 10,'',0,1 and 10,0,0,9
            // give 10..0.1-10.0.0.9.
            string rtnval = string.Empty;

            int octet1_1 = 0;
            if (!Int32.TryParse(m_textBox1_1.Text, out octet1_1))
                octet1_1 = -1;
            
            int octet1_2 = 0;
            if (!Int32.TryParse(m_textBox1_2.Text, out octet1_2))
                octet1_2 = -1;

            int octet1_3 = 0;
            if (!Int32.TryParse(m_textBox1_3.Text, out octet1_3))
                octet1_3 = -1;

            int octet1_4 = 0;
            if (!Int32.TryParse(m_textBox1_4.Text, out octet1_4))
                octet1_4 = -1;

            int octet2_1 = 0;
            if (!Int32.TryParse(m_textBox2_1.Text, out octet2_1))
                octet2_1 = -1;

            int octet2_2 = 0;
            if (!Int32.TryParse(m_textBox2_2.Text, out octet2_2))
                octet2_2 = -1;

            int octet2_3 = 0;
            if (!Int32.TryParse(m_textBox2_3.Text, out octet2_3))
                octet2_3 = -1;

            int octet2_4 = 0;
            if (!Int32.TryParse(m_textBox2_4.Text, out octet2_4))
                octet2_4 = -1;

            // One parsed octet is enough to build the whole string. Only when all eight boxes fail
            // to parse is the result empty.
            if(octet2_1 != -1 || octet2_2 != -1 || octet2_3 != -1 || octet2_4 != -1 ||
                octet1_1 != - 1 || octet1_2 != - 1 || octet1_3 != - 1 || octet1_4 != -1)
            {
                rtnval = String.Join(InPlaceIPAddressRangeControl.DotSeparator.ToString(),
                    new string[] 
                    {   
                        octet1_1 == -1 ? string.Empty : octet1_1.ToString(),
                        octet1_2 == -1 ? string.Empty : octet1_2.ToString(),
                        octet1_3 == -1 ? string.Empty : octet1_3.ToString(),
                        octet1_4 == -1 ? string.Empty : octet1_4.ToString(),
                    });

                rtnval += InPlaceIPAddressRangeControl.Separator;

                rtnval += String.Join(InPlaceIPAddressRangeControl.DotSeparator.ToString(), 
                    new string[] 
                    {   
                        octet2_1 == -1 ? string.Empty : octet2_1.ToString(),
                        octet2_2 == -1 ? string.Empty : octet2_2.ToString(),
                        octet2_3 == -1 ? string.Empty : octet2_3.ToString(),
                        octet2_4 == -1 ? string.Empty : octet2_4.ToString(),
                    });
            }

            return rtnval;
        }

        /// <summary>
        /// Gets the display value given the raw value from the grid
        /// </summary>
        protected override void SetDisplayValue(string value)
        {

            // Null or empty input clears all eight boxes through ForceText. Going through
            // ForceText skips the octet box's rule that replaces empty text with 0.
            if (String.IsNullOrEmpty(value))
            {
                m_textBox1_1.ForceText(string.Empty);
                m_textBox1_2.ForceText(string.Empty);
                m_textBox1_3.ForceText(string.Empty);
                m_textBox1_4.ForceText(string.Empty);
                
                m_textBox2_1.ForceText(string.Empty);
                m_textBox2_2.ForceText(string.Empty);
                m_textBox2_3.ForceText(string.Empty);
                m_textBox2_4.ForceText(string.Empty);
            }
            else
            {
                // Input without '-' yields a single element; the missing upper address then leaves
                // its boxes unchanged.
                string[] initializationValues = value.Split(SEPATATOR);

                
                // Each half is applied only when it has exactly four dot-separated parts;
                // otherwise that row keeps its current text. Each part goes through the box's Text
                // setter, which accepts only 0 to 255 and otherwise selects the box's existing
                // text. The setter also ignores Editable while it runs.
                string[] octet1Values = initializationValues[0].Split(DOT_SEPARATOR);

                if (octet1Values.Length == 4)
                {
                    m_textBox1_1.Text = octet1Values[0];
                    m_textBox1_2.Text = octet1Values[1];
                    m_textBox1_3.Text = octet1Values[2];
                    m_textBox1_4.Text = octet1Values[3];
                }
                string[] octet2Values = (initializationValues.Length > 1 ? initializationValues[1] : string.Empty).Split(DOT_SEPARATOR);
                if (octet2Values.Length == 4)
                {
                    m_textBox2_1.Text = octet2Values[0];
                    m_textBox2_2.Text = octet2Values[1];
                    m_textBox2_3.Text = octet2Values[2];
                    m_textBox2_4.Text = octet2Values[3];
                }
            }
        }

        public override void RepositionChildren()
        {
            base.RepositionChildren();
            // These values are assigned after the base layout call, so they replace any height or
            // location the base set.
            this.Height = ClientHeight.Height;
            this.Location = ClientHeight.Location;
            int controlsY;
            int _controlsX;
            {
              controlsY = ClientRectangle.Y;
              // Each box sits one width plus Spacing to the right of the one before it. With Left
              // at 0, the boxes land at x 3, 26, 49 and 72, and the dots at x 20, 43 and 66.
              _controlsX = ClientRectangle.Left + LeftMargin - 1;

              m_textBox1_1.Location = new Point(_controlsX, controlsY);
              m_textBox1_1.Width = OctetWidth;
               m_textBox1_1.Height = StandartHeight;

               m_label1_1.Location = new Point(m_textBox1_1.Location.X + m_textBox1_1.Width - Offset, controlsY);
              m_textBox1_2.Location = new Point(m_textBox1_1.Location.X + m_textBox1_1.Width + Spacing, controlsY);
              m_textBox1_2.Width = OctetWidth;
               m_textBox1_2.Height = StandartHeight;

               m_label1_2.Location = new Point(m_textBox1_2.Location.X + m_textBox1_2.Width - Offset, controlsY);
              m_textBox1_3.Location = new Point(m_textBox1_2.Location.X + m_textBox1_2.Width + Spacing, controlsY);
              m_textBox1_3.Width = OctetWidth;
               m_textBox1_3.Height = StandartHeight;

               m_label1_3.Location = new Point(m_textBox1_3.Location.X + m_textBox1_3.Width - Offset, controlsY);
              m_textBox1_4.Location = new Point(m_textBox1_3.Location.X + m_textBox1_3.Width + Spacing, controlsY);
              m_textBox1_4.Width = OctetWidth;
              m_textBox1_4.Height = StandartHeight;

              // The upper row starts at the Bottom of m_textBox1_4, directly below the lower row,
              // and uses the same x positions.
              controlsY = m_textBox1_4.Bottom;


              m_textBox2_1.Location = new Point(_controlsX, controlsY);
              m_textBox2_1.Width = OctetWidth;
               m_textBox2_1.Height = StandartHeight;

               m_label2_1.Location = new Point(m_textBox2_1.Location.X + m_textBox2_1.Width - Offset, controlsY);
              m_textBox2_2.Location = new Point(m_textBox2_1.Location.X + m_textBox2_1.Width + Spacing, controlsY);
              m_textBox2_2.Width = OctetWidth;
               m_textBox2_2.Height = StandartHeight;

               m_label2_2.Location = new Point(m_textBox2_2.Location.X + m_textBox2_2.Width - Offset, controlsY);
              m_textBox2_3.Location = new Point(m_textBox2_2.Location.X + m_textBox2_2.Width + Spacing, controlsY);
              m_textBox2_3.Width = OctetWidth;
              m_textBox2_3.Height = StandartHeight;

               m_label2_3.Location = new Point(m_textBox2_3.Location.X + m_textBox2_3.Width - Offset, controlsY);
              m_textBox2_4.Location = new Point(m_textBox2_3.Location.X + m_textBox2_3.Width + Spacing, controlsY);
              m_textBox2_4.Width = OctetWidth;
              m_textBox2_4.Height = StandartHeight;
            }
        }

        /// <summary>
        /// Each OctetN_MEnabled property passes straight through to the matching box's Editable.
        /// Editable false also shows that box's text in the gray-text system color.
        /// </summary>
        public bool Octet1_1Enabled
        {
            get { return m_textBox1_1.Editable; }
            set 
            {
                m_textBox1_1.Editable = value;
            }
        }

        public bool Octet1_2Enabled
        {
            get { return m_textBox1_2.Editable; }
            set
            {
                m_textBox1_2.Editable = value;
            }
        }

        /// <summary>
        /// Update paints any invalidated area at once after the size changes.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.Update();
        }

        public bool Octet1_3Enabled
        {
            get { return m_textBox1_3.Editable; }
            set
            {
                m_textBox1_3.Editable = value;
            }
        }

        public bool Octet1_4Enabled
        {
            get { return m_textBox1_4.Editable; }
            set
            {
                m_textBox1_4.Editable = value;
            }
        }

        public bool Octet2_1Enabled
        {
            get { return m_textBox2_1.Editable; }
            set
            {
                m_textBox2_1.Editable = value;
            }
        }

        public bool Octet2_2Enabled
        {
            get { return m_textBox2_2.Editable; }
            set
            {
                m_textBox2_2.Editable = value;
            }
        }

        public bool Octet2_3Enabled
        {
            get { return m_textBox2_3.Editable; }
            set
            {
                m_textBox2_3.Editable = value;
            }
        }

        public bool Octet2_4Enabled
        {
            get { return m_textBox2_4.Editable; }
            set
            {
                m_textBox2_4.Editable = value;
            }
        }

        /// <summary>
        /// A key press that reaches this control itself, rather than a box, is sent to the first
        /// editable box. That box's text is set to the typed character and the caret is placed
        /// after it. The Text setter rejects anything outside 0 to 255, so a letter leaves the
        /// box's text unchanged. If no box is editable, nothing happens.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            InPlaceIPAddressOctetTextBox _setFocusTo = null;

            // The search runs in reading order: the lower row from left to right, then the upper
            // row.
            if(m_textBox1_1.Editable)
                _setFocusTo = m_textBox1_1;
            else if(m_textBox1_2.Editable)
                _setFocusTo = m_textBox1_2;
            else if(m_textBox1_3.Editable)
                _setFocusTo = m_textBox1_3;
            else if(m_textBox1_4.Editable)
                _setFocusTo = m_textBox1_4;
            else if(m_textBox2_1.Editable)
                _setFocusTo = m_textBox2_1;
            else if(m_textBox2_2.Editable)
                _setFocusTo = m_textBox2_2;
            else if(m_textBox2_3.Editable)
                _setFocusTo = m_textBox2_3;
            else if(m_textBox2_4.Editable)
                _setFocusTo = m_textBox2_4;

            if (_setFocusTo != null)
            {
                _setFocusTo.Text = e.KeyChar.ToString();
                _setFocusTo.Focus();
                _setFocusTo.SelectionStart = _setFocusTo.Text.Length;
                _setFocusTo.SelectionLength = 0;
            }
        }

        protected override void OnTextPasting(string text)
        {
            base.OnTextPasting(text);

            //We are putting this onto one of the text boxes which will mess up the whole display churning thru the in place controls, we need to find if its a valid value to paste
            // and if it is then we need to update the display value without actually updating the datasource until we loose focus or the user hits enter


            int[] octets = IPAddressPropertyValidator.Parse(text);
            // Parse returns null for text it does not accept, in which case no box changes. Only
            // the lower-address boxes are filled, and only those that are editable; the upper row
            // keeps its text.
            if (octets != null)
            {

                if (Octet1_1Enabled)
                    m_textBox1_1.Text = octets[0].ToString();
                if (Octet1_2Enabled)
                    m_textBox1_2.Text = octets[1].ToString();
                if (Octet1_3Enabled)
                    m_textBox1_3.Text = octets[2].ToString();
                if (Octet1_4Enabled)
                    m_textBox1_4.Text = octets[3].ToString();
                m_textBox1_4.Focus();           //hack to force the parent control to take focus, otherwise the components dont appear on screen

                // The caret goes to the end of the fourth lower box, ready for further typing
                // there.
                m_textBox1_4.SelectionStart = m_textBox1_4.Text.Length;
                m_textBox1_4.SelectionLength = 0;
            }
        }

        public override bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            bool rtnval = false;

            // A double click on the bullet starts editing at the first lower octet and reports the
            // click as handled, so the base scrolling behaviour is skipped. Other sources fall
            // back to the base behaviour.
            if (source == ScrollValueOnDoubleClickSource.Bullet)
            {
                m_textBox1_1.Focus();
                m_textBox1_1.SelectAll();
                rtnval = true;
            }
            else
            {
                rtnval = base.ScrollValueOnDoubleClick(forward, source);
            }

            return rtnval;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Entering the control moves focus to the first lower-address box and selects its
            // text, whichever box held focus earlier.
            m_textBox1_1.Focus();
            m_textBox1_1.SelectAll();
        }
        #endregion

    }
}
