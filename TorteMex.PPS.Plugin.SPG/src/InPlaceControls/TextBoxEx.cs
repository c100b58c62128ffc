/*
 * Extends the WinForms TextBox into a numeric entry box that checks every keystroke, paste and
 * programmatic text change before it lands. Type picks which nested settings object, integer or
 * decimal, supplies the range, precision, formatting and default value; those objects also
 * recompute MaxLength whenever a bound changes. Candidate text is built in ShouldAllowInputAttempt
 * and judged by IsAllowed, and an emptied box is refilled with DefaultText unless ForceText is
 * clearing it. Navigation and finishing keys become the Commit, Rollback, MoveNextControl and
 * MovePreviousControl events, which the owner handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using TorteMex.PPS.Utility;
using System.ComponentModel;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    public class TextBoxEx : TextBox
    {
        /// <summary>
        /// This is the Win32 message that tells an edit control to paste the clipboard; WndProc
        /// intercepts it to validate the pasted text.
        /// </summary>
        private const int WM_PASTE = 0x0302;

        #region Events

        #region Commit

        private CancelEventHandler m_Commit;
        /// <summary>
        /// Event raised when the TextBox attempts to exit 
        /// </summary>
        public event CancelEventHandler Commit
        {
            add
            {
                // Lock-free add: read the current delegate, combine it with the new one, and
                // publish the result with CompareExchange only if the field still holds what was
                // read. If another thread changed the field in between, the loop retries with the
                // newer value, so no subscription is lost.
                CancelEventHandler cancelEventHandler1 = m_Commit;
                CancelEventHandler cancelEventHandler2;
                do
                {
                    cancelEventHandler2 = cancelEventHandler1;
                    CancelEventHandler handler3 = (CancelEventHandler)Delegate.Combine(cancelEventHandler2, value);
                    cancelEventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_Commit, handler3, cancelEventHandler2);
                }
                while (cancelEventHandler1 != cancelEventHandler2);
            }
            remove
            {
                // This is the same compare-and-retry loop as add, using Delegate.Remove; removing
                // a handler that was never added leaves the list unchanged.
                CancelEventHandler cancelEventHandler1 = m_Commit;
                CancelEventHandler cancelEventHandler2;
                do
                {
                    cancelEventHandler2 = cancelEventHandler1;
                    CancelEventHandler handler3 = (CancelEventHandler)Delegate.Remove(cancelEventHandler2, value);
                    cancelEventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_Commit, handler3, cancelEventHandler2);
                }
                while (cancelEventHandler1 != cancelEventHandler2);
            }
        }

        #endregion

        #region Rollback

        private EventHandler m_Rollback;
        /// <summary>
        /// Event raised when the TextBox data should be rolled back
        /// </summary>
        public event EventHandler Rollback
        {
            add
            {
                // Same compare-and-retry pattern as the Commit accessors, for both add and remove.
                EventHandler eventHandler1 = m_Rollback;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_Rollback, handler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler1 = m_Rollback;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_Rollback, handler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
        }

        #endregion

        #region MoveNextControl

        private EventHandler m_MoveNextControl;
        /// <summary>
        /// Event raised when the TextBox should ask the parent to put focus on the next control
        /// </summary>
        public event EventHandler MoveNextControl
        {
            add
            {
                // Same compare-and-retry pattern as the Commit accessors, for both add and remove.
                EventHandler eventHandler1 = m_MoveNextControl;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_MoveNextControl, handler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler1 = m_MoveNextControl;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_MoveNextControl, handler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
        }

        #endregion

        #region MovePreviousControl

        private EventHandler m_MovePreviousControl;
        /// <summary>
        /// Event raised when the TextBox should ask the parent to put focus on the previous control
        /// </summary>
        public event EventHandler MovePreviousControl
        {
            add
            {
                // Same compare-and-retry pattern as the Commit accessors, for both add and remove.
                EventHandler eventHandler1 = m_MovePreviousControl;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_MovePreviousControl, handler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler1 = m_MovePreviousControl;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange(ref m_MovePreviousControl, handler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
        }

        #endregion

        #endregion

        #region Properties

        #region IsEditable related properties and members

        /// <summary>
        /// This starts as true, so a new box accepts input; while it is false, every keystroke,
        /// paste and non-editable Delete is refused.
        /// </summary>
        private bool m_isEditable = true;

        #endregion IsEditable related properties and members

        #region Constructor

        public TextBoxEx()
        {
            // An empty NextControlChars means no typed character jumps focus. With both
            // IsFirstControl and IsLastControl true, Tab and Shift+Tab commit instead of moving
            // between sibling boxes.
            NextControlChars = new char[] {};
            IsFirstControl = true;
            IsLastControl = true;
            // Both settings objects receive this box so their bound setters can update its
            // MaxLength.
            IntegerSettings = new TextBoxExIntegerSettings(this);
            DecimalSettings = new TextBoxExDecimalSettings(this);
        }

        #endregion

        #region Type

        #region Type related properties and members

        public TextBoxExType Type { get; set; }

        #endregion Type related properties and members

        #endregion

        #region Integer Related Type Members

        /// <summary>
        /// Holds the bounds for Integer mode. Both bounds start at the full Int32 range, and
        /// MaxLength is recalculated only when a bound actually changes, so it keeps the TextBox
        /// default until then.
        /// </summary>
        public class TextBoxExIntegerSettings
        {
            #region Members

            private Int32 m_minimumValue = int.MinValue;
            private Int32 m_maximumValue = int.MaxValue;

            #endregion Members

            #region Constructor

            public TextBoxExIntegerSettings(TextBoxEx owner)
            {
                Owner = owner;
            }

            #endregion Constructor

            #region Properties

            public TextBoxEx Owner { get; private set; }
            public Int32 MinimumValue
            {
                get
                {
                    return m_minimumValue;
                }
                set
                {
                    if (value != this.MinimumValue)
                    {
                        m_minimumValue = value;
                        UpdateMaxLength();
                    }
                }
            }
            public Int32 MaximumValue
            {
                get
                {
                    return m_maximumValue;
                }
                set
                {
                    if (value != this.MaximumValue)
                    {
                        m_maximumValue = value;
                        UpdateMaxLength();
                    }
                }
            }
            /// <summary>
            /// This is the source of DefaultText: zero, or the minimum when the minimum is
            /// positive. For example, a minimum of 5 gives 5 and a minimum of -10 gives 0.
            /// </summary>
            public new Int32 DefaultValue
            {
                get
                {
                    return Math.Max(0, MinimumValue);
                }
            }

            #endregion Properties

            #region Private methods

            /// <summary>
            /// MaxLength becomes the longer of the two formatted bounds. For example, int.MinValue
            /// "-2147483648" (11 characters) against int.MaxValue "2147483647" (10 characters)
            /// gives 11.
            /// </summary>
            private void UpdateMaxLength()
            {
                Owner.MaxLength = Math.Max(FormatValue(MinimumValue).Length,
                    FormatValue(MaximumValue).Length);
            }

            #endregion

            #region IsAllowed

            /// <summary>
            /// Judges a complete candidate text: it must parse as Int32 and fall inside the bounds.
            /// Empty text fails the parse and is refused.
            /// </summary>
            public Boolean IsAllowed(String str)
            {
                bool result = false;

                if (str == CultureHelper.NegativeSign)
                {
                    // Needs to support just the '-' at the beginning, this 
                    // needs to be allowed since if a digit is replace with '-'
                    // it shouldn't immediately be thrown out and '-' isn't really a digit.
                    result = MinimumValue < 0;
                }
                else
                {
                    Int32 intValue = 0;
                    result = Int32.TryParse(str, out intValue);

                    if (result == true)
                    {
                        result = (intValue >= MinimumValue && intValue <= MaximumValue);
                        // With an all-negative range, values above the maximum but not below the
                        // minimum are accepted, so a number can be typed digit by digit. For
                        // example, with a minimum of -100 and a maximum of -10, the partial "-5"
                        // on the way to "-50" passes.
                        if ((result == false) && (MaximumValue < 0)) result = (intValue >= MinimumValue);
                    }
                }

                return result;
            }

            #endregion IsAllowed

            #region FormatValue

            public String FormatValue(Int32 value)
            {
                return value.ToString();
            }

            #endregion FormatValue
        }

        #endregion Integer Related Type Members

        #region Decimal Related Type Members

        /// <summary>
        /// Decimal counterpart of the integer settings, with Precision (default 8) added; each of
        /// the three setters recomputes MaxLength only on a real change.
        /// </summary>
        public class TextBoxExDecimalSettings
        {
            private Double m_minimumValue = Double.MinValue;
            private Double m_maximumValue = Double.MaxValue;
            public int m_precision = 8;

            public TextBoxExDecimalSettings(TextBoxEx owner)
            {
                Owner = owner;
            }

            public TextBoxEx Owner { get; private set; }
            public Double MinimumValue
            {
                get
                {
                    return m_minimumValue;
                }
                set
                {
                    if (value != MinimumValue)
                    {
                        m_minimumValue = value;
                        UpdateMaxLength();
                    }
                }
            }
            public Double MaximumValue
            {
                get
                {
                    return m_maximumValue;
                }
                set
                {
                    if (value != MaximumValue)
                    {
                        m_maximumValue = value;
                        UpdateMaxLength();
                    }
                }
            }
            public Int32 Precision
            {
                get
                {
                    return m_precision;
                }
                set
                {
                    if (value != Precision)
                    {
                        m_precision = value;
                        UpdateMaxLength();
                    }
                }
            }
            public new Double DefaultValue
            {
                get
                {
                    return Math.Max(0, MinimumValue);
                }
            }

            /// <summary>
            /// The formatted bounds include Precision decimals. For example, a minimum of -180 and
            /// a maximum of 180 at precision 6 give "-180.000000" (11 characters) and "180.000000"
            /// (10), hence MaxLength 11 with a one-character separator.
            /// </summary>
            private void UpdateMaxLength()
            {
                Owner.MaxLength = Math.Max(FormatValue(MinimumValue).Length,
                    FormatValue(MaximumValue).Length);
            }


            public Boolean IsAllowed(String str)
            {
                bool result = false;

                if (str == CultureHelper.NegativeSign)
                {
                    // Needs to support just the '-' at the beginning, this 
                    // needs to be allowed since if a digit is replace with '-'
                    // it shouldn't immediately be thrown out and '-' isn't really a digit.
                    result = MinimumValue < 0;
                }
                else
                {
                    Double doubleValue = 0;
                    result = Double.TryParse(str, out doubleValue);

                    if (result == true)
                    {
                        result = (doubleValue >= MinimumValue && doubleValue <= MaximumValue);
                        // This is the same all-negative-range allowance as in the integer
                        // settings.
                        if ((result == false) && (MaximumValue < 0)) result = (doubleValue >= MinimumValue);

                        if (result == true)
                        {
                            // The precision test counts the characters after the culture's decimal
                            // separator in the parsed value's own string. "12.345" at precision 2
                            // has 3 and is refused, while "1.50" round-trips as "1.5" with 1, so
                            // trailing zeros never count.
                            String strContValue = doubleValue.ToString();
                            int nDecimalSeparatorIndex = strContValue.IndexOf(CultureHelper.DecimalSeparator);
                            if (nDecimalSeparatorIndex != -1) //fraction part present
                            {
                                int nFractChars = strContValue.Length - (nDecimalSeparatorIndex + 1);
                                result = (nFractChars <= this.Precision);
                            }
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Uses a fixed-point format with exactly Precision decimals, so precision 3 turns 1.5
            /// into "1.500"; the separator follows the current culture.
            /// </summary>
            public String FormatValue(Double value)
            {
                return value.ToString("0." + new String('0', Precision));
            }
        }

        #endregion Decimal Related Type Members

        #region IntegerValue

        public TextBoxExIntegerSettings IntegerSettings { get; private set; }
        public Int32 IntegerValue
        {
            get
            {
                int value;
                // Unparseable or empty text reads as -1.
                if (!int.TryParse(this.Text, out value)) value = -1;
                return value;
            }
            set
            {
                // The value is formatted and range-checked first, so an out-of-range value leaves
                // the text unchanged; an accepted value still passes the Text setter's own check.
                string text = IntegerSettings.FormatValue(value);
                if (IntegerSettings.IsAllowed(text)) this.Text = text;
            }
        }

        #endregion

        #region DecimalValue

        #region Decimal Related Properties and Members

        public TextBoxExDecimalSettings DecimalSettings { get; private set; }

        #endregion Decimal Related Properties and Members

        public Double DecimalValue
        {
            get
            {
                double value;
                // As with IntegerValue, unparseable or empty text reads as -1.
                if (!double.TryParse(this.Text, out value)) value = -1;
                return value;
            }
            set
            {
                // Formatting before the check rounds the value to Precision, so 1.23456789012 at
                // precision 8 is stored as "1.23456789".
                string text = DecimalSettings.FormatValue(value);
                if (DecimalSettings.IsAllowed(text)) this.Text = text;
            }
        }

        #endregion

        #region FormattedValue

        /// <summary>
        /// Reformats the current text through the active settings, so "12.5" in Decimal mode at
        /// precision 8 gives "12.50000000"; text that does not parse is formatted from -1.
        /// </summary>
        public String FormattedValue
        {
            get
            {
                String text = null;

                if (this.Type == TextBoxExType.Integer)
                {
                    text = IntegerSettings.FormatValue(IntegerValue);
                }
                else if (this.Type == TextBoxExType.Decimal)
                {
                    text = DecimalSettings.FormatValue(DecimalValue);
                }
                else
                {
                    throw new NotSupportedException();
                }

                return text;
            }
        }
        #endregion

        #region NextControlChars

        #region NextControlChars related properties and members

        /// <summary>
        /// Each single character in this array moves focus to the next control instead of being
        /// typed.
        /// </summary>
        public Char[] NextControlChars { get; set; }

        #endregion NextControlChars related properties and members

        #endregion

        #region DefaultText

        /// <summary>
        /// This is the text written back when the box is emptied: the settings' DefaultValue,
        /// formatted. For example, a decimal box with the default minimum and precision 8 gives
        /// "0.00000000" with a '.' separator.
        /// </summary>
        public String DefaultText
        {
            get
            {
                String text = null;

                if (this.Type == TextBoxExType.Integer)
                {
                    text = IntegerSettings.FormatValue(IntegerSettings.DefaultValue);
                }
                else if (this.Type == TextBoxExType.Decimal)
                {
                    text = DecimalSettings.FormatValue(DecimalSettings.DefaultValue);
                }
                else
                {
                    throw new NotSupportedException();
                }

                return text;
            }
        }

        #endregion

        #region IsFirstControl

        public Boolean IsFirstControl { get; set; }

        #endregion

        #region IsLastControl

        public Boolean IsLastControl { get; set; }

        #endregion

        #region IsEditable

        public Boolean IsEditable 
        {
            get
            {
                return m_isEditable;
            }
            set
            {
                m_isEditable = value;
                if (this.IsEditable)
                {
                    // The parent's ForeColor is read here when a parent is set; otherwise the
                    // color is reset so it follows the parent once the box is added.
                    if (this.Parent != null)
                        this.ForeColor = this.Parent.ForeColor;     // use SPG style
                    else
                        this.ResetForeColor();
                }
                else
                {
                    this.ForeColor = SystemColors.GrayText;     // Gray out text
                }
            }
        }

        #endregion IsEditable

        #endregion Properties

        #region Validation

        #region ShouldAllowInputAttempt

        private bool ShouldAllowInputAttempt(String newChars)
        {
            return ShouldAllowInputAttempt(newChars, false);
        }

        private bool ShouldAllowInputAttempt(String newChars, Boolean overwriteExisting)
        {
            // A non-editable box refuses everything here without calling OnInvalidInputAttempt.
            bool shouldAllowInput = this.IsEditable;

            if (shouldAllowInput == true)
            {
                // A lone navigation character is consumed: it raises MoveNextControl and is never
                // inserted.
                if ((newChars.Length == 1) && (Array.Exists<Char>(
                    this.NextControlChars, c => (newChars[0] == c))))
                {
                    OnMoveNextControl(new EventArgs());
                    shouldAllowInput = false;
                }
                else
                {
                    String currentText = this.Text;
                    String nextText = null;

                    if (overwriteExisting == true)
                    {
                        nextText = newChars;
                    }
                    else
                    {
                        // The candidate is the current text with the selection replaced by the new
                        // characters. For example, "12.5" with the caret at 2 and "3" typed gives
                        // "123.5".
                        nextText = currentText.Remove(this.SelectionStart, this.SelectionLength);
                        nextText = nextText.Insert(this.SelectionStart, newChars);
                    }

                    // When the candidate contains backspace characters, it differs from its parsed
                    // form, so the range check is skipped and the input is allowed as long as the
                    // box is editable.
                    String parsedText = ParseOutBackspaces(nextText);
                    if (nextText == parsedText)
                        shouldAllowInput = this.IsAllowed(parsedText);

                    if (shouldAllowInput == false)
                    {
                        OnInvalidInputAttempt();
                    }
                }
            }

            return shouldAllowInput;
        }

        #endregion ShouldAllowInputAttempt

        #region Input validation routines and methods

        /// <summary>
        /// Returns false for a non-editable box without consulting the settings, and throws
        /// NotSupportedException when Type is neither Integer nor Decimal.
        /// </summary>
        protected Boolean IsAllowed(String value)
        {
            Boolean result = false;

            if (this.IsEditable == true)
            {
                if (this.Type == TextBoxExType.Integer)
                {
                    result = this.IntegerSettings.IsAllowed(value);
                }
                else if (this.Type == TextBoxExType.Decimal)
                {
                    result = this.DecimalSettings.IsAllowed(value);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            return result;
        }

        /// <summary>
        /// This is a hook for subclasses, called each time an editable box refuses an input
        /// attempt; it does nothing here.
        /// </summary>
        protected virtual void OnInvalidInputAttempt()
        {
        }

        /// <summary>Essentially, this method undoes the effects of backspace by removing the characters
        /// which went into the string being backspaced, thus resulting in a string with all 
        /// backspace characters removed.
        /// </summary>
        /// <param name="text">String containing the zero or more backspapce characters.</param>
        /// <returns>String with all backspace characters parsed out.</returns>
        private String ParseOutBackspaces(String text)
        {
            int index = 0;

            // Each backspace removes itself and the character before it, so "ab", a backspace and
            // "c" become "ac"; a leading backspace just drops itself. The loop rescans from the
            // start until none remain.
            while((index = text.IndexOf('\x8')) != -1)
            {
                if(index > 0)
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

        #endregion Input validation routines and methods

        #endregion Validation

        #region Event overrides

        #region OnKeyPress

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Rejected keystrokes are marked handled so the base TextBox never inserts them.
            // Control characters (copy, cut, paste shortcuts, backspace) of an editable box are
            // not checked as text.
            if (!(char.IsControl(e.KeyChar) && this.IsEditable) && ShouldAllowInputAttempt(e.KeyChar.ToString()) == false)
            {
                // A non-editable box reaches this branch for every key, control characters
                // included, because ShouldAllowInputAttempt refuses all input for it.
                e.Handled = true;
            }
            else
            {
                base.OnKeyPress(e);
            }
        }

        #endregion OnKeyPress

        #region OnTextChanged

        /// <summary>
        /// Programmatic text is validated as a whole replacement with IsEditable forced to true,
        /// and the old IsEditable is restored afterwards; each toggle also resets ForeColor through
        /// the IsEditable setter. Accepted text leaves the caret at the end. Refused text, such as
        /// an empty string, keeps the old text and selects it, which is why clearing goes through
        /// ForceText.
        /// </summary>
        public new String Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Always allow direct modification, do not validate text
                bool tempEdit = IsEditable;
                IsEditable = true;
                if (ShouldAllowInputAttempt(value, true))
                {
                    base.Text = value;
                    this.SelectionStart = base.Text.Length;
                    this.SelectionLength = 0;
                }
                else
                {
                    SelectAll();
                }
                IsEditable = tempEdit;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // An emptied box, unless ForceText emptied it, is refilled with DefaultText and
            // selected so the next keystroke replaces it. That assignment raises this handler
            // again with non-empty text, which ends the cycle. DefaultText is read only when the
            // text is empty, and it throws for types other than Integer and Decimal.
            if ((m_forcingText == false) && (this.Text == "") && this.Text != DefaultText)
            {
                this.Text = DefaultText;
                SelectAll();
            }
        }

        #endregion OnTextChanged

        #region ForceText
        private Boolean m_forcingText = false;
        /// <summary>
        /// Writes straight to the base Text and skips validation; the flag stops OnTextChanged from
        /// refilling an empty value with DefaultText.
        /// </summary>
        public void ForceText(String value)
        {
            m_forcingText = true;
            base.Text = value;
            m_forcingText = false;
        }
        #endregion ForceText

        #region WndProc

        protected override void WndProc(ref Message m)
        {
            String clipBoardText;

            #region Validate pasting (WM_PASTE)

            switch (m.Msg)
            {
                case WM_PASTE:
                    // The clipboard text is judged as if inserted over the current selection. A
                    // string that fails the check is dropped by returning before base.WndProc, so
                    // the paste never happens.
                    clipBoardText = Clipboard.GetText();
                    if (ShouldAllowInputAttempt(clipBoardText) == false)
                    {
                        return;
                    }
                    break;
            }

            #endregion Validate pasting (WM_PASTE)

            base.WndProc(ref m);
        }

        #endregion WndProc

        #region OnKeyDown

        /// <summary>
        /// Left at the start collapses a selection first, and only a second press moves to the
        /// previous control; Right at the end moves on at once. Delete is marked handled when the
        /// box is not editable. The base handler always runs afterwards.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left)
            {
                if (this.SelectionStart == 0)
                {
                    if (this.SelectionLength > 0)
                    {
                        this.SelectionLength = 0;
                    }
                    else
                    {
                        OnMovePreviousControl(new EventArgs());
                    }
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (this.SelectionStart == this.Text.Length)
                {
                    OnMoveNextControl(new EventArgs());
                }
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (this.IsEditable == false)
                {
                    e.Handled = true;
                }
            }

            base.OnKeyDown(e);
        }

        #endregion OnKeyDown

        #region ProcessDialogKey

        /// <summary>
        /// Return raises Commit and reports the key as handled only when a handler cancels it;
        /// Escape raises Rollback and reports false.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool ret = false;

            if (keyData == Keys.Return)
            {
                CancelEventArgs e = new CancelEventArgs(false);
                OnCommit(e);
                ret = e.Cancel;
            }
            else if (keyData == Keys.Escape)
            {
                OnRollback(new EventArgs());
            }
            else if (keyData == Keys.Tab)
            {
                // From the last box, Tab commits and then lets the base move focus if the commit
                // was accepted. From any other box, Tab raises MoveNextControl and consumes the
                // key.
                if (IsLastControl)
                {
                    CancelEventArgs e = new CancelEventArgs(false);
                    OnCommit(e);
                    ret = e.Cancel;
                    if (!ret)
                    {
                        ret = base.ProcessDialogKey(keyData);
                    }
                }
                else
                {
                    OnMoveNextControl(new EventArgs());
                    ret = true;
                }
            }
            else if (keyData == (Keys.LButton | Keys.Back | Keys.Shift))
            {
                // LButton (1) ORed with Back (8) gives 9, the value of Tab, so this branch is
                // Shift+Tab, mirroring Tab toward the first box.
                if (IsFirstControl)
                {
                    CancelEventArgs e = new CancelEventArgs(false);
                    OnCommit(e);
                    ret = e.Cancel;
                    if (!ret)
                    {
                        ret = base.ProcessDialogKey(keyData);
                    }
                }
                else
                {
                    OnMovePreviousControl(new EventArgs());
                    ret = true;
                }
            }
            else
            {
                ret = base.ProcessDialogKey(keyData);
            }

            return ret;
        }

        #endregion ProcessDialogKey

        #endregion Event overrides

        #region Event Related Methods/Members

        /// <summary>
        /// These methods raise the events through their backing fields. With no subscribers nothing
        /// happens, so Commit stays uncancelled when nobody listens.
        /// </summary>
        protected virtual void OnCommit(CancelEventArgs e)
        {
            m_Commit?.Invoke(this, e);
        }

        protected virtual void OnRollback(EventArgs e)
        {
            m_Rollback?.Invoke(this, e);
        }

        protected virtual void OnMoveNextControl(EventArgs e)
        {
            m_MoveNextControl?.Invoke(this, e);
        }

        protected virtual void OnMovePreviousControl(EventArgs e)
        {
            m_MovePreviousControl?.Invoke(this, e);
        }

        #endregion
    }
}
