/*
 * An in-place property grid editor that shows an IPv4-style address as four octet text boxes
 * separated by three '.' labels. Octet boxes raise commit, rollback and move events that the
 * control turns into grid commits or rollbacks and focus changes between neighbouring boxes.
 * Values come in through SetDisplayValue, either one string split on the separator or, for a
 * multiple selection, per-octet agreement across all selected addresses. They go out through
 * GetDisplayValue, which joins the boxes again. Layout is fixed in pixels by the constants, and
 * keystrokes, pastes, double-clicks and entry on the control itself are redirected into the boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    public class InPlaceIPAddressControl : InPlaceControl
    {
        #region Constants

        private const char SEPARATOR = '.';
        /// <summary>
        /// Pixel distance from the control's left edge to the first octet box.
        /// </summary>
        private const int MARGIN = 4;
        /// <summary>
        /// Pixel gap between the right edge of one octet box and the left edge of the next.
        /// </summary>
        private const int SPACING = 3;
        private const int WIDTH = 20;
        /// <summary>
        /// How many pixels each separator label starts inside the right edge of the box before it.
        /// </summary>
        private const int OFFSET = 3;

        #endregion

        #region Fields

        private Label m_label1;
        private Label m_label2;
        private Label m_label3;
        private InPlaceIPAddressOctetTextBox m_textBox1;
        private InPlaceIPAddressOctetTextBox m_textBox2;
        private InPlaceIPAddressOctetTextBox m_textBox3;
        private InPlaceIPAddressOctetTextBox m_textBox4;

        #endregion

        #region Properties

        public static char Separator
        {
            get
            {
                return SEPARATOR;
            }
        }

        public static int LeftMargin
        {
            get
            {
                return MARGIN;
            }
        }

        public static int Spacing
        {
            get
            {
                return SPACING;
            }
        }

        public static int OctetWidth
        {
            get
            {
                return WIDTH;
            }
        }

        public static int Offset
        {
            get
            {
                return OFFSET;
            }
        }

        #endregion

        #region Public/protected methods

        public InPlaceIPAddressControl()
        {
            m_label1 = new Label();
            m_label2 = new Label();
            m_label3 = new Label();

            InitializeLabel(m_label1);
            InitializeLabel(m_label2);
            InitializeLabel(m_label3);

            // The parametric constructor of InplaceIPAddressOctetTextBox takes three arguments.  The idea is to specify what number of octet
            // it has whether it is first octet or last
            m_textBox1 = new InPlaceIPAddressOctetTextBox(1, true, false);
            // These use the single-argument constructor, so the middle octets are marked neither
            // first nor last.
            m_textBox2 = new InPlaceIPAddressOctetTextBox(2);
            m_textBox3 = new InPlaceIPAddressOctetTextBox(3);
            m_textBox4 = new InPlaceIPAddressOctetTextBox(4, false, true);

            InitializeTextBox(m_textBox1);
            InitializeTextBox(m_textBox2);
            InitializeTextBox(m_textBox3);
            InitializeTextBox(m_textBox4);
        }

        #endregion

        #region Private methods

        private void InitializeLabel(Label label)
        {
            label.Parent = this;
            label.AutoSize = true;
            label.Text = SEPARATOR.ToString();
        }

        private void InitializeTextBox(InPlaceIPAddressOctetTextBox textBox)
        {
            textBox.Parent = this;
            textBox.TabStop = true;
            textBox.BorderStyle = BorderStyle.None;
            textBox.TextAlign = HorizontalAlignment.Center;
            // Keeps each box in front of the separator label that overlaps its right edge by
            // Offset pixels.
            textBox.BringToFront();

            textBox.Commit += new System.ComponentModel.CancelEventHandler(TextBox_Commit);
            textBox.Rollback += new EventHandler(TextBox_Rollback);
            textBox.MoveNextOctet += new EventHandler(TextBox_MoveNextOctet);
            textBox.MovePreviousOctet += new EventHandler(TextBox_MovePreviousOctet);
            // Mouse and key events from the boxes are re-raised as this control's own, so handling
            // attached to the control also sees input made inside a box.
            textBox.MouseDown += new MouseEventHandler(TextBox_MouseDown);
            textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
        }

        private void TextBox_Commit(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If the control-level commit fails, the box's Tab or Enter commit is cancelled and
            // its text is selected for correction.
            if (!Commit())
            {
                e.Cancel = true;
                ((InPlaceIPAddressOctetTextBox)sender).SelectAll();
            }
        }

        private void TextBox_Rollback(object sender, EventArgs e)
        {
            Rollback();
        }

        private void TextBox_MovePreviousOctet(object sender, EventArgs e)
        {
            TextBox textBox = null;

            // Box 1 has no predecessor, so a move-previous from it leaves focus unchanged.
            if (ReferenceEquals(sender, m_textBox2))
            {
                textBox = m_textBox1;
            }
            else if (ReferenceEquals(sender, m_textBox3))
            {
                textBox = m_textBox2;
            }
            else if (ReferenceEquals(sender, m_textBox4))
            {
                textBox = m_textBox3;
            }

            if (textBox != null)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        private void TextBox_MoveNextOctet(object sender, EventArgs e)
        {
            TextBox textBox = null;

            // Box 4 has no successor, so a move-next from it leaves focus unchanged.
            if (ReferenceEquals(sender, m_textBox1))
            {
                textBox = m_textBox2;
            }
            else if (ReferenceEquals(sender, m_textBox2))
            {
                textBox = m_textBox3;
            }
            else if (ReferenceEquals(sender, m_textBox3))
            {
                textBox = m_textBox4;
            }

            if (textBox != null)
            {
                textBox.Focus();
                textBox.SelectAll();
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

        /// <summary>
        /// A box whose text does not parse becomes an empty slot, and the result is empty only when
        /// all four fail. For example, "10", "", "3" and "4" give "10..3.4".
        /// </summary>
        protected override string GetDisplayValue()
        {
            string result = string.Empty;

            int first;
            if (!int.TryParse(m_textBox1.Text, out first))
            {
                first = -1;
            }

            int second;
            if (!int.TryParse(m_textBox2.Text, out second))
            {
                second = -1;
            }

            int third;
            if (!int.TryParse(m_textBox3.Text, out third))
            {
                third = -1;
            }

            int fourth;
            if (!int.TryParse(m_textBox4.Text, out fourth))
            {
                fourth = -1;
            }

            if (first != -1 || second != -1 || third != -1 || fourth != -1)
            {
                // Return the concatenated ipAddress
                result = String.Join(
                    SEPARATOR.ToString(),
                    new string[]
                    {
                        (first == -1) ? string.Empty : first.ToString(),
                        (second == -1) ? string.Empty : second.ToString(),
                        (third == -1) ? string.Empty : third.ToString(),
                        (fourth == -1) ? string.Empty : fourth.ToString()
                    });
            }

            return result;
        }

        protected override void SetDisplayValue(string value)
        {
            // With several grid targets selected, the value is built from each target's IIPAddress
            // rather than from the passed string.
            bool isMultipleSelection = this.OwnerPropertyEnumerator.Property.Value.HasMultipleValues;

            if (isMultipleSelection)
            {
                var ipAddresses = new List<IIPAddress>();
                for (int i = 0; i < this.OwnerPropertyEnumerator.Property.Value.TargetInstances.Length; ++i)
                {
                    // Targets whose value is not an IIPAddress are skipped and do not affect the
                    // comparison.
                    var ipAddress = this.OwnerPropertyEnumerator.Property.Value.GetValue(i) as IIPAddress;
                    if (ipAddress != null)
                    {
                        ipAddresses.Add(ipAddress);
                    }
                }

                var first = ipAddresses.First().First;
                if (ipAddresses.All(ipAddress => ipAddress.First == first))
                {
                    m_textBox1.Text = first.ToString();
                }
                else
                {
                    m_textBox1.ForceText(string.Empty);
                }

                var second = ipAddresses.First().Second;
                if (ipAddresses.All(ipAddress => ipAddress.Second == second))
                {
                    m_textBox2.Text = second.ToString();
                }
                else
                {
                    m_textBox2.ForceText(string.Empty);
                }

                var third = ipAddresses.First().Third;
                if (ipAddresses.All(ipAddress => ipAddress.Third == third))
                {
                    m_textBox3.Text = third.ToString();
                }
                else
                {
                    m_textBox3.ForceText(string.Empty);
                }

                var fourth = ipAddresses.First().Fourth;
                if (ipAddresses.All(ipAddress => ipAddress.Fourth == fourth))
                {
                    m_textBox4.Text = fourth.ToString();
                }
                else
                {
                    m_textBox4.ForceText(string.Empty);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(value))
                {
                    m_textBox1.ForceText(string.Empty);
                    m_textBox2.ForceText(string.Empty);
                    m_textBox3.ForceText(string.Empty);
                    m_textBox4.ForceText(string.Empty);
                }
                else
                {
                    string[] parts = value.Split(SEPARATOR);
                    if (parts.Length == 4)      // assume only 4 sections each section is a 2^8
                    {
                        m_textBox1.Text = parts[0];
                        m_textBox2.Text = parts[1];
                        m_textBox3.Text = parts[2];
                        m_textBox4.Text = parts[3];
                    }
                }
            }
        }

        // RepositionChildren: lays out the four octet text boxes and the three separator labels
        public override void RepositionChildren()
        {
            // Each separator label sits three pixels inside its left box. For example, box 1 is at
            // X 4 and width 20, label 1 at 21, box 2 at 27, label 2 at 44, box 3 at 50, label 3 at
            // 67 and box 4 at 73, ending at 93.
            base.RepositionChildren();

            // All children share the top of the client rectangle, so they line up in one row.
            int top = ClientRectangle.Top; // This NEEDS to be on the client area

            m_textBox1.Location = new Point(LeftMargin, top);
            m_textBox1.Width = OctetWidth;

            m_label1.Location = new Point(
                m_textBox1.Location.X + m_textBox1.Width - Offset,
                top);

            m_textBox2.Location = new Point(
                m_textBox1.Location.X + m_textBox1.Width + Spacing,
                top);
            m_textBox2.Width = OctetWidth;

            m_label2.Location = new Point(
                m_textBox2.Location.X + m_textBox2.Width - Offset,
                top);

            m_textBox3.Location = new Point(
                m_textBox2.Location.X + m_textBox2.Width + Spacing,
                top);
            m_textBox3.Width = OctetWidth;

            m_label3.Location = new Point(
                m_textBox3.Location.X + m_textBox3.Width - Offset,
                top);

            m_textBox4.Location = new Point(
                m_textBox3.Location.X + m_textBox3.Width + Spacing,
                top);
            m_textBox4.Width = OctetWidth;
        }

        // OctetEnables: Handles which section of octet of ipaddress is going to be enabled
        // setting the values for each of the them
        public bool Octet1Enabled
        {
            // Each OctetNEnabled property maps to its box's Editable flag and is read by key-press
            // redirection and pasting.
            get
            {
                return m_textBox1.Editable;
            }
            set
            {
                m_textBox1.Editable = value;
            }
        }

        public bool Octet2Enabled
        {
            get
            {
                return m_textBox2.Editable;
            }
            set
            {
                m_textBox2.Editable = value;
            }
        }

        public bool Octet3Enabled
        {
            get
            {
                return m_textBox3.Editable;
            }
            set
            {
                m_textBox3.Editable = value;
            }
        }

        public bool Octet4Enabled
        {
            get
            {
                return m_textBox4.Editable;
            }
            set
            {
                m_textBox4.Editable = value;
            }
        }

        /// <summary>
        /// A character typed while the control itself, rather than a box, has focus replaces the
        /// text of the first editable box, scanning from octet 1 to 4, and the caret is placed
        /// after it. If no box is editable the key has no effect.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            InPlaceIPAddressOctetTextBox textBox = null;

            if (m_textBox1.Editable)
            {
                textBox = m_textBox1;
            }
            else if (m_textBox2.Editable)
            {
                textBox = m_textBox2;
            }
            else if (m_textBox3.Editable)
            {
                textBox = m_textBox3;
            }
            else if (m_textBox4.Editable)
            {
                textBox = m_textBox4;
            }

            if (textBox != null)
            {
                textBox.Text = e.KeyChar.ToString();
                textBox.Focus();
                textBox.SelectionStart = textBox.Text.Length;
                textBox.SelectionLength = 0;
            }
        }

        // OnTextPasting(string text) is a copy paste textbox it copies
        // the values from the each octect in  the text box
        protected override void OnTextPasting(string text)
        {
            base.OnTextPasting(text);

            // If parsing returns null, nothing is changed and focus stays where it is.
            int[] parts = IPAddressPropertyValidator.Parse(text);

            if (parts != null)
            {
                // Octets whose box is not editable keep their current text, so a paste only fills
                // the enabled parts.
                if (Octet1Enabled)
                {
                    m_textBox1.Text = parts[0].ToString();
                }

                if (Octet2Enabled)
                {
                    m_textBox2.Text = parts[1].ToString();
                }

                if (Octet3Enabled)
                {
                    m_textBox3.Text = parts[2].ToString();
                }

                if (Octet4Enabled)
                {
                    m_textBox4.Text = parts[3].ToString();
                }

                // Focus ends in the fourth box with the caret at its end, whether or not that box
                // was written.
                m_textBox4.Focus();
                m_textBox4.SelectionStart = m_textBox4.Text.Length;
                m_textBox4.SelectionLength = 0;
            }
        }

        public override bool ScrollValueOnDoubleClick(
            bool forward,
            VisualHint.SmartPropertyGrid.ScrollValueOnDoubleClickSource source)
        {
            bool result = false;

            // A mouse double-click is claimed by selecting the first octet instead of scrolling
            // the value. Double-clicks from any other ScrollValueOnDoubleClickSource are passed to
            // the base.
            if (source == VisualHint.SmartPropertyGrid.ScrollValueOnDoubleClickSource.MouseDoubleClick)
            {
                m_textBox1.Focus();
                m_textBox1.SelectAll();
                result = true;
            }
            else
            {
                result = base.ScrollValueOnDoubleClick(forward, source);
            }

            return result;
        }

        // OnEnter(EventArgs e): when ipAddress is selected , the first octet of the ipaddress till the end of 
        // in the octet is already selected
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            // Runs after the base handling so focus ends in the first box rather than on the
            // container.
            m_textBox1.Focus();
            m_textBox1.SelectAll();
        }

        #endregion
    }
}
