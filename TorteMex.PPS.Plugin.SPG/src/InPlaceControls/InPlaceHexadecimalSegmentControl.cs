/*
 * Single-segment text box for one octet of a hexadecimal string editor. It filters typed and
 * pasted characters against an allowed set. It turns the separator key, and arrow or Tab keys at
 * the segment edges, into MoveNextOctet and MovePreviousOctet events. Enter, Escape and edge Tabs
 * raise Commit or Rollback for an owning control that subscribes to these events and holds the
 * segments in order, with FirstOctet and LastOctet marking the ends. Text is replaced so that
 * assignments are checked too, while ForceText writes without any checks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.PPS.SPG.Core;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Plugin.SPG.Editors;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    public class InPlaceHexadecimalSegmentControl : TextBox
    {
        /// <summary>
        /// Windows message sent to the box on paste. WndProc intercepts it so clipboard text goes
        /// through the same check as typed keys.
        /// </summary>
        private const int WM_PASTE = 0x0302;

        public event System.ComponentModel.CancelEventHandler Commit;
        public event EventHandler Rollback;
        public event EventHandler MoveNextOctet;
        public event EventHandler MovePreviousOctet;

        /// <summary>
        /// OctetNumber, FirstOctet and LastOctet are set only by the constructor. The first and
        /// last flags decide whether Tab and Shift+Tab leave the segment group or move within it.
        /// </summary>
        private int m_octetNumber = -1; private bool m_firstOctet;
        private bool m_lastOctet;
        private bool m_editable = true;
        /// <summary>
        /// True only while ForceText runs, so OnTextChanged does not replace an empty forced value
        /// with "0".
        /// </summary>
        private bool m_forcingText = false;

        private string m_AllowCharacters = SPGResource.NumericPlusUpperLowerCaseABCDEF;

        public InPlaceHexadecimalSegmentControl(int octetNumber) : this(octetNumber, false, false)
        {
        }

        public InPlaceHexadecimalSegmentControl(int octetNumber, bool first, bool last)
        {
            m_octetNumber = octetNumber;
            m_firstOctet = first;
            m_lastOctet = last;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters such as backspace skip the check and reach the base handler. Any
            // other key is tested against the text it would produce, and setting Handled to true
            // drops it.
            if (!char.IsControl(e.KeyChar) && !ShouldAllowInputAttempt(e.KeyChar.ToString()))
            {
                e.Handled = true;
            }
            else
            {
                base.OnKeyPress(e);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PASTE)
            {
                string clipboardData = Clipboard.GetText();
                // A rejected paste is swallowed because the message is never passed on, so the
                // text stays unchanged.
                if (ShouldAllowInputAttempt(clipboardData)) base.WndProc(ref m);
            }
            else base.WndProc(ref m);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left)
            {
                // With the caret at the left edge, the first Left press only collapses a
                // selection; the next press moves to the previous segment. Right at the end of the
                // text moves on at once.
                if (SelectionStart == 0)
                {
                    if (SelectionLength > 0) SelectionLength = 0;
                    else OnMovePreviousOctet(new EventArgs());
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (SelectionStart == Text.Length) OnMoveNextOctet(new EventArgs());
            }
            base.OnKeyDown(e);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The returned value tells WinForms whether the key was handled; true stops further
            // processing of the key.
            bool rollback = false;
            if (keyData == Keys.Enter)
            {
                System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(false);
                OnCommit(e);
                // A Commit handler that sets Cancel makes this method return true, so the Enter
                // key is consumed.
                rollback = e.Cancel;
            }
            else if (keyData == Keys.Escape)
            {
                OnRollback(new EventArgs());
            }
            else if (keyData == Keys.Tab)
            {
                if (LastOctet)
                {
                    System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(false);
                    OnCommit(e);
                    rollback = e.Cancel;
                    // On the last segment, a committed Tab is passed to the base, which may move
                    // focus out of the control. A cancelled commit keeps the key here.
                    if (!rollback) rollback = base.ProcessDialogKey(keyData);
                }
                else
                {
                    OnMoveNextOctet(new EventArgs());
                    // After moving to the next segment, returning true keeps Tab from moving focus
                    // out of the segment group.
                    rollback = true;
                }
            }
            else if (keyData == (Keys.Tab | Keys.Shift))
            {
                if (FirstOctet)
                {
                    System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(false);
                    OnCommit(e);
                    rollback = e.Cancel;
                    if (!rollback) rollback = base.ProcessDialogKey(keyData);
                }
                else
                {
                    OnMovePreviousOctet(new EventArgs());
                    rollback = true;
                }
            }
            else
            {
                rollback = base.ProcessDialogKey(keyData);
            }
            return rollback;
        }

        protected virtual void OnCommit(System.ComponentModel.CancelEventArgs e)
        {
            if (Commit != null) Commit(this, e);
        }

        protected virtual void OnRollback(EventArgs e)
        {
            if (Rollback != null) Rollback(this, e);
        }

        protected virtual void OnMoveNextOctet(EventArgs e)
        {
            if (MoveNextOctet != null) MoveNextOctet(this, e);
        }

        protected virtual void OnMovePreviousOctet(EventArgs e)
        {
            if (MovePreviousOctet != null) MovePreviousOctet(this, e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Empty text is never left in place: it becomes "0" and is selected, so the next key
            // replaces it. The assignment goes through the Text property below and raises this
            // handler again, which stops once the text is "0".
            if (!m_forcingText && Text == "")
            {
                Text = "0";

                SelectAll();
            }
        }

        public int OctetNumber { get { return m_octetNumber; } }
        public bool FirstOctet { get { return m_firstOctet; } }
        public bool LastOctet { get { return m_lastOctet; } }

        public bool Editable
        {
            get { return m_editable; }
            set
            {
                m_editable = value;
                // This reads Parent.ForeColor, so the box must already have a parent when Editable
                // is set to true.
                if (m_editable) ForeColor = Parent.ForeColor;
                else ForeColor = SystemColors.GrayText;
            }
        }

        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Editable is true for the check so IsAllowed really tests the value, then the
                // earlier state is restored. The field is set, so no parent is needed yet.
                bool origEditable = m_editable;
                m_editable = true;

                if (ShouldAllowInputAttempt(value, true))
                {
                    base.Text = value;

                    // Accepted text leaves the caret at its end with no selection.
                    this.SelectionStart = base.Text.Length;
                    this.SelectionLength = 0;
                }
                else
                {
                    // If the text is not valid, then select everything and let the user try again
                    SelectAll();
                }

                m_editable = origEditable;
            }
        }

        public string AllowCharacters
        {
            get { return m_AllowCharacters; }
            set { m_AllowCharacters = value; }
        }

        private bool ShouldAllowInputAttempt(string newChars)
        {
            return ShouldAllowInputAttempt(newChars, false);
        }

        private bool ShouldAllowInputAttempt(string newChars, bool overwriteExisting)
        {
            bool wanted = true;
            // Typing the separator character never enters the box; it moves to the next segment
            // instead.
            if (newChars == InPlaceHexadecimalStringControl.Separator.ToString())
            {
                OnMoveNextOctet(new EventArgs());
                wanted = false;
            }
            else
            {
                string original = Text;

                string newText = null;
                if (overwriteExisting)
                {
                    newText = newChars;
                }
                else
                {
                    // Without overwrite, the candidate is the current text with the selection
                    // replaced. For example, text "A5" with the caret at 2 and key 'G' gives
                    // "A5G", which IsAllowed rejects.
                    newText = original.Remove(SelectionStart, SelectionLength);
                    newText = newText.Insert(SelectionStart, newChars);
                }

                string parsedText = ParseOutBackspaces(newText);
                // A candidate holding a backspace differs from its parsed form, so it is accepted
                // without the character check.
                if (newText == parsedText)
                    wanted = IsAllowed(parsedText);

                // A rejected input selects all text when Editable, so the next key replaces it.
                if (!wanted) OnInvalidInputAttempt();
            }
            return wanted;
        }

        protected bool IsAllowed(string value)
        {
            bool allowed = true;

            // When not Editable, every value passes; that is why the Text setter turns Editable on
            // for its check.
            if (Editable)
            {
                foreach (char c in value)
                {
                    if (m_AllowCharacters.IndexOf(c) == -1)
                    {
                        allowed = false;
                        break;
                    }
                }
            }
            return allowed;
        }

        protected virtual void OnInvalidInputAttempt()
        {
            if (Editable)
            {
                SelectAll();
            }
        }

        // When the keyPress and processKey functions give us a backspace char,
        // the selection start and length have already been adjusted correctly for us to
        // remove the offending character.  All we need to do is remove the backspace,
        // and the character before it
        private string ParseOutBackspaces(string text)
        {
            int index = 0;
            // Each backspace removes itself and the character before it, so "AB\bC" becomes "AC".
            // A backspace at the start is simply removed.
            while ((index = text.IndexOf('\b')) != -1)
            {
                if (index > 0)
                    text = text.Remove(index - 1, 2);
                else
                    text = text.Remove(index, 1);
            }
            return text;
        }

        public void ForceText(string value)
        {
            m_forcingText = true;
            // Writes the base text directly, skipping both the allowed-character check and the
            // empty-to-"0" rule.
            base.Text = value;
            m_forcingText = false;
        }
    }
}
