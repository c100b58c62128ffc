/*
 * Builds and shows a modal message dialog at run time, with an optional check box whose state goes
 * back to the caller through a ref parameter. Each public Show overload checks its arguments for
 * null and then calls InternalShow, passing defaults for whatever it does not take. InternalShow
 * stacks the controls from top to bottom: the icon and text first, then a centered row of buttons,
 * then the check box. After placing each part it enlarges the form's client area, then runs the
 * dialog and adjusts the result it returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.Utility.Controls
{
	/// <summary>
	/// A wrapper around MessageBox.Show which allows creation of message boxes with a check box e.g "Don't ask again"
	/// </summary>
	public class MessageBoxEx
	{
		/// <summary>
		/// The ampersand makes the following letter the button's keyboard access key, so Alt+O
		/// presses OK.
		/// </summary>
		private const string OK_TEXT = "&OK";
		private const string CANCEL_TEXT = "&Cancel";
		private const string YES_TEXT = "&Yes";
		private const string NO_TEXT = "&No";

		// Private constructor - no instances allowed
		private MessageBoxEx()
		{
		}

		// Overload methods
		public static DialogResult Show(string text)
		{
			// Every public overload rejects null text, so InternalShow always gets text; an empty
			// string is accepted and gives an empty label.
			if (text == null)
				throw new ArgumentNullException("text");

			// Overloads without a check box pass this throwaway flag only because InternalShow
			// needs a variable for its ref parameter; its value after the call is ignored.
			bool checkBoxChecked = false;
			return InternalShow(null, text, null, MessageBoxButtons.OK, MessageBoxIcon.None, null, ref checkBoxChecked);
		}

		/// <summary>
		/// Overloads that take an owner refuse null, so a null owner reaches InternalShow only from
		/// the owner-less overloads, where it makes the form center on the screen.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string text)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (text == null)
				throw new ArgumentNullException("text");

			bool checkBoxChecked = false;
			return InternalShow(owner, text, null, MessageBoxButtons.OK, MessageBoxIcon.None, null, ref checkBoxChecked);
		}

		public static DialogResult Show(string text, string caption)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");

			bool checkBoxChecked = false;
			return InternalShow(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, null, ref checkBoxChecked);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");

			bool checkBoxChecked = false;
			return InternalShow(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, null, ref checkBoxChecked);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");

			bool checkBoxChecked = false;
			return InternalShow(null, text, caption, buttons, MessageBoxIcon.None, null, ref checkBoxChecked);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");

			bool checkBoxChecked = false;
			return InternalShow(owner, text, caption, buttons, MessageBoxIcon.None, null, ref checkBoxChecked);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");

			bool checkBoxChecked = false;
			return InternalShow(null, text, caption, buttons, icon, null, ref checkBoxChecked);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");

			bool checkBoxChecked = false;
			return InternalShow(owner, text, caption, buttons, icon, null, ref checkBoxChecked);
		}

		/// <summary>
		/// The flag's incoming value becomes the check box's starting state, and on return it holds
		/// the state the user left it in.
		/// </summary>
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, string checkBoxMessage, ref bool checkBoxChecked)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");
			if (checkBoxMessage == null)
				throw new ArgumentNullException("checkBoxMessage");

			return InternalShow(null, text, caption, buttons, icon, checkBoxMessage, ref checkBoxChecked);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, string checkBoxMessage, ref bool checkBoxChecked)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (text == null)
				throw new ArgumentNullException("text");
			if (caption == null)
				throw new ArgumentNullException("caption");
			if (checkBoxMessage == null)
				throw new ArgumentNullException("checkBoxMessage");

			return InternalShow(owner, text, caption, buttons, icon, checkBoxMessage, ref checkBoxChecked);
		}
	
		/// <summary>
		/// Layout keeps a 12-pixel margin. Each block computes the right and bottom edges of its
		/// control and widens ClientSize with Math.Max, so the form only grows and ends up
		/// enclosing its widest and lowest controls.
		/// </summary>
		private static DialogResult InternalShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, string checkBoxMessage, ref bool checkBoxChecked)
		{
			bool hasText = (text != null);

			Label textLabel = null;

			bool hasCaption = (caption != null);

			// The button block therefore always runs, so buttonPanel is set before the check box
			// block reads its position.
			const bool hasButtons = true;
			Panel buttonPanel = null;

			bool hasIcon = (icon != MessageBoxIcon.None);
			PictureBox pictureBox = null;

			// A null message, which every overload without a check box passes, leaves the check
			// box out.
			bool hasCheckBox = (checkBoxMessage != null);
			CheckBox checkBox = null;

			// Construct base form
			Form form = new Form();
			// The form starts tiny so that the Math.Max steps below size it from its controls, not
			// from the default form size.
			form.Size = new Size(10, 10);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MinimizeBox = false;
			form.MaximizeBox = false;
			form.ShowInTaskbar = false;

			// Set form location
			if (owner == null)
				form.StartPosition = FormStartPosition.CenterScreen;
			else
				form.StartPosition = FormStartPosition.CenterParent;

			// Shared tab-order counter, incremented in creation order: label, button panel, the
			// buttons inside it, then the check box.
			int tabIndex = 0;

			// Set caption
			if (hasCaption)
				form.Text = caption;

			// Construct icon
			if (hasIcon)
			{
				// Construct picture box
				pictureBox = new PictureBox();
				pictureBox.Name = "pictureBox";
				form.Controls.Add(pictureBox);
				pictureBox.Location = new Point(12, 12);
				// Several MessageBoxIcon names share one value (Information and Asterisk; Error,
				// Hand and Stop; Warning and Exclamation), so each test below pairs these
				// synonyms. Any value outside the four groups throws NotSupportedException.
				pictureBox.Size = new Size(32, 32);

				// Assign icon
				if (icon == MessageBoxIcon.Information || icon == MessageBoxIcon.Asterisk)
					pictureBox.Image = SystemIcons.Asterisk.ToBitmap();
				else
					if (icon == MessageBoxIcon.Error || icon == MessageBoxIcon.Hand || icon == MessageBoxIcon.Stop)
						pictureBox.Image = SystemIcons.Error.ToBitmap();
					else
						if (icon == MessageBoxIcon.Warning || icon == MessageBoxIcon.Exclamation)
							pictureBox.Image = SystemIcons.Exclamation.ToBitmap();
						else
							if (icon == MessageBoxIcon.Question)
								pictureBox.Image = SystemIcons.Question.ToBitmap();
							else
								throw new NotSupportedException();

				// Calculate the form size
				int w = pictureBox.Location.X + pictureBox.Width + 12;
				// With the icon at (12,12) and 32 pixels square, w = 12 + 32 + 12 = 56 and h = 44.
				// No bottom margin is added here because the button block places itself 12 below
				// the lowest control.
				int h = pictureBox.Location.Y + pictureBox.Height;
				form.ClientSize = new Size(Math.Max(form.ClientSize.Width, w), Math.Max(form.ClientSize.Height, h));
			}

			// Construct text
			if (hasText)
			{
				// Construct label
				textLabel = new Label();
				textLabel.Name = "textLabel";
				form.Controls.Add(textLabel);
				textLabel.TabIndex = tabIndex++;
				// AutoSize makes the Width and Height read below follow the measured size of the
				// text, including any line breaks in it.
				textLabel.AutoSize = true;
				textLabel.Text = text;

				// Set label location
				int x = (hasIcon ? pictureBox.Location.X + pictureBox.Width : 0) + 12;
				// The label is centered vertically on the icon but never placed above the icon's
				// top. A 13-pixel label gives y = max(12 + (32 - 13) / 2, 12) = 21. A 60-pixel
				// label would center at 12 - 14 = -2, so it is held at 12.
				int y = (hasIcon ? Math.Max(pictureBox.Location.Y + ((pictureBox.Height - textLabel.Height)/2), pictureBox.Location.Y) : 12);
				// x is 12 pixels right of the icon (56), or the left margin (12) when there is no
				// icon.
				textLabel.Location = new Point(x, y);

				// Calculate the form size
				int w = textLabel.Location.X + textLabel.Width + 12;
				int h = textLabel.Location.Y + textLabel.Height;
				form.ClientSize = new Size(Math.Max(form.ClientSize.Width, w), Math.Max(form.ClientSize.Height, h));
			}

			// Construct buttons
			if (hasButtons)
			{
				// Construct panel for buttons
				buttonPanel = new Panel();
				buttonPanel.Name = "buttonPanel";
				form.Controls.Add(buttonPanel);
				buttonPanel.TabIndex = tabIndex++;

				// Each branch lays its buttons out left to right from (0,0) inside the panel, 12
				// pixels apart, then sizes the panel to the right and bottom edges of the last
				// button. With 75-pixel buttons, OKCancel gives a panel 75 + 12 + 75 = 162 wide.
				if (buttons == MessageBoxButtons.OK)
				{
					// Construct ok button
					Button okButton = new Button();
					okButton.Name = "okButton";
					buttonPanel.Controls.Add(okButton);
					okButton.TabIndex = tabIndex++;
					okButton.Location = new Point(0, 0);
					okButton.Text = OK_TEXT;
					okButton.DialogResult = DialogResult.OK;

					// Set form buttons
					form.ControlBox = false;
					// Enter presses the accept button. OK and YesNo, the two layouts without a
					// Cancel button, also hide the control box, so the title bar has no close
					// button.
					form.AcceptButton = okButton;

					// Set buttons panel size
					buttonPanel.Size = new Size(okButton.Location.X + okButton.Width, okButton.Location.Y + okButton.Height);
				}
				else
					if (buttons == MessageBoxButtons.OKCancel)
					{
						// Construct ok button
						Button okButton = new Button();
						okButton.Name = "okButton";
						buttonPanel.Controls.Add(okButton);
						okButton.TabIndex = tabIndex++;
						okButton.Location = new Point(0, 0);
						okButton.Text = OK_TEXT;
						okButton.DialogResult = DialogResult.OK;

						// Construct cancel button
						Button cancelButton = new Button();
						cancelButton.Name = "cancelButton";
						buttonPanel.Controls.Add(cancelButton);
						cancelButton.TabIndex = tabIndex++;
						cancelButton.Location = new Point(okButton.Location.X + okButton.Width + 12, 0);
						cancelButton.Text = CANCEL_TEXT;
						cancelButton.DialogResult = DialogResult.Cancel;

						// Set form buttons
						form.AcceptButton = okButton;
						// Escape presses the cancel button, so the dialog returns Cancel.
						form.CancelButton = cancelButton;

						// Set buttons panel size
						buttonPanel.Size = new Size(cancelButton.Location.X + cancelButton.Width, cancelButton.Location.Y + cancelButton.Height);
					}
					else
						if (buttons == MessageBoxButtons.YesNo)
						{
							// Construct yes button
							Button yesButton = new Button();
							yesButton.Name = "yesButton";
							buttonPanel.Controls.Add(yesButton);
							yesButton.TabIndex = tabIndex++;
							yesButton.Location = new Point(0, 0);
							yesButton.Text = YES_TEXT;
							yesButton.DialogResult = DialogResult.Yes;

							// Construct no button
							Button noButton = new Button();
							noButton.Name = "noButton";
							buttonPanel.Controls.Add(noButton);
							noButton.TabIndex = tabIndex++;
							noButton.Location = new Point(yesButton.Location.X + yesButton.Width + 12, 0);
							noButton.Text = NO_TEXT;
							noButton.DialogResult = DialogResult.No;

							// Set form buttons
							form.ControlBox = false;
							form.AcceptButton = yesButton;
							// No acts as the cancel button here, so Escape answers No.
							form.CancelButton = noButton;

							// Set buttons panel size
							buttonPanel.Size = new Size(noButton.Location.X + noButton.Width, noButton.Location.Y + noButton.Height);					
						}
						else
							if (buttons == MessageBoxButtons.YesNoCancel)
							{
								// Construct yes button
								Button yesButton = new Button();
								yesButton.Name = "yesButton";
								buttonPanel.Controls.Add(yesButton);
								yesButton.TabIndex = tabIndex++;
								yesButton.Location = new Point(0, 0);
								yesButton.Text = YES_TEXT;
								yesButton.DialogResult = DialogResult.Yes;

								// Construct no button
								Button noButton = new Button();
								noButton.Name = "noButton";
								buttonPanel.Controls.Add(noButton);
								noButton.TabIndex = tabIndex++;
								noButton.Location = new Point(yesButton.Location.X + yesButton.Width + 12, 0);
								noButton.Text = NO_TEXT;
								noButton.DialogResult = DialogResult.No;

								// Construct cancel button
								Button cancelButton = new Button();
								cancelButton.Name = "cancelButton";
								buttonPanel.Controls.Add(cancelButton);
								cancelButton.TabIndex = tabIndex++;
								cancelButton.Location = new Point(noButton.Location.X + noButton.Width + 12, 0);
								cancelButton.Text = CANCEL_TEXT;
								cancelButton.DialogResult = DialogResult.Cancel;

								// Set form buttons
								form.AcceptButton = yesButton;
								// Enter answers Yes and Escape answers Cancel; No has no key of
								// its own apart from its access key.
								form.CancelButton = cancelButton;

								// Set buttons panel size
								buttonPanel.Size = new Size(cancelButton.Location.X + cancelButton.Width, cancelButton.Location.Y + cancelButton.Height);					
							}
							else
								throw new NotSupportedException();
                
				// Calculate the form size
				int w = buttonPanel.Width + 24;
				// This keeps at least 12 pixels on each side of the button row. A wider icon or
				// text row keeps its larger width, and the row is then centered on that width.
				form.ClientSize = new Size(Math.Max(form.ClientSize.Width, w), form.ClientSize.Height);

				// Set buttons panel location
				buttonPanel.Location = new Point((form.ClientSize.Width - buttonPanel.Width)/2, Math.Max((hasIcon ? pictureBox.Location.Y + pictureBox.Height : 0),(hasText ? textLabel.Location.Y + textLabel.Height : 0)) + 12);
                
				// Calculate the form size            
				int h = buttonPanel.Location.Y + buttonPanel.Height + 12;
				// The panel sits 12 pixels below whichever of the icon or text reaches lower, and
				// this height adds a 12-pixel bottom margin. For example, an icon bottom of 44, a
				// label bottom of 34 and a 23-pixel panel give y = 56 and h = 56 + 23 + 12 = 91.
				form.ClientSize = new Size(form.ClientSize.Width, Math.Max(form.ClientSize.Height, h));				
			}

			// Construct checkbox
			if (hasCheckBox)
			{
				// Construct check box
				checkBox = new CheckBox();
				checkBox.Name = "checkBox";
				form.Controls.Add(checkBox);
				checkBox.TabIndex = tabIndex++;
				checkBox.AutoSize = true;
				checkBox.Text = checkBoxMessage;
				checkBox.Checked = checkBoxChecked;

				// Set check box location
				int x = 12;
				// The check box sits 6 pixels below the button row at the left margin; the buttons
				// have already been centered on the width set before it.
				int y = buttonPanel.Location.Y + buttonPanel.Height + 6;
				checkBox.Location = new Point(x, y);

				// Calculate the form size
				int w = checkBox.Location.X + checkBox.Width + 12;
				// The added 12 becomes the new bottom margin: a panel bottom of 79 puts the box at
				// y = 85, and a 17-pixel box gives h = 114.
				int h = checkBox.Location.Y + checkBox.Height + 12;
				form.ClientSize = new Size(Math.Max(form.ClientSize.Width, w), Math.Max(form.ClientSize.Height, h));
			}

			// Show dialog
			DialogResult result = form.ShowDialog(owner);

			// Only return true/false when the checkbox is present
			checkBoxChecked = false;
			// Checked can still be read here because ShowDialog hides the form when it closes and
			// this method does not dispose it.
			if (hasCheckBox)
				checkBoxChecked = checkBox.Checked;

			// Alter the DialogResut when Cancel is pressed and there is no Cancel button (is an X instead)
			if (result == DialogResult.Cancel && (buttons == MessageBoxButtons.OK))
				result = DialogResult.OK;
			else
				if (result == DialogResult.Cancel && (buttons == MessageBoxButtons.YesNo))
					result = DialogResult.No;

			// Closing the form without pressing a button reports Cancel. After the remap above,
			// that becomes OK or No, so callers only get results that match the buttons that were
			// shown.
			return result;
		}
	}
}
