using System.Collections.Generic;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using System;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  /// <summary>
  /// Base class for in place text controls where the user can enter a value in free form.
  /// </summary>
  public abstract class InPlaceTextBoxControl : PropInPlaceTextbox, IInPlaceControl
  {
    #region Private Fields

    /// <summary>
    /// Stores the paste command value.
    /// </summary>
    private const int WM_PASTE = 0x0302;

    /// <summary>
    /// Used to determine whether or not a special keyboard operation is occurring
    /// (Cut, Copy, Paste, Select All).
    /// </summary>
    private bool m_isSpecialOp = false;

    #endregion

    #region Protected Methods
    /// <summary>
    /// Implemented by the derived type to indicate whether or not the specified
    /// input is allowed.
    /// </summary>
    /// <param name="value">Input value.</param>
    /// <returns>True if allowed, false otherwise.</returns>
    protected abstract bool IsAllowed(string value);

    #endregion

    /// <summary>
    /// Passes isPassword through to the base text box; derived number controls always pass false.
    /// </summary>
    public InPlaceTextBoxControl(bool isPassword)
      : base(isPassword)
    {
    }

    #region Protected Virtual Methods
    /// <summary>
    /// Invoked when a forbidden input is attempted.
    /// </summary>
    protected virtual void OnInvalidInputAttempt()
    {
      //no action by default
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Check whether or not input should be allowed.
    /// </summary>
    /// <param name="newChars">New characters input by user.</param>
    /// <returns>True to allow input, false otherwise.</returns>
    private bool ShouldAllowInputAttempt(string newChars)
    {
      // Keystrokes and pastes are inserted at the caret, replacing any selected text, rather than
      // replacing the whole text.
      return ShouldAllowInputAttempt(newChars, false);
    }

    /// <summary>
    /// Check whether or not input should be allowed.
    /// </summary>
    /// <param name="newChars">New characters input by user.</param>
    /// <param name="overwriteExisting">Set to true to overwrite existing text,
    /// false to insert new text</param>
    /// <returns>True to allow input, false otherwise.</returns>
    private bool ShouldAllowInputAttempt(string newChars, bool overwriteExisting)
    {
      //get case adjusted text
      newChars = AdjustCharacterCasing(newChars);

      //get existing input
      string cur = Text;

      //new text being entered/inserted by the user
      string newText = null;

      // Setting Text replaces everything, so the current selection must not be spliced in.
      if (overwriteExisting)
      {
        newText = newChars;
      }
      else
      {
        //remaining characters
        newText = cur.Remove(SelectionStart, SelectionLength);

        //concatenate remaining characters with newly entered characters
        newText = newText.Insert(SelectionStart, newChars);

      }

      //parse out back space characters (\b)
      string parsedText = ParseOutBackspaces(newText);

      // Starts as allowed so that text still holding a '\b' skips IsAllowed and is let through for
      // the base control to apply the backspace.
      bool allowed = true;

      //would be different if there are any '\b' characters in the parse result
      if (newText == parsedText)
      {
        // Only text without a '\b' is checked, so a backspace keystroke is never blocked even when
        // the shorter result would fail. For example, "12" plus '\b' gives "12\b", which parses to
        // "1" and differs, so it passes unchecked.
        allowed = IsAllowed(parsedText);
      }

      if (!allowed)
      {
        // Called once per rejected attempt, whether the source is a key press, a paste or a Text
        // assignment.
        OnInvalidInputAttempt();
      }

      return allowed;
    }

    /// <summary>
    /// Returns the specified text pending any necessary transformations needed
    /// to comply with the CharacterCasing property.
    /// </summary>
    /// <param name="text">Text to be transformed.</param>
    /// <returns>Transformed text.</returns>
    private string AdjustCharacterCasing(string text)
    {
      // The check must see the same casing the base text box will store, or a lowercase hex letter
      // could be rejected while its uppercase form is valid.
      string result = null;

      //transform to uppercase if specified
      if (this.CharacterCasing == CharacterCasing.Upper)
      {
        result = text.ToUpper();
      }
      //transform to lowercase if specified
      else if (this.CharacterCasing == CharacterCasing.Lower)
      {
        result = text.ToLower();
      }
      //do nothing
      else
      {
        result = text;
      }
      return result;
    }

    /// <summary>
    /// Parse out backspace \b characters.
    /// </summary>
    /// <param name="text">Text to be parsed.</param>
    /// <returns>Parsed text.</returns>
    private string ParseOutBackspaces(string text)
    {
      //parse out back space characters
      int idx = 0;
      // Each '\b' removes itself and the character before it. For example, "ab\bc" becomes "ac". A
      // leading '\b' has nothing before it, so only the '\b' is removed.
      while ((idx = text.IndexOf('\b')) != -1)
      {
        if (idx > 0)
        {
          text = text.Remove(idx - 1, 2);
        }
        else
        {
          text = text.Remove(idx, 1);
        }
      }
      return text;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Overrides OnKeyDown to explicitly handle Control-X, Control-C,
    /// Control-V and Control-A operations in order to ignore their processing
    /// upon the OnKeyPress event.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);

      // The flag makes OnKeyPress skip the check for the control character these shortcuts
      // produce, which would otherwise fail IsAllowed and be swallowed.
      if (e.Control)
      {
        if (e.KeyCode == Keys.X || //cut
            e.KeyCode == Keys.C || //copy
            e.KeyCode == Keys.V || //paste
            e.KeyCode == Keys.A)   //select all
        {
          m_isSpecialOp = true;
        }
      }
    }

    /// <summary>
    /// Reset the m_isSpecialOp field to false because the non-character key command
    /// is complete at this point.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);

      // Any key release clears the flag, so a later plain key press is checked again.
      m_isSpecialOp = false;
    }

    /// <summary>
    /// Overrides OnKeyPress to allow or disallow free form entry.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      //only check if it is not a special keyboard operation
      if (!m_isSpecialOp)
      {
        //if input is not allowed,
        if (!ShouldAllowInputAttempt(e.KeyChar.ToString()))
        {
          //indicate as handled
          e.Handled = true;

          //exit early
          return;
        }
      }

      //delegate to base
      base.OnKeyPress(e);
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Overrides Text property to ensure that the set value is allowed.
    /// </summary>
    public new string Text
    {
      // The property is declared new, so code holding a TextBox or base-type reference bypasses
      // this check.
      get
      {
        return base.Text;
      }
      set
      {
        //ensure that setting the text is allowed
        if (ShouldAllowInputAttempt(value, true))
        {
          //delegate to base
          base.Text = value;

          //put cursor at the end of the string
          base.SelectionStart = this.Text.Length;
          // A rejected value leaves the old text in place and selects all of it.
          this.SelectionLength = 0;
        }
        else
        {
          //select all text if setting is disallowed
          base.SelectAll();
        }
      }
    }

    #endregion

    #region Protected Overridden Methods
    /// <summary>
    /// Overridden to intercept paste commands.
    /// </summary>
    /// <param name="m">Windows message.</param>
    protected override void WndProc(ref Message m)
    {
      //if it's a paste command
      if (m.Msg == WM_PASTE)
      {
        //get the clipboard text
        string clipboardText = Clipboard.GetText();

        //if the clipboard text is not allowed
        if (!ShouldAllowInputAttempt(clipboardText))
        {
          // Returning without calling base swallows the WM_PASTE, so nothing of the clipboard text
          // is inserted. Ctrl+V reaches here because OnKeyPress skipped its check.
          return;
        }
      }

      //delegate to base
      base.WndProc(ref m);
    }
    #endregion
  }

}
