using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.UI.Core {
	/// <summary>
	/// Supercharged TextBox.
	/// </summary>
	/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/*'/>
	public class TextBoxEx : TextBox {
		//***********************************************************************
		//***** Win32 Constants *************************************************
		//***********************************************************************
		private const int WM_PASTE = 0x0302;
		private const int WM_COPY = 0x0301;
		//***********************************************************************
		//***** Events **********************************************************
		//***********************************************************************
		private TextChangingEventHandler m_TextChanging;
        /// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/TextChanging/*'/>
		public event TextChangingEventHandler TextChanging {
			add	{ m_TextChanging += value; }
			remove { m_TextChanging -= value; }
		}

		//***********************************************************************
		//***** Instance Variables **********************************************
		//***********************************************************************
		private bool m_specialOp = false;
		private bool m_keyboardBackspace = false;

		private TextBoxExType m_type = TextBoxExType.String;
		
		private TextBoxExStringOptions m_stringOptions = new TextBoxExStringOptions();
		private TextBoxExIntegerOptions m_integerOptions = new TextBoxExIntegerOptions();
		private TextBoxExUnsignedIntegerOptions m_unsignedIntegerOptions = new TextBoxExUnsignedIntegerOptions();
		private TextBoxExDecimalOptions m_decimalOptions = new TextBoxExDecimalOptions();

		private ErrorProvider m_errorProvider = new ErrorProvider();
		private string m_lastKnownGoodValue = "";
		private ToolTip m_toolTip = new ToolTip();
		private bool m_commitOnEnterKeyPress = true;
		private bool m_allowCopyToClipboard = true;
		private bool m_showToolTipOnError = true;
		private bool m_validateInput = true;
        private TextBoxExIconType m_IconType = TextBoxExIconType.Error;
        private Icon m_ErrorProviderDefaultIcon;

		//Data used so that we can support intercepting the AcceptKey, i.e. the Enter key
		IButtonControl m_acceptButton;

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/TextBoxEx/*'/>
		public TextBoxEx() {
			m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			// The default icon is saved so IconType can reset the icon to it. Both icon types
			// currently use this icon.
			m_ErrorProviderDefaultIcon = m_errorProvider.Icon;

			// This starts with an empty error, so no icon shows.
			ErrorProviderShowLongerTip.SetError(m_errorProvider, this, string.Empty);
		}

		//***********************************************************************
		//***** Properties ******************************************************
		//***********************************************************************
		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/Type/*'/>
		[Category("TextBoxEx")]
		[Description("The input type of the text box.")]
		public virtual TextBoxExType Type {
			get { return m_type; }
			set { m_type = value; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/StringOptions/*'/>
		[Category("TextBoxEx")]
		[Description("Settings used when input type is String.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual TextBoxExStringOptions StringOptions {
			get { return m_stringOptions; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/StringValue/*'/>
		[Category("TextBoxEx")]
		[DefaultValue("")]
		[Description("The current value when the input type is String.")]
		public virtual string StringValue {
			get {
				// The typed value accessors return empty or 0 when Type is a different kind.
				// Setters for another type are ignored.
				if (m_type == TextBoxExType.String)
					return Text;
				else
					return string.Empty;
			}
			set {
				if (m_type == TextBoxExType.String)
					Text = Format(value);
			}
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/IntegerOptions/*'/>
		[Category("TextBoxEx")]
		[Description("Settings used when input type is Integer.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual TextBoxExIntegerOptions IntegerOptions {
			get { return m_integerOptions; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/IntegerValue/*'/>
		[Category("TextBoxEx")]
		[Description("The current value when the input type is Integer.")]
		public virtual int IntegerValue {
			get {
				int val = 0;
				if (m_type == TextBoxExType.Integer)
					int.TryParse(Text, out val);
				return val;
			}
			set {
				if (m_type == TextBoxExType.Integer)
					Text = Format(value);
			}
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/UnsignedIntegerOptions/*'/>
		[Category("TextBoxEx")]
		[Description("Settings used when input type is Unsigned Integer.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual TextBoxExUnsignedIntegerOptions UnsignedIntegerOptions {
			get { return m_unsignedIntegerOptions; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/UnsignedIntegerValue/*'/>
		[Category("TextBoxEx")]
		[Description("The current value when the input type is Unsigned Integer.")]
		public virtual uint UnsignedIntegerValue {
			get {
				uint val = 0;
				if (m_type == TextBoxExType.UnsignedInteger)
					uint.TryParse(Text, out val);
				return val;
			}
			set {
				if (m_type == TextBoxExType.UnsignedInteger)
					Text = Format(value);
			}
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/DecimalOptions/*'/>
		[Category("TextBoxEx")]
		[Description("Settings used when input type is Decimal.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual TextBoxExDecimalOptions DecimalOptions {
			get { return m_decimalOptions; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/DecimalValue/*'/>
		[Category("TextBoxEx")]
		[Description("The current value when the input type is Decimal.")]
		public virtual double DecimalValue {
			get {
				double val = 0.0d;
				if (m_type == TextBoxExType.Decimal)
					double.TryParse(Text, out val);
				return val;
			}
			set {
				if (m_type == TextBoxExType.Decimal)
					Text = Format(value);
			}
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/ErrorProvider/*'/>
		[Category("TextBoxEx")]
		[Description("The error provider associated with this control.")]
		public virtual ErrorProvider ErrorProvider {
			get { return m_errorProvider; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/ToolTip/*'/>
		[Category("TextBoxEx")]
		[Description("The tooltip associated with this control.")]
		public virtual ToolTip ToolTip {
			get { return m_toolTip; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/LastKnownGoodValue/*'/>
		[Category("TextBoxEx")]
		[DefaultValue("")]
		[Description("The last know good value for this control.\nThis applies to all input types.")]
		public virtual string LastKnownGoodValue {
			get { return m_lastKnownGoodValue; }
			set { m_lastKnownGoodValue = value; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/Value/*'/>
		[Category("TextBoxEx")]
		[Description("The text associated with this control.")]
		public new string Text {
			get { return base.Text; }
			set {
				//First set the value
				string newValue = string.Empty;
				switch (m_type) {
					case TextBoxExType.String:
						newValue = value;
						break;
					case TextBoxExType.Integer:
						int intValue = 0;
						if (int.TryParse(value, out intValue))
							newValue = Format(intValue);
						break;
					case TextBoxExType.UnsignedInteger:
						uint unsignedValue = 0;
						if (uint.TryParse(value, out unsignedValue))
							newValue = Format(unsignedValue);
						break;
					case TextBoxExType.Decimal:
						double doubleValue = 0.0;
						if (double.TryParse(value, out doubleValue))
							newValue = Format(doubleValue);
						break;
					default:
						throw new NotSupportedException();
				}

				base.Text = newValue;

				//Now validate it
				bool valid = false;
				switch (m_type) {
					case TextBoxExType.String:
						valid = OnValidatingString(Text);
						break;
					case TextBoxExType.Integer:
						valid = OnValidatingInteger(Text);
						break;
					case TextBoxExType.UnsignedInteger:
						valid = OnValidatingUnsignedInteger(Text);
						break;
					case TextBoxExType.Decimal:
						valid = OnValidatingDecimal(Text);
						break;
					default:
						throw new NotSupportedException();
				}

				//Remove any error marks that may exist
				HideError();
				
				//If validated set last good value
				if (valid)
					m_lastKnownGoodValue = Text;
			}
		}
		
		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/ForceText/*'/>
		public virtual void ForceText(string text) {
			// Unlike the Text setter, this skips formatting, validation and the last-good-value
			// update.
			base.Text = text;
		}
		
		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/CommitValueOnEnterKeyPress/*'/>
		[Category("TextBoxEx")]
		[Description("Whether or not pressing the Enter key will validate the current input.")]
		public virtual bool CommitValueOnEnterKeyPress { 
			get { return m_commitOnEnterKeyPress; }
			set { m_commitOnEnterKeyPress = value; }
		}
		
		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/AllowCopyToClipboard/*'/>
		[Category("TextBoxEx")]
		[Description("Whehter or not the value will be allowed to be copied to the clipboard.")]
		public virtual bool AllowCopyToClipboard { 
			get { return m_allowCopyToClipboard; }
			set { m_allowCopyToClipboard = value; }
		}
		
		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/ShowToolTipOnError/*'/>
		[Category("TextBoxEx")]
		[Description("Whether or not a tooltip will be shown when an invalid input attempt is made.")]
		public virtual bool ShowToolTipOnError { 
			get { return m_showToolTipOnError; }
			set { m_showToolTipOnError = value; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/ValidateInput/*'/>
		[Category("TextBoxEx")]
		[Description("Whether or not the user can leave the control with an invalid value.")]
		public virtual bool ValidateInput {
			get { return m_validateInput; }
			set { m_validateInput = value; }
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/IconType/*'/>
        [Category("TextBoxEx")]
        [Description("Specifies type of icon to show.")]
        public TextBoxExIconType IconType
        {
            get 
            {
                return m_IconType;
            }
            set
            {
                // Both Error and Warning reset the icon to the default saved in the constructor.
                m_IconType = value;
                switch (m_IconType)
                {
                    case TextBoxExIconType.Error:
                        //will use the built in error icon
                        break;
                    case TextBoxExIconType.Warning:
                        //will use the built in error icon
                        break;
                    default:
                        break;
                }
                m_errorProvider.Icon = m_ErrorProviderDefaultIcon;
            }
        }

		//***********************************************************************
		//***** Events **********************************************************
		//***********************************************************************
		protected override void OnEnter(EventArgs e) {
			base.OnEnter(e);

			//All we want to do is ensure our accept button takes priority
			if (CommitValueOnEnterKeyPress) {
				// Form lookup walks up the parent chain, so the control works when nested inside
				// panels or group boxes.
				Form parentForm = ParentForm;
				if (parentForm != null) {
					m_acceptButton = parentForm.AcceptButton;
					parentForm.AcceptButton = null;
				}
			}
		}

		protected override void OnLeave(EventArgs e) {
			base.OnLeave(e);

			//Set back the accept button
			if (CommitValueOnEnterKeyPress) {
				Form parentForm = ParentForm;
				if (parentForm != null)
					parentForm.AcceptButton = m_acceptButton;
				m_acceptButton = null;
			}
		}

		/* EDGE CASES
		1.) Cannot reliable detect paste operations (keyboard nor context menu).  They perform EM_CHARFROMPOS without any WM_CHAR's.
		    Also, WM_CHAR's are normally gone in .NET2.0 unless using Beta2.
		2.) Backspace is tricky in the sense that it handles sending same special operations as cut and delete.
		 */
		protected override void OnKeyDown(KeyEventArgs e) {
			HideMessage();
			m_keyboardBackspace = false;
		
			//Before we process the input, we will check for special operations.
			//In 99% of the cases, the .NET TextBox will automatically be in sync
			//with what bits we control, e.g. backspace, copy.  However, with ctrl-x
			//the TextBox doesn't send the needed WM_CHAR events to send back to us.
			//With CTRL-V, unlike the backspace, delete and cut cases, we cannot reliable
			//detect it in this function nor with a WM_CHAR event after it has occurred.
			//Therefore for both cut and paste we must resort to manually processing paste/cut
			if (e.Control && (e.KeyCode == Keys.X || e.KeyCode == Keys.C || e.KeyCode == Keys.V)) {
				//We don't want to process these.  They will be ignored.
				//We will handle paste/cut later
				m_specialOp = true;
			} else if (e.Control && e.KeyCode == Keys.A) {
				m_specialOp = true;
				SelectAll();
			} else if (e.KeyCode == Keys.Escape) {
				// Escape restores the last known good value and skips input checks on the
				// resulting character.
				m_specialOp = true;

				//Rollback the value
				OnRollbackValue();
			} else if (e.KeyCode == Keys.Enter) {
				if (m_commitOnEnterKeyPress) {
					//Either, this flag can never be true, albeit our egde case work above...or there is no
					//issue with the case of pressing the enter key once the back space is depressed.
					//Either way, all we need to do is just set the flag and except this reliably, regardless
					//of where it occurs in the chain
					m_specialOp = true;
					
					//Attempt to commit
					OnRequestCommitValue();
				}
			} else if (e.KeyCode == Keys.Delete) {
				m_specialOp = true;	
				
				//Determine if selection exists.  If yes, use selection length; otherwise, use 1
				int deleteLength = Math.Max(SelectionLength, 1);
	
				//Determine new value.  We can't rely on the filter for backspace.
				string proposedValue = null;
				// Delete with the caret at the end removes nothing, so the proposed value equals
				// the current text.
				if (Text.Length == SelectionStart) {
					proposedValue = Text;
				} else {
					// Delete removes the selection, or one character when nothing is selected.
					proposedValue = Text.Remove(SelectionStart, deleteLength);
				}

				TextChangingEventArgs eventArgs = new TextChangingEventArgs(Text, proposedValue);
				OnTextChanging(eventArgs);
				// Marking the key handled stops the TextBox from doing the delete when a
				// TextChanging handler cancels it.
				if (eventArgs.Cancel)
					e.Handled = true;
			} else if (e.KeyCode == Keys.Back && !e.Control) {
				// Backspace is only flagged here. The proposed text is built in OnKeyPress, where
				// the caret position still reflects the text before the deletion.
				m_specialOp = true;
				m_keyboardBackspace = true;
			} else {
				//Note that we don't guarantee that we capture the
				//backspace here.  It is possible if the key is
				//depressed then released, that OnKeyPress won't
				//be called.
				m_specialOp = false;
			}

			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e) {
			//Build the new text
			string newText = Text.Remove(SelectionStart, SelectionLength);
			newText = newText.Insert(SelectionStart, e.KeyChar.ToString());
			
			//See if this is a user operation or one originated by us
			//See OnKeyDown, EDGE CASE #2 for an explanation as to why backspace needs to be
			//handled in here.
			if (!m_specialOp) {
				//Now check if this input is acceptable
				e.KeyChar = AdjustCasing(e.KeyChar);
				// A rejected character is marked handled, so the TextBox never inserts it.
				e.Handled = !OnInputAttempt(e.KeyChar, SelectionStart, Text, newText);
			} else if (m_keyboardBackspace) {
				//Re-create the new text
				int start = SelectionStart;
				int length = SelectionLength;
				// With no selection, backspace removes the character before the caret. At position
				// 0 start becomes -1, and nothing is removed or raised.
				if (length == 0) {
					start--;
					length = 1;
				}
				if (start != -1) {
					newText = Text.Remove(start, length);
				
					TextChangingEventArgs eventArgs = new TextChangingEventArgs(Text, newText);
					OnTextChanging(eventArgs);
					if (eventArgs.Cancel)
						e.Handled = true;
				}
			}

			base.OnKeyPress(e);
		}

		protected override void OnValidating(CancelEventArgs e) {
			bool isInputValid = true;
			if (m_validateInput) {
				switch (m_type) {
					case TextBoxExType.String:
						isInputValid = OnValidatingString(Text);
						break;
					case TextBoxExType.Integer:
						isInputValid = OnValidatingInteger(Text);
						break;
					case TextBoxExType.UnsignedInteger:
						isInputValid = OnValidatingUnsignedInteger(Text);
						break;
					case TextBoxExType.Decimal:
						isInputValid = OnValidatingDecimal(Text);
						break;
					default:
						throw new NotSupportedException();
				}
			}

			// The last good value is stored in its normalized form, and only when no other
			// Validating handler cancels.
			if (isInputValid) {
				base.OnValidating(e);
				if (!e.Cancel) {
					switch (m_type) {
						case TextBoxExType.String:
							m_lastKnownGoodValue = Format(Text);
							break;
						case TextBoxExType.Integer:
							int intVal = 0;
							if (int.TryParse(Text, out intVal))
								m_lastKnownGoodValue = Format(intVal);
							break;
						case TextBoxExType.UnsignedInteger:
							uint uintVal = 0;
							if (uint.TryParse(Text, out uintVal))
								m_lastKnownGoodValue = Format(uintVal);
							break;
						case TextBoxExType.Decimal:
							double doubVal = 0.0d;
							if (double.TryParse(Text, out doubVal))
								m_lastKnownGoodValue = Format(doubVal);
							break;
						default:
							throw new NotSupportedException();
					}
				}
			} else {
				// Cancelling keeps focus in the control until the value is fixed, unless
				// ValidateInput is false.
				e.Cancel = true;
				
				//Invalid entry.  This also keeps it in sync after end user has done special copy/paste operation.
				//I.E. this prevents em-dash's or two characters being entered which exceed max length.
				SelectAll();
			}
		}

		protected override void OnValidated(EventArgs e) {
			//Normal formatting will make the value display 'normally.'  e.g. this forces
			//integers '001' to '1'.
			switch (m_type) {
				case TextBoxExType.String:
					// Normal formatting rewrites the text through base.Text. Going through
					// base.Text skips the validation done by the Text setter.
					base.Text = Format(Text);
					break;
				case TextBoxExType.Integer:
					int intVal = 0;
					if (int.TryParse(Text, out intVal))
						base.Text = Format(intVal);
					break;
				case TextBoxExType.UnsignedInteger:
					uint uintVal = 0;
					if (uint.TryParse(Text, out uintVal))
						base.Text = Format(uintVal);
					break;
				case TextBoxExType.Decimal:
					double doubVal = 0.0d;
					if (double.TryParse(Text, out doubVal))
						base.Text = Format(doubVal);
					break;
				default:
					throw new NotSupportedException();
			}
			
			HideMessage();
			HideError();

			base.OnValidated(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);

			HideMessage();
		}

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // The tip is shown at a fixed spot relative to the control, so it is hidden when the
            // control is hidden rather than left showing without it.
            if (!Visible)
                HideMessage();
        }

		//***********************************************************************
		//***** Public Methods **************************************************
		//***********************************************************************
		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnInputAttempt/*'/>
		protected virtual bool OnInputAttempt(char newChar, int index, string oldText, string newText) {
			bool isInputValid = false;
			switch (m_type) {
				case TextBoxExType.String:
					isInputValid = OnStringInputAttempt(newChar, index, oldText, newText);
					break;
				case TextBoxExType.Integer:
					isInputValid = OnIntegerInputAttempt(newChar, index, oldText, newText);
					break;
				case TextBoxExType.UnsignedInteger:
					isInputValid = OnUnsignedIntegerInputAttempt(newChar, index, oldText, newText);
					break;
				case TextBoxExType.Decimal:
					isInputValid = OnDecimalInputAttempt(newChar, index, oldText, newText);
					break;
				default:
					throw new NotSupportedException();
			}

			//The above function checks if the character can be inserted.  However, not all operations
			//will involve newly added characters, e.g. when something is deleted.
			//So, we will handle this by re-checking the value and if input is still okay, make sure
			//it is a valid value
			if (isInputValid && newText != oldText) {
				TextChangingEventArgs eventArgs = new TextChangingEventArgs(oldText, newText);
				OnTextChanging(eventArgs);
				if (eventArgs.Cancel)
					isInputValid = false;
			}

			return isInputValid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnTextChanging/*'/>
		protected virtual void OnTextChanging(TextChangingEventArgs e) {
			if (m_TextChanging != null)
				m_TextChanging(this, e);
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnStringInputAttempt/*'/>
		protected virtual bool OnStringInputAttempt(char newChar, int index, string oldText, string newValue) {
			bool valid = true;

			//Length Check
			if (newValue.Length > m_stringOptions.MaxLength) {
				ShowMessage("Maximum Length Exceeded", "The maximum allowed length is " + m_stringOptions.MaxLength + " character" + (m_stringOptions.MaxLength == 1 ? "" : "s") + ".", ToolTipIcon.Warning);
				valid = false;
			} else if (!m_stringOptions.AllowAllCharacters) {	//If all characters are allowed, then no need to check further
				//Check allowed characters
				if (m_stringOptions.CultureAware) {
					//Check letters
					if (char.IsLetter(newChar)) {
						if (!m_stringOptions.AllowLetters) {
							ShowMessage("Invalid Character", Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."), ToolTipIcon.Warning);
							valid = false;
						}
					} else if (char.IsDigit(newChar)) { //Check digits
						if (!m_stringOptions.AllowDigits) {
							ShowMessage("Invalid Character", Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."), ToolTipIcon.Warning);
							valid = false;
						}
					} else if (newChar == ' ') {
						if (!m_stringOptions.AllowSpaces) {
							ShowMessage("Invalid Character", Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."), ToolTipIcon.Warning);
							valid = false;
						}
					} else {
						ShowMessage("Invalid Character", Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."), ToolTipIcon.Warning);
						valid = false;
					}
				} else if (m_stringOptions.AllowedCharacters.IndexOf(newChar) == -1) {
					ShowMessage("Invalid Character", Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."), ToolTipIcon.Warning);
					valid = false;
				}
			}

			return valid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnValidatingString/*'/>
		protected virtual bool OnValidatingString(string value) {
			bool valid = true;

			//Max length?
			if (value.Length > m_stringOptions.MaxLength) {
				ShowError("The maximum allowed length is " + m_stringOptions.MaxLength + " character" + (m_stringOptions.MaxLength == 1 ? "" : "s") + ".");
				valid = false;
			} else if (value.Length < m_stringOptions.MinLength) { //Min length?
				ShowError("The minimum required length is " + m_stringOptions.MinLength + " character" + (m_stringOptions.MinLength == 1 ? "" : "s") + ".");
				valid = false;
			} else if (!m_stringOptions.AllowAllCharacters) { //Check characters
				char newChar;
				// The loop stops at the first rejected character, so only that character is named
				// in the error.
				foreach (char curChar in Text) {
					newChar = curChar;

					//Check allowed characters
					if (m_stringOptions.CultureAware) {
						//Check letters
						if (char.IsLetter(newChar)) {
							if (!m_stringOptions.AllowLetters) {
								ShowError(Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."));
								valid = false;
								break;
							}
						} else if (char.IsDigit(newChar)) { //Check digits
							if (!m_stringOptions.AllowDigits) {
								ShowError(Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."));
								valid = false;
								break;
							}
						} else if (newChar == ' ') {
							if (!m_stringOptions.AllowSpaces) {
								ShowError(Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."));
								valid = false;
								break;
							}
						} else {
							ShowError(Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."));
							valid = false;
							break;
						}
					} else if (m_stringOptions.AllowedCharacters.IndexOf(newChar) == -1) {
						ShowError(Convert.ToString("The character '") + newChar + Convert.ToString("' is not valid."));
						valid = false;
						break;
					}
				}
			}

			return valid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnIntegerInputAttempt/*'/>
		protected virtual bool OnIntegerInputAttempt(char newChar, int index, string oldText, string newValue) {

			bool valid = true;

			//First check valid characters: 0-9 or minus sign
			if (("0123456789" + CultureHelper.NegativeSign).IndexOf(newChar) == -1) {
				ShowMessage("Out Of Range", "Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.", ToolTipIcon.Warning);
				valid = false;
			} else if (newChar.ToString() == CultureHelper.NegativeSign) {
				if (oldText.IndexOf(CultureHelper.NegativeSign) != -1) { //No leading zeros or multiple minus signs
					ShowMessage("Out Of Range", "Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.", ToolTipIcon.Warning);
					valid = false;
				} else if (m_integerOptions.Min > 0) {
					ShowMessage(" Out Of Range", "Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.", ToolTipIcon.Warning);
					valid = false;
				} else if (m_integerOptions.Min < 0 && newValue.Length == 1) {
					// A lone minus sign is allowed without parsing when negatives are in range. It
					// returns early so the parse check below does not reject "-".
					return true; //Input still valid, trust the user will provide more and it will arrive after this function.
				}
			} else if (m_integerOptions.Max < 0 && newValue.IndexOf(CultureHelper.NegativeSign) == -1) {
				ShowMessage("Out Of Range", "Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.", ToolTipIcon.Warning);
				valid = false;
			}

			//Check value validity
			int val = 0;
			if (!int.TryParse(newValue, out val)) {
				ShowMessage("Out Of Range", "Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.", ToolTipIcon.Warning);
				valid = false;
			}

			//Check precision constraint
			string trueString = newValue;
			// This reads the decimal options' leading-zero flag, not the integer options.
			if (m_decimalOptions.AllowLeadingZeros)
				trueString = val.ToString();
			if (val < 0) {
				// This is a length check only. The Min/Max range itself is enforced in
				// OnValidatingInteger.
				if (trueString.Length > m_integerOptions.Min.ToString().Length) {
					ShowMessage("Out Of Range", "Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.", ToolTipIcon.Warning);
					valid = false;
				}
			} else {
				if (trueString.Length > m_integerOptions.Max.ToString().Length) {
					ShowMessage("Out Of Range", "Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.", ToolTipIcon.Warning);
					valid = false;
				}
			}

			return valid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnValidatingInteger/*'/>
		protected virtual bool OnValidatingInteger(string value) {
			bool valid = true;

			//Convert to integer
			int val = 0;
			// Parsing failure and range violation share one message.
			if (!int.TryParse(value, out val) || val < m_integerOptions.Min || val > m_integerOptions.Max) {
				ShowError("Only numbers between " + Format(m_integerOptions.Min) + " and " + Format(m_integerOptions.Max) + " are valid.");
				valid = false;
			}

			return valid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnUnsignedIntegerInputAttempt/*'/>
		protected virtual bool OnUnsignedIntegerInputAttempt(char newChar, int index, string oldText, string newValue) {
			bool valid = true;

			//First check valid characters: 0-9
			if ("0123456789".IndexOf(newChar) == -1) {
				ShowMessage("Out Of Range", "Only numbers between " + Format(m_unsignedIntegerOptions.Min) + " and " + Format(m_unsignedIntegerOptions.Max) + " are valid.", ToolTipIcon.Warning);
				valid = false;
			}

			//Check value validity
			uint val = 0;
			if (!uint.TryParse(newValue, out val)) {
				ShowMessage("Out Of Range", "Only numbers between " + Format(m_unsignedIntegerOptions.Min) + " and " + Format(m_unsignedIntegerOptions.Max) + " are valid.", ToolTipIcon.Warning);
				valid = false;
			}

			//Check precision constraint (magnitude, i.e. integer part)
			if (newValue.Length > m_unsignedIntegerOptions.Max.ToString().Length) {
				ShowMessage("Out Of Range", "Only numbers between " + Format(m_unsignedIntegerOptions.Min) + " and " + Format(m_unsignedIntegerOptions.Max) + " are valid.", ToolTipIcon.Warning);
				valid = false;
			}

			return valid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnValidatingUnsignedInteger/*'/>
		protected virtual bool OnValidatingUnsignedInteger(string value) {
			bool valid = true;

			//Convert to unsigned integer
			uint val = 0;
			if (!uint.TryParse(value, out val) || val < m_unsignedIntegerOptions.Min || val > m_unsignedIntegerOptions.Max) {
				ShowError("Only numbers between " + Format(m_unsignedIntegerOptions.Min) + " and " + Format(m_unsignedIntegerOptions.Max) + " are valid.");
				valid = false;
			}

			return valid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnDecimalInputAttempt/*'/>
		protected virtual bool OnDecimalInputAttempt(char newChar, int index, string oldText, string newValue) {
			bool valid = true;

			bool endCheck = true;

			//If the end user typed this character in manually (and it got to here, then with the changes
			//above, it must be a '.').  Then we don't want to check it since we want to
			//display the '0' during the interim.  If on a edit box, then the Validated event
			//will set the text to whatever it really should be.
			if (newValue != CultureHelper.DecimalSeparator) {
				string message = string.Empty;

				//First check valid characters: 0-9 or minus sign or decimal or period
				if (("0123456789" + CultureHelper.NegativeSign + CultureHelper.DecimalSeparator).IndexOf(newChar) == -1) {
					message = "The entered character is not valid.";
					ShowMessage("Invalid Character", message, ToolTipIcon.Warning);
					valid = false;
				} else if (newChar.ToString() == CultureHelper.NegativeSign) {
					if (oldText.IndexOf(CultureHelper.NegativeSign) != -1) { //No leading zeros or multiple minus signs
						message = "Multiple negative signs are not valid.";
						ShowMessage("Multiple Negative Sign", message, ToolTipIcon.Warning);
						valid = false;
					} else if (m_decimalOptions.Min > 0) {
						message = "A negative number is not valid.  The minimum value is {0}.";
						ShowMessage("Out of Range", string.Format(message, Format(m_decimalOptions.Min)), ToolTipIcon.Warning);
						valid = false;
					} else if (m_decimalOptions.Min < 0 && newValue.Length == 1) {
						// A lone minus sign is accepted without parsing, because parsing "-" would
						// fail.
						endCheck = false; //Input still valid, trust the user will provide more and it will arrive after this function.
					}
				} else if (newChar.ToString() == CultureHelper.DecimalSeparator) {
					if (oldText.IndexOf(CultureHelper.DecimalSeparator) != -1) {
						message = "Multiple decimal separators are not valid.";
						ShowMessage("Multiple Decimal Separator", message, ToolTipIcon.Warning);
						valid = false;
					} else if (newValue.Length == 1 || (newValue.Length == 2 && newValue[0].ToString() == CultureHelper.NegativeSign)) {
						endCheck = false; //Input still valid, trust the user will provide more and it will arrive after this function.
					}
				}

				//Check value validity
				if (endCheck) {
					double val = 0;
					if (!double.TryParse(newValue, out val)) {
						message = "The value is invalid.";
						ShowMessage("Invalid Entry", message, ToolTipIcon.Warning);
						valid = false;
					}

					//Check precision constraint (magnitude, i.e. integer part)
					string trueString = newValue;
					// When leading zeros are allowed, the integer part of the parsed value is
					// measured instead of the typed text, so "007.5" is measured as "7".
					if (m_decimalOptions.AllowLeadingZeros)
						trueString = ((int) val).ToString();
					int decimalIndex = trueString.IndexOf(CultureHelper.DecimalSeparator);
					// With no separator yet, the whole text counts as the integer part.
					if (decimalIndex == -1) //Prevents false errors when they type whole value, e.g. just 1, without a trailing '.'.
						decimalIndex = trueString.Length;
					if (val < 0) {
						// The integer-part length is compared with the character length of the
						// bound's integer part. For a negative value that length includes the
						// minus sign, so with Min -99.5, "-123" (length 4) exceeds "-99" (length
						// 3).
						if (decimalIndex > ((int) m_decimalOptions.Min).ToString().Length) {
							ShowMessage("Out Of Range", GenerateDecimalErrorMessage(), ToolTipIcon.Warning);
							valid = false;
						}
					} else {
						if (decimalIndex > ((int) m_decimalOptions.Max).ToString().Length) {
							ShowMessage("Out Of Range", GenerateDecimalErrorMessage(), ToolTipIcon.Warning);
							valid = false;
						}
					}

					//Check precision constraint (decimal, i.e. fractional part)
					string fractionalString = newValue;
					// When trailing zeros are allowed they are not counted, because the parsed
					// value's string drops them, so "1.500" counts as one fractional digit.
					if (m_decimalOptions.AllowTrailingZeros)
						fractionalString = val.ToString();
					int precisionIndex = fractionalString.IndexOf(CultureHelper.DecimalSeparator);
					if (precisionIndex != -1) {
						// The count is of digits after the separator. For "12.345" it is 6 - 1 - 2
						// = 3.
						int diff = (fractionalString.Length - 1) - precisionIndex;
						if (diff > m_decimalOptions.Precision) {
							message = "The value exceeds allowed precision.  The maximum precision is {0}.";
							ShowMessage("Exceeded Prescision", string.Format(message, m_decimalOptions.Precision), ToolTipIcon.Warning);
							valid = false;
						}
					}
				}
			}

			return valid;
		}

		private string GenerateDecimalErrorMessage() {
			// The "multiple of" phrase appears only when MultipleOf is nonzero. For example: "The
			// value must be a multiple of 0.50 between 0.00 and 10.00."
			return string.Format("The value must be{0} between {1} and {2}.", m_decimalOptions.MultipleOf == 0.0d ? string.Empty : " a multiple of " + Format(m_decimalOptions.MultipleOf), Format(m_decimalOptions.Min), Format(m_decimalOptions.Max));
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnValidatingDecimal/*'/>
		protected virtual bool OnValidatingDecimal(string value) {
			bool valid = true;

			//Convert to double
			double val = 0;
			// A value that does not parse, or is out of range, shows the error icon. The multiple
			// check runs only on values that passed this test.
			if (!double.TryParse(value, out val) || val < m_decimalOptions.Min || val > m_decimalOptions.Max) {
				ShowError(GenerateDecimalErrorMessage());
				valid = false;
			}

			//Check precision constraint
			if (valid && m_decimalOptions.MultipleOf != 0.0d) {
				// This cast to int limits Precision to a size where 10^Precision still fits in an
				// int.
				int powerLimit = (int)Math.Pow(10.0d, m_decimalOptions.Precision);
				// Both sides are scaled by 10^Precision so the multiple check runs on whole
				// numbers. For example, with Precision 2 and MultipleOf 0.25, a value of 1.75
				// gives 175 % 25 = 0.
				if ((int) (Math.Round(val * powerLimit)) % Math.Round(m_decimalOptions.MultipleOf * powerLimit) != 0) {
					ShowError(GenerateDecimalErrorMessage());
					valid = false;
				}
			}

			return valid;
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnRollbackValue/*'/>
		protected virtual void OnRollbackValue() {
			base.Text = m_lastKnownGoodValue;
			SelectAll();
		}

		public Form ParentForm {
			get {
				Control value = Parent;
				while (value != null && !(value is Form))
					value = value.Parent;
				return (Form) value;
			}
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/OnRequestCommitValue/*'/>
        protected virtual void OnRequestCommitValue() {
			Form form = ParentForm;
			if (form != null)
				form.Validate();
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/ShowError/*'/>
		public virtual void ShowError(string message) {
			ErrorProviderShowLongerTip.SetError(m_errorProvider, this, message);
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/HideError/*'/>
		public virtual void HideError() {
			ErrorProviderShowLongerTip.SetError(m_errorProvider, this, string.Empty);
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/ShowMessage/*'/>
		public virtual void ShowMessage(string title, string message, ToolTipIcon icon) {
			// When tips are turned off, rejected input is still blocked, just silently.
			if (m_showToolTipOnError) {
				m_toolTip.ToolTipIcon = icon;
				m_toolTip.ToolTipTitle = title;
				// int.MaxValue as the duration keeps the tip showing until HideMessage runs on a
				// key press, a mouse click, hiding the control or validation.
				m_toolTip.Show(message, this, 0, Height, int.MaxValue);
			}
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/HideMessage/*'/>
		public virtual void HideMessage() {
			m_toolTip.Hide(this);
		}

		//***********************************************************************
		//***** Protected Helpers ************************************************
		//***********************************************************************
		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/Format/*'/>
		protected virtual string Format(string text) {
			return text;
		}

		protected virtual string Format(int value) {
			return value.ToString(CultureInfo.CurrentCulture);
		}

		protected virtual string Format(uint value) {
			return value.ToString(CultureInfo.CurrentCulture);
		}

		/// <include file='IncludeDocs.xml' path='TorteMex.PPS.UI.Core/TextBoxEx/Format1/*'/>
		protected virtual string Format(double value) {
			//Get decimal value with correct precision, no going up/down with .000(5) however
			string retVal = value.ToString();
			int dec = retVal.IndexOf(CultureHelper.DecimalSeparator);
			// Whole values have no separator in their string, so one is appended before padding.
			if (dec == -1) {
				retVal += CultureHelper.DecimalSeparator;
				dec = retVal.Length - 1;
			}
			// The fraction is padded with zeros or cut to exactly Precision digits, and it is
			// never rounded. With Precision 2, 1.239 gives "1.23" and 5 gives "5.00". With
			// Precision 0, 5 gives "5." because the separator added below is kept.
			int diff = m_decimalOptions.Precision - (retVal.Length - 1 - dec);
			if (diff < 0) {
				retVal = retVal.Substring(0, retVal.Length + diff);
			} else {
				retVal = retVal + new string('0', diff);
			}

			return retVal;
		}

		protected virtual char AdjustCasing(char c) {
			char retVal;

			switch (CharacterCasing) {
				case CharacterCasing.Lower:
					retVal = char.ToLower(c);
					break;
				case CharacterCasing.Normal:
					retVal = c;
					break;
				case CharacterCasing.Upper:
					retVal = char.ToUpper(c);
					break;
				default:
					retVal = c;
					break;
			}

			return retVal;
		}

		protected virtual string AdjustCasing(string s) {
			StringBuilder retVal = new StringBuilder();
			// Each character is mapped on its own through the single-character overload, so pasted
			// text follows the same casing as typed text.
			for (int i = 0; i < s.Length; i++)
				retVal.Append(AdjustCasing(s[i]));
			return retVal.ToString();
		}

		//***********************************************************************
		//***** Win32 Method Overrides ******************************************
		//***********************************************************************
		protected override void WndProc(ref Message m) {
			switch (m.Msg) {
				case WM_PASTE: {
					bool valid = true;

					//New value is current value with selected text removed, followed by clipboard
					string clipboard = Clipboard.GetText();

					//Make sure paste follows appropiate casing
					clipboard = AdjustCasing(clipboard);

					string newText = Text;
					// The selection is removed first because a paste replaces the selected text.
					// SelectionStart stays fixed while characters are inserted after it.
					newText = newText.Remove(SelectionStart, SelectionLength);
					//Verify each character results in a valid input
					for (int i = 0; i < clipboard.Length; i++) {
						string oldText = newText;
						newText = newText.Insert(SelectionStart + i, clipboard[i].ToString());
						// Each pasted character is checked against the text built so far, so a
						// paste is accepted only if typing it one character at a time would be.
						// The first rejected character stops the loop and the whole paste is
						// dropped, not just the remainder.
						valid = OnInputAttempt(clipboard[i], SelectionStart + i, oldText, newText);
						if (!valid)
							break;
					}

					// Returning without calling base.WndProc swallows WM_PASTE, so the control's
					// text stays exactly as it was before the paste.
					if (!valid)
						return;
					break;
				}
				case WM_COPY: {
					//If copy to clipboard not allowed, ignore operation
					if (!m_allowCopyToClipboard)
						return;
					break;
				}
				default:
					break;
			}
				
			base.WndProc(ref m);
		}
    }

}
