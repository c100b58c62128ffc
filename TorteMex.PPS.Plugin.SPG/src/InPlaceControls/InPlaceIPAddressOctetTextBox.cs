using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.SPG;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    /// <summary>
    /// A <see cref="T:System.Windows.Forms.TextBox"/> that represents an octet in an IP Address
    /// </summary>
    public class InPlaceIPAddressOctetTextBox
        :TextBox
    {
        #region Private ...
        /// <summary>
        /// OctetNumber is stored for callers only; none of the logic in this class reads it.
        /// </summary>
        private int m_octetNumber = -1;
        /// <summary>
        /// First and last flags decide whether Tab, Shift+Tab and Enter are kept inside the range
        /// control or passed on to the grid.
        /// </summary>
        private bool m_firstOctet = false;
        private bool m_lastOctet = false;
        private bool m_editable = true;
        /// <summary>
        /// Set only while ForceText runs, so OnTextChanged does not turn a forced empty value into
        /// "0".
        /// </summary>
        private bool m_forcingText = false;
        #endregion

        #region Public ...
        /// <summary>
        /// Initialize the InPlaceIPAddressOctetTextBox
        /// </summary>
        public InPlaceIPAddressOctetTextBox(int octetNumber)
            :this(octetNumber, false, false)
        { }

        /// <summary>
        /// Initialize the InPlaceIPAddressOctetTextBox
        /// </summary>
        public InPlaceIPAddressOctetTextBox(int octetNumber, bool first, bool last)
        {
            this.m_octetNumber = octetNumber;
            this.m_firstOctet = first;
            this.m_lastOctet = last;

        }

        /// <summary>
        /// The octet number of this textbox
        /// </summary>
        public int OctetNumber
        {
            get { return m_octetNumber; }
        }

        /// <summary>
        /// Indicates if this textbox is the first octet textbox
        /// </summary>
        public bool FirstOctet
        {
            get { return m_firstOctet; }
        }

        /// <summary>
        /// Indicates if this textbox is the last octet textbox
        /// </summary>
        public bool LastOctet
        {
            get { return m_lastOctet; }
        }

        /// <summary>
        /// Indicates if the octet is editable; otherwise false
        /// </summary>
        public bool Editable
        {
            get { return m_editable; }
            set 
            {
                m_editable = value;
                if (m_editable)
                {
                    // Reads Parent.ForeColor, so making a box editable again needs the box to have
                    // a parent already.
                    this.ForeColor = this.Parent.ForeColor;
                }
                else
                {
                    // A read-only box is only greyed out; its text still changes through ForceText
                    // and through the Text setter, which turns Editable on for the duration.
                    this.ForeColor = System.Drawing.SystemColors.GrayText;
                }
            }
        }
        
        #endregion
        private bool ShouldAllowInputAttempt(string newChars)
        {
            return ShouldAllowInputAttempt(newChars, false);
        }
 
        /// <summary>
        /// Determine if the characters processed should be permitted to be entered.
        /// </summary>
        private bool ShouldAllowInputAttempt(string newChars, bool overwriteExisting)
        {
            // A read-only box rejects every keystroke and paste, "." included.
            bool rtnVal = this.Editable;
            if(rtnVal)
            {
                //Move to next octet if the . key was pressed
                if (newChars == ".")
                {
                    // A typed "." is never inserted; it only moves focus to the next box.
                    OnMoveNextOctet(new EventArgs());
                    rtnVal = false;
                }
                else
                {
                    //The user is pasting a new value into our textbox, make sure its the correct format before proceeding
                    string existingText = this.Text;
                    string newText = null;
                    // Overwrite is for the Text setter, where the whole value is replaced. Typing
                    // and pasting replace only the current selection.
                    if (overwriteExisting)
                    {
                        newText = newChars;
                    }
                    else
                    {
                        // Splices the new characters over the selection. For example, "12" with
                        // the caret after "1" and "\b" typed gives "1\b2".
                        newText = existingText.Remove(this.SelectionStart, this.SelectionLength);
                        newText = newText.Insert(this.SelectionStart, newChars);
                    }
                
                    //Mutate the input to account for backspaces
                    string newParsedText = ParseOutBackspaces(newText);

                    // If the candidate contains a backspace, the stripped and raw texts differ,
                    // rtnVal stays true and the keystroke goes through without a range check. This
                    // lets a box be emptied.
                    if (newText == newParsedText)
                    {
                        // A text that parses but falls outside 0-255 is rejected. For example,
                        // "25" followed by "6" gives "256", which fails.
                        rtnVal = IsAllowed(newParsedText);
                    }
                    // Any rejection selects the whole text, so the next keystroke replaces the old
                    // value instead of adding to it.
                    if (!rtnVal)
                        OnInvalidInputAttempt();
                }
            }
            
            return rtnVal;
        }

        /// <summary>
        /// Determine if this value is permitted in this octet text box
        /// </summary>
        protected bool IsAllowed(string value)
        {
            bool rtnVal = false;
            if(Editable)
            {
                int possibleOctetValue = 0;
                // TryParse accepts a leading sign and surrounding whitespace, so a value such as
                // "+0" still counts as allowed. An empty string fails the parse.
                if(Int32.TryParse(value, out possibleOctetValue) && 
                    possibleOctetValue >= 0 && 
                    possibleOctetValue <= 255)
                {
                    rtnVal = true;
                }
            }
            return rtnVal;
        }

        /// <summary>
        /// Process a invalid input attempt; by default we select the text, which effectly
        /// prevents the user from pasting data in if it does not match the criteria
        /// </summary>
        protected virtual void OnInvalidInputAttempt()
        {
            if (Editable)
            {
                this.SelectAll();
            }
        }

        /// <summary>
        /// Applies each '\b' as an erase of the character before it. A '\b' at position 0 has
        /// nothing before it and is simply dropped. For example, "1\b\b2" becomes "2".
        /// </summary>
        private string ParseOutBackspaces(string text)
        {
            //First we need to find instances of when the user is deleting characters, that will be our mutation point

            int mutationPoint = 0;

            while ((mutationPoint = text.IndexOf('\b')) != -1)
            {
                if (mutationPoint > 0)
                {
                    text = text.Remove(mutationPoint - 1, 2);
                }
                else
                {
                    text = text.Remove(mutationPoint, 1);
                }
            }

            return text;
        }

        #region Overrides ...
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters (copy, cut, paste shortcuts, backspace) of an editable box are
            // not checked as text.
            if (!(char.IsControl(e.KeyChar) && Editable) && !ShouldAllowInputAttempt(e.KeyChar.ToString()))
            {
                e.Handled = true;
                return;
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// This hides TextBox.Text rather than overriding it, so code that reaches the box through
        /// a TextBox reference bypasses this check.
        /// </summary>
        public new string Text
        {
            get 
            {
                return base.Text;
            }
            set 
            {
                // Editable is switched on for the duration so a value can be loaded into a
                // read-only box, and the previous state is put back afterwards.
                bool oldValue = m_editable;

                m_editable = true;

                if (ShouldAllowInputAttempt(value, true))
                {
                    base.Text = value;

                    //Because we're using the windows control text box the SelectionStart property doesn't get set new. 
                    // so we're going to have to manually set it
                    this.SelectionStart = base.Text.Length;
                    this.SelectionLength = 0;
                }
                else
                {
                    // A rejected value leaves the old text in place, selected.
                    this.SelectAll();
                }

                m_editable = oldValue;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // An emptied box immediately shows "0", selected, so a later keystroke overwrites it.
            // ForceText is the only way to leave a box empty.
            if (!m_forcingText && this.Text == "")
            {
                // This assignment raises OnTextChanged again. Because the text is now "0", the
                // check fails and the chain stops.
                this.Text = "0";
                this.SelectAll();
            }

        }

        /// <summary>
        /// Forces the text of the textbox to be exactly as passed in; does not fire events
        /// </summary>
        public void ForceText(string value)
        {
            m_forcingText = true;
            // Raises TextChanged, but m_forcingText stops the empty-to-"0" replacement.
            base.Text = value;
            m_forcingText = false;
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_PASTE = 0x302;    //0x302 is from winuser.h
      switch (m.Msg)
      {
        case WM_PASTE:
        {   //The value we paste has to also conform to the constraints below so let's make sure it does!
          // The paste is judged as if the clipboard text were typed over the current selection. A
          // rejected paste never reaches the native control.
          string pastedText = Clipboard.GetText();
          if (!ShouldAllowInputAttempt(pastedText))
            return;
          else
            break;
        }
        default: break;
      }

      base.WndProc(ref m);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left)
            {
                //We need to make sure that we go to the previous text box when the user has arrowed over to the beginning
                // of this text box AND they have nothing selected.  If something is selected then we expect the left arrow
                // to invalidat the selection
                if (this.SelectionStart == 0)
                {
                    // When there is a selection at position 0, the first Left only clears it. A
                    // second Left moves to the previous box.
                    if (this.SelectionLength > 0)
                    {
                        this.SelectionLength = 0;
                    }
                    else
                    {
                        OnMovePreviousOctet(new EventArgs());
                    }
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                //We need to make sure that we go to the next text box when the user has arrowed over to the end
                // of this text box
                if (this.SelectionStart == this.Text.Length)
                {
                    // Right at the end of the text moves focus even if part of the text is
                    // selected.
                    OnMoveNextOctet(new EventArgs());
                }

            }
            else if (e.KeyCode == Keys.Delete && !m_editable)
            {
                // In a read-only box, Delete is marked handled here, and base.OnKeyDown still runs
                // afterwards.
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        
        /// <summary>
        /// Enter, Escape and Tab come through dialog-key processing, not OnKeyDown, so they are
        /// handled here.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool rtnval = false;

            //If the enter key is pressed then we commit the value
            if (keyData == Keys.Enter)
            {
                CancelEventArgs args = new CancelEventArgs(false);
                OnCommit(args);
                // Enter's result is the commit's Cancel flag. In the last box it is overwritten by
                // the base result, even if the commit was cancelled.
                rtnval = args.Cancel;
                if (LastOctet)     //We only pass these keys onto our parent control if we are in the last textbox; otherwise we process them locally
                    rtnval = base.ProcessDialogKey(keyData);
            }
            else if (keyData == Keys.Escape)
            {
                // Escape returns false without calling the base, so the key is still treated as
                // unhandled.
                OnRollback(new EventArgs());
            }
            else  if (keyData == Keys.Tab)
            {
                if (LastOctet)     //If we are in the last textbox then we want to pass the tab key on to the next control in tab order
                {
                    CancelEventArgs args = new CancelEventArgs(false);
                    OnCommit(args);
                    rtnval = args.Cancel;
                    // Tab leaves the control only if the commit was not cancelled. A cancelled
                    // commit keeps focus here.
                    if (!rtnval)
                        rtnval = base.ProcessDialogKey(keyData);
                }
                else
                {
                    OnMoveNextOctet(new EventArgs());
                    // Returning true consumes the key so focus does not move by tab order.
                    rtnval = true;
                }
            }
            else  if (keyData == (Keys.Shift | Keys.Tab))
            {
                if (FirstOctet)     //We only pass these keys onto our parent control if we are in the first textbox; otherwise we process them locally
                {
                    CancelEventArgs args = new CancelEventArgs(false);
                    OnCommit(args);
                    rtnval = args.Cancel;
                    if (!rtnval)
                        rtnval = base.ProcessDialogKey(keyData);
                }
                else
                {
                    OnMovePreviousOctet(new EventArgs());
                    rtnval = true;
                }
            }

            else
            {
                rtnval = base.ProcessDialogKey(keyData);
            }

            return rtnval;
        }
        #endregion

        #region Event Handling ...

        /// <summary>
        /// Occurs when the user defines the new value for this octet
        /// </summary>
        public event CancelEventHandler Commit;

        /// <summary>
        /// Occurs when the user indicates the octet is not valid and should revert to default value
        /// </summary>
        public event EventHandler Rollback;

        /// <summary>
        /// Occurs when the user indicates the they want to move to the next octet in the IP Address GUID
        /// </summary>
        public event EventHandler MoveNextOctet;

        /// <summary>
        /// Occurs when the user indicates the they want to move to the previous octet in the IP Address GUID
        /// </summary>
        public event EventHandler MovePreviousOctet;


        
        /// <summary>
        /// Occurs when the user indicates they would like to commit this octet.
        /// </summary>
        protected virtual void OnCommit(CancelEventArgs e)
        {
            // Commit subscribers cancel by setting e.Cancel; ProcessDialogKey reads the flag back
            // after the call.
            if (this.Commit != null)
            {
                this.Commit(this, e);
            }
        }

        /// <summary>
        /// Occurs when the user indicates they would like to Rollback this octet.
        /// </summary>
        protected virtual void OnRollback(EventArgs e)
        {
            if (this.Rollback != null)
            {
                this.Rollback(this, e);
            }
        }

        /// <summary>
        /// Occurs when the user indicates they would like to move to the next octet in the IP Address GUID
        /// </summary>
        protected virtual void OnMoveNextOctet(EventArgs e)
        {
            if (this.MoveNextOctet != null)
            {
                this.MoveNextOctet(this, e);
            }
        }

        /// <summary>
        /// Occurs when the user indicates they would like to move to the prevoius octet in the IP Address GUID
        /// </summary>
        protected virtual void OnMovePreviousOctet(EventArgs e)
        {
            if (this.MovePreviousOctet != null)
            {
                this.MovePreviousOctet(this, e);
            }
        }
        #endregion
    }
}
