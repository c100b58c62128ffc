/*
 * A single-number text box for in-place editing of a time or similar value that belongs to a row
 * of sibling boxes. It rejects any keystroke that would leave text outside an inclusive integer
 * range. It turns '.' or ':' and arrow keys at the text edges into MoveNextNumber or
 * MovePreviousNumber events so a container can move focus between boxes. Enter, Escape and Tab are
 * turned into Commit and Rollback requests, and the first and last flags decide when Tab leaves
 * the row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
     public class InPlaceHoursMinutesSecondsTextBoxControl : TextBox
    {
        protected int m_minimumValue;
        protected int m_maximumValue;
        /// <summary>
        /// Set for the leftmost box; only then does Shift+Tab commit and leave the row instead of
        /// stepping to the previous box.
        /// </summary>
        private bool m_firstNumber;
        /// <summary>
        /// Set for the rightmost box; only then does Tab commit and leave the row instead of
        /// stepping to the next box.
        /// </summary>
        private bool m_lastNumber;

        public event CancelEventHandler Commit;
        public event EventHandler Rollback;
        public event EventHandler MoveNextNumber;
        public event EventHandler MovePreviousNumber;

        public InPlaceHoursMinutesSecondsTextBoxControl(int minValue, int maxValue, bool first, bool last)
        {
            m_minimumValue = minValue;
            m_maximumValue = maxValue;
            m_firstNumber = first;
            m_lastNumber = last;
        }

        private bool ShouldAllowInputAttempt(string newChars)
        {
            return ShouldAllowInputAttempt(newChars, false);
        }

        /// <summary>
        /// Builds the text that would result from the input and accepts it only if it parses as an
        /// int within the range. With a minimum of 0, a maximum of 59 and "5" with the caret at the
        /// end, typing "7" gives "57" and is accepted, while "0" gives "50" and "9" gives "59".
        /// Separators are never inserted; they only raise MoveNextNumber.
        /// </summary>
        private bool ShouldAllowInputAttempt(string newChars, bool overwriteExisting)
        {
            bool result = true;

            if (newChars == "." || newChars == ":")
            {
                OnMoveNextNumber(new EventArgs());
                result = false;
            }
            else
            {
                // Get the existing text.
                string text = this.Text;

                // Splice the new chars into the string based on the caret position.
                string newString = null;
                if (overwriteExisting)
                {
                    // Forget about what's in the box and just allow the new text
                    newString = newChars;
                }
                else
                {
                    // The current selection is replaced, so typing over selected text is checked
                    // against the text after replacement.
                    newString = text.Remove(this.SelectionStart, this.SelectionLength);
                    newString = newString.Insert(this.SelectionStart, newChars);
                }

                // Remove backspaces
                string newStringWithNoBackspaces = ParseOutBackspaces(newString);

                // Test the new string.
                if (newString == newStringWithNoBackspaces)
                {
                    // If the spliced text contained backspaces, result stays true and no range
                    // check is made.
                    result = IsAllowed(newStringWithNoBackspaces);
                }

                if (!result)
                {
                    OnInvalidInputAttempt();
                }
            }

            return result;
        }

        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // The whole value is checked as if typed over empty text, so an out-of-range or
                // non-numeric value leaves the old text in place and only selects it.
                if (ShouldAllowInputAttempt(value, true))
                {
                    base.Text = value;
                    // Puts the caret after the new text so further typing appends to it.
                    this.SelectionStart = base.Text.Length;
                    this.SelectionLength = 0;
                }
                else
                {
                    this.SelectAll();
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // An empty box is refilled with "0" and selected. The assignment goes through the
            // checking setter, so if 0 is below the minimum it is rejected and the box stays
            // empty.
            if (this.Text == "")
            {

                this.Text = "0";
                this.SelectAll();
            }
        }

        protected virtual void OnInvalidInputAttempt()
        {
            this.SelectAll();
        }

        protected bool IsAllowed(string value)
        {
            bool result = false;

            int intValue = 0;
            // TryParse fails on empty or non-numeric text, and on values beyond int's range, so
            // these are always rejected.
            if (int.TryParse(value, out intValue))
            {
                if (intValue >= m_minimumValue && intValue <= m_maximumValue)
                {
                    result = true;
                }
            }

            return result;
        }

        protected virtual void OnMoveNextNumber(EventArgs e)
        {
            if (MoveNextNumber != null)
            {
                MoveNextNumber(this, e);
            }
        }

        /// <summary>
        /// Each backspace character deletes itself and the character before it, and a leading
        /// backspace deletes only itself. For example, "12\b3" becomes "13".
        /// </summary>
        private string ParseOutBackspaces(string text)
        {
            while (text.IndexOf((char)8) != -1)
            {
                int index = text.IndexOf((char)8);

                if (index > 0)
                {
                    text = text.Remove(index - 1, 2);
                }
                else
                {
                    text = text.Remove(index, 1);
                }
            }

            return text;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters such as backspace bypass the range check and are handled by the
            // base TextBox.
            if (!char.IsControl(e.KeyChar) && !ShouldAllowInputAttempt(e.KeyChar.ToString()))
            {
                e.Handled = true;
            }
            else
            {
                // Let the base class handle this key press
                base.OnKeyPress(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left)
            {
                // At the left edge, the first Left press collapses a selection and a second press
                // moves to the previous number.
                if (this.SelectionStart == 0)
                {
                    if (this.SelectionLength > 0)
                    {
                        this.SelectionLength = 0;
                    }
                    else
                    {
                        OnMovePreviousNumber(new EventArgs());
                    }
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                // Right only leaves the box when the caret is already after the last character.
                if (this.SelectionStart == this.Text.Length)
                {
                    OnMoveNextNumber(new EventArgs());
                }
            }

            // Let the base class handle all keys
            base.OnKeyDown(e);
        }

        protected virtual void OnMovePreviousNumber(EventArgs e)
        {
            if (MovePreviousNumber != null)
            {
                MovePreviousNumber(this, e);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool result = false;

            if (keyData == Keys.Enter)
            {
                CancelEventArgs e = new CancelEventArgs(false);
                OnCommit(e);
                // Returning the Cancel flag means a refused commit consumes Enter, while an
                // accepted one returns false and leaves the key unconsumed.
                result = e.Cancel;
            }
            else if (keyData == Keys.Escape)
            {
                // Rollback does not set result, so Escape is reported as not consumed.
                OnRollback(new EventArgs());
            }
            else if (keyData == Keys.Tab)
            {
                if (m_lastNumber)
                {
                    CancelEventArgs e = new CancelEventArgs(false);
                    OnCommit(e);
                    result = e.Cancel;
                    if (!result)
                    {
                        // Only after an accepted commit does the base move focus out of the row.
                        result = base.ProcessDialogKey(keyData);
                    }
                }
                else
                {
                    OnMoveNextNumber(new EventArgs());
                    // Tab inside the row is always consumed so the base does not also move focus.
                    result = true;
                }
            }
            else if (keyData == (Keys.Tab | Keys.Shift))
            {
                if (m_firstNumber)
                {
                    CancelEventArgs e = new CancelEventArgs(false);
                    OnCommit(e);
                    result = e.Cancel;
                    if (!result)
                    {
                        result = base.ProcessDialogKey(keyData);
                    }
                }
                else
                {
                    OnMovePreviousNumber(new EventArgs());
                    result = true;
                }
            }
            else
            {
                result = base.ProcessDialogKey(keyData);
            }

            return result;
        }

        protected virtual void OnCommit(CancelEventArgs e)
        {
            if (this.Commit != null)
            {
                Commit(this, e);
            }
        }

        protected virtual void OnRollback(EventArgs e)
        {
            if (this.Rollback != null)
            {
                Rollback(this, e);
            }
        }
    }
}
