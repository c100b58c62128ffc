/*
 * Base for the grid's in-place editors. Subclasses render and parse the value through
 * GetDisplayValue and SetDisplayValue, and Text is routed through those two, so reading Text
 * yields the editors' current contents. CommitChanges turns that text into a value with the owning
 * property's PropertyValue and stores it only when it differs from the old value. It reports
 * outcomes to the grid between NotifyBeginCommitChanges and NotifyEndCommitChanges. The owner
 * enumerator must be assigned before a commit runs, and m_currentValueValidationResult carries the
 * last outcome from one commit to the next, so a later success or restore can tell the grid an
 * earlier error is over.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    public abstract class InPlaceControl : Control, IInPlaceControl
    {
        /// <summary>
        /// Builds the string that Text returns and that a clipboard copy puts out; CommitChanges
        /// converts exactly this string.
        /// </summary>
        protected abstract string GetDisplayValue();

        /// <summary>
        /// Receives each string assigned to Text, before base.Text stores it, and must spread it
        /// over the child editors.
        /// </summary>
        protected abstract void SetDisplayValue(string value);

        public InPlaceControl()
        {
            Cursor = Cursors.Arrow;
            // The helper is exposed through the TextBox property. Its copy event asks this control
            // for GetDisplayValue, and pasted text is forwarded to OnTextPasting.
            m_clipboardHandler = new InPlaceClipboardHandlerTextBox();
            m_clipboardHandler.ClipboardCopying += new ClipboardCopyingEventHandler(ClipboardHandler_ClipboardCopying);
            m_clipboardHandler.ClipboardPasted += new ClipboardPastedEventHandler(ClipboardHandler_ClipboardPasted);
        }

        string ClipboardHandler_ClipboardCopying(object sender, EventArgs e)
        {
            return GetDisplayValue();
        }

        void ClipboardHandler_ClipboardPasted(object sender, string text)
        {
            OnTextPasting(text);
        }

        /// <summary>
        /// Does nothing here; subclasses override it to put pasted text into their own fields.
        /// </summary>
        protected virtual void OnTextPasting(string text)
        {
        }

        /// <summary>
        /// The getter rebuilds base.Text from GetDisplayValue on every read. m_settingTest stays
        /// true while base.Text is assigned, so if that assignment leads back into this getter, the
        /// nested read returns the stored base.Text instead of recursing.
        /// </summary>
        public override string Text
        {
            get
            {
                if (m_settingTest == false)
                {
                    m_settingTest = true;
                    base.Text = GetDisplayValue();
                    m_settingTest = false;
                }
                return base.Text;
            }
            set
            {
                // The child editors get the value first; base.Text keeps the raw string only until
                // the next read rebuilds it from them.
                SetDisplayValue(value);
                base.Text = value;
            }
        }

        bool m_settingTest = false;

        /// <summary>
        /// Returns the validation outcome. It stays PreviousValueRestored when the grid is already
        /// inside a commit or when the converted value equals the stored one.
        /// </summary>
        public virtual PropertyValue.ValueValidationResult CommitChanges(bool final)
        {
            PropertyValue.ValueValidationResult result = PropertyValue.ValueValidationResult.PreviousValueRestored;
            object newValue = null;

            try
            {
                m_ownerPropertyEnum.Property.ParentGrid.NotifyBeginCommitChanges(new CommitChangesEventArgs(m_ownerPropertyEnum, Text, true));
                // Returning here still runs the finally block, so every begin notification is
                // matched by an end notification, in this case with a null value.
                if (m_ownerPropertyEnum.Property.ParentGrid.IsInsideCommitChangesRecursion)
                {
                    return result;
                }

                // With several target instances the old value stays null, so any non-null
                // converted value counts as a change.
                object oldValue = null;
                if (m_ownerPropertyEnum.Property.Value.HasMultipleValues == false)
                {
                    oldValue = m_ownerPropertyEnum.Property.Value.GetValue();
                }

                try
                {
                    // In a multiple-value selection an empty Text leaves newValue null. With
                    // oldValue also null, the compare below takes the no-change branch and simply
                    // redisplays the property.
                    if (!m_ownerPropertyEnum.Property.Value.HasMultipleValues || Text.Length != 0)
                    {
                        newValue = m_ownerPropertyEnum.Property.Value.ConvertDisplayedStringToValue(Text);
                    }
                }
                catch (Exception conversionException)
                {
                    // A failed conversion is reported with its exception. In IgnoreAndRestore mode
                    // the text is reset to the property's display string and a second notification
                    // reports the restore. The stored outcome is returned either way, so in other
                    // modes the caller sees TypeConverterFailed and the bad text stays.
                    m_currentInvalidPropertyEnum = this.OwnerPropertyEnumerator;
                    m_currentValueValidationResult = PropertyValue.ValueValidationResult.TypeConverterFailed;

                    m_ownerPropertyEnum.Property.ParentGrid.NotifyValueValidation(new ValueValidationEventArgs(this.OwnerPropertyEnumerator, m_currentInvalidPropertyEnum, Text, PropertyValue.ValueValidationResult.TypeConverterFailed, conversionException));
                    if (m_ownerPropertyEnum.Property.ParentGrid.ValueNotValidBehaviorMode == VisualHint.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore)
                    {
                        Text = m_ownerPropertyEnum.Property.Value.DisplayString;
                        m_currentValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;

                        m_ownerPropertyEnum.Property.ParentGrid.NotifyValueValidation(new ValueValidationEventArgs(this.OwnerPropertyEnumerator, m_currentInvalidPropertyEnum, m_ownerPropertyEnum.Property.Value.GetValue(), m_currentValueValidationResult));
                    }

                    return m_currentValueValidationResult;
                }
                PropertyEnumerator currentPropEnum;

                // A change is either a non-null new value unequal to the old one, or a null new
                // value replacing a non-null one. For example, old 12.5 and new 12.5 go to the
                // else branch and only refresh the text.
                if ((newValue != null && (oldValue == null || newValue.Equals(oldValue) == false)) || (newValue == null && oldValue != null))
                {
                    // BeginUpdate here is paired with EndUpdate at the end of this branch.
                    m_ownerPropertyEnum.Property.ParentGrid.BeginUpdate();
                    // PreviousValue is captured before the write so the grid can still see the
                    // value being replaced.
                    m_ownerPropertyEnum.Property.Value.PreviousValue = m_ownerPropertyEnum.Property.Value.GetValue();

                    // newValue is passed by ref and may be changed by the call. currentPropEnum
                    // receives the enumerator a failure is attributed to, which the notifications
                    // below use.
                    result = m_ownerPropertyEnum.Property.Value.SetValueFromInPlaceCtrl(ref newValue, out currentPropEnum, null);
                    if (PropertyValue.IsErrorCode(result))
                    {
                        m_currentInvalidPropertyEnum = currentPropEnum;
                        // A read-only failure is reported without an exception; every other error
                        // also passes the exception last reported by client code.
                        if (result == PropertyValue.ValueValidationResult.PropertyReadOnly)
                        {
                            OwnerPropertyEnumerator.Property.ParentGrid.NotifyValueValidation(new ValueValidationEventArgs(this.OwnerPropertyEnumerator, m_currentInvalidPropertyEnum, newValue, PropertyValue.ValueValidationResult.PropertyReadOnly));
                        }
                        else
                        {
                            OwnerPropertyEnumerator.Property.ParentGrid.NotifyValueValidation(new ValueValidationEventArgs(this.OwnerPropertyEnumerator, m_currentInvalidPropertyEnum, newValue, result, m_ownerPropertyEnum.Property.Value.LastExceptionByClient));
                        }
                    }

                    // On success, or in IgnoreAndRestore mode, the text is refreshed from the
                    // property; in other modes an invalid entry stays in the editor so it can be
                    // corrected.
                    if (m_ownerPropertyEnum.Property.ParentGrid.ValueNotValidBehaviorMode == VisualHint.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore || result == PropertyValue.ValueValidationResult.Validated)
                    {
                        Text = m_ownerPropertyEnum.Property.Value.DisplayString;
                    }

                    // In IgnoreAndRestore mode the error is turned into PreviousValueRestored and
                    // announced with the value the property actually kept.
                    if (m_ownerPropertyEnum.Property.ParentGrid.ValueNotValidBehaviorMode == VisualHint.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore && PropertyValue.IsErrorCode(result))
                    {
                        result = PropertyValue.ValueValidationResult.PreviousValueRestored;
                        m_ownerPropertyEnum.Property.ParentGrid.NotifyValueValidation(new ValueValidationEventArgs(OwnerPropertyEnumerator, m_currentInvalidPropertyEnum, m_ownerPropertyEnum.Property.Value.GetValue(), result));
                    }

                    if (result == PropertyValue.ValueValidationResult.Validated)
                    {
                        // If the previous commit ended in error, the grid is told separately that
                        // the property now validates, before the change notification.
                        if (PropertyValue.IsErrorCode(m_currentValueValidationResult))
                        {
                            m_ownerPropertyEnum.Property.ParentGrid.NotifyValueValidation(new ValueValidationEventArgs(this.OwnerPropertyEnumerator, m_currentInvalidPropertyEnum, m_ownerPropertyEnum.Property.Value.GetValue(), result));
                        }
                        m_ownerPropertyEnum.Property.ParentGrid.NotifyPropertyChanged(new VisualHint.SmartPropertyGrid.PropertyChangedEventArgs(m_ownerPropertyEnum));
                    }

                    // Saved for the next commit, which uses it to decide whether an earlier error
                    // must be reported as cleared.
                    m_currentValueValidationResult = result;
                    m_ownerPropertyEnum.Property.ParentGrid.EndUpdate();
                }
                else
                {
                    // No change: the editors are reset to the property's display string, and an
                    // error left by an earlier commit is reported as restored.
                    Text = m_ownerPropertyEnum.Property.Value.DisplayString;
                    if (PropertyValue.IsErrorCode(m_currentValueValidationResult))
                    {
                        m_currentValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
                        m_ownerPropertyEnum.Property.ParentGrid.NotifyValueValidation(new ValueValidationEventArgs(this.OwnerPropertyEnumerator, m_currentInvalidPropertyEnum, m_ownerPropertyEnum.Property.Value.GetValue(), m_currentValueValidationResult));
                    }
                }
            }
            finally
            {
                // Sent on every exit, including the early return and a failed conversion, with
                // whatever newValue held at that point.
                m_ownerPropertyEnum.Property.ParentGrid.NotifyEndCommitChanges(new CommitChangesEventArgs(m_ownerPropertyEnum, newValue, false));
            }
            return result;
        }

        /// <summary>
        /// Default behavior: no drop-down container, Tab moves on to the next property, and F4 and
        /// parent key presses are not handled.
        /// </summary>
        public virtual Control GetDropDownContainer()
        {
            return null;
        }

        public virtual bool GoToNextPropertyOnTab(bool forward)
        {
            return true;
        }

        public virtual void OnF4()
        {
        }

        public virtual bool OnParentKeyDown(KeyEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// The setter keeps the result of Clone on the given enumerator, not the enumerator itself,
        /// and a null clears it and stops. While the grid is refreshing properties the text is not
        /// reloaded. A hidden control has its stored outcome reset to the starting
        /// PreviousValueRestored before the display string is loaded into Text.
        /// </summary>
        public virtual PropertyEnumerator OwnerPropertyEnumerator
        {
            get
            {
                return m_ownerPropertyEnum;
            }
            set
            {
                m_ownerPropertyEnum = value == null ? null : (PropertyEnumerator)value.Clone();
                if (value == null)
                {
                    return;
                }

                if (m_ownerPropertyEnum.Property.ParentGrid.IsInsideRefreshProperties)
                {
                    return;
                }

                if (this.Visible == false)
                {
                    m_currentValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
                }
                Text = m_ownerPropertyEnum.Property.Value.DisplayString;
            }
        }

        private bool m_realtimeChange = true;
        public virtual bool RealtimeChange
        {
            get
            {
                return m_realtimeChange;
            }
            set
            {
                m_realtimeChange = value;
            }
        }

        public virtual void RepositionChildren()
        {
        }

        public virtual bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            return false;
        }

        /// <summary>
        /// Returns the clipboard helper created in the constructor.
        /// </summary>
        public virtual TextBox TextBox
        {
            get
            {
                return m_clipboardHandler;
            }
        }

        InPlaceClipboardHandlerTextBox m_clipboardHandler;

        /// <summary>
        /// For WM_SETFOCUS the WParam handle is the window losing focus, and for WM_KILLFOCUS it is
        /// the one gaining it. Control.FromHandle gives null when that handle belongs to no Windows
        /// Forms control. The message is always passed on to the base.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == Win32Calls.WM_SETFOCUS)
            {
                m_wmFocusMissingArg = Control.FromHandle(m.WParam);
            }
            else if (m.Msg == Win32Calls.WM_KILLFOCUS)
            {
                m_wmFocusMissingArg = Control.FromHandle(m.WParam);
            }
            base.WndProc(ref m);
        }
        Control m_wmFocusMissingArg = null;

        /// <summary>
        /// Asks the owning property, so it needs OwnerPropertyEnumerator to be set.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return m_ownerPropertyEnum.Property.Value.IsReadOnly(m_ownerPropertyEnum);
            }
        }

        /// <summary>
        /// Enumerator blamed by the last failed validation; it is passed along in later restore and
        /// success notifications.
        /// </summary>
        PropertyEnumerator m_currentInvalidPropertyEnum = null;
        PropertyEnumerator m_ownerPropertyEnum = null;

        PropertyValue.ValueValidationResult m_currentValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;

        /// <summary>
        /// Moving runs the size-changed path too, so children are repositioned on every move as
        /// well as every resize.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            OnSizeChanged(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RepositionChildren();
        }

        /// <summary>
        /// Color and font changes are pushed to direct children only, keeping the sub-editors
        /// matched to this control.
        /// </summary>
        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            foreach (Control ctrl in this.Controls)
            {
                ctrl.ForeColor = this.ForeColor;
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            foreach (Control ctrl in this.Controls)
            {
                ctrl.BackColor = this.BackColor;
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            foreach (Control ctrl in this.Controls)
            {
                ctrl.Font = this.Font;
            }
        }

        /// <summary>
        /// Runs a final commit and returns false only when it fails while the grid is in KeepFocus
        /// mode; a subclass can use false to keep the user in the editor.
        /// </summary>
        protected virtual bool Commit()
        {
            bool result = true;
            PropertyValue.ValueValidationResult commitResult = CommitChanges(true);
            if (PropertyValue.IsErrorCode(commitResult) && m_ownerPropertyEnum.Property.ParentGrid.ValueNotValidBehaviorMode == VisualHint.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// m_childHasFocus is set on enter and cleared on leave, so it shows whether focus is
        /// inside this control or one of its children; Rollback reads it.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            m_childHasFocus = true;
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            m_childHasFocus = false;
            base.OnLeave(e);
        }

        /// <summary>
        /// Puts the property's current display string back into the editors and runs a final commit
        /// on it. If focus is inside this control, it then passes Escape to ProcessDialogKey.
        /// </summary>
        protected virtual void Rollback()
        {
            Text = m_ownerPropertyEnum.Property.Value.DisplayString;
            CommitChanges(true);
            if (m_childHasFocus)
            {
                ProcessDialogKey(Keys.Escape);
            }
        }

        bool m_childHasFocus = false;

    }
}
