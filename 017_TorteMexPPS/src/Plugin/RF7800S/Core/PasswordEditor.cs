/*
 * Gives the radio password property-grid support: PasswordConverter masks the stored text, and
 * PasswordEditor opens a modal PasswordForm whose two masked boxes must match before it closes
 * with OK. EditValue hands back the typed password only on OK. With no editor service, or on
 * Cancel, it returns the value it was given, so the property is left as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Shows the radio password as asterisks in the property grid.
    /// </summary>
    public class PasswordConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Shows one asterisk per character, so "abc" appears as "***"; a value that is not
                // a string shows as an empty string.
                return new string('*', value is string ? ((string)value).Length : 0);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Asks for the new radio password twice; it changes only when both entries match.
    /// </summary>
    public class PasswordEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a provider or a forms editor service, no dialog is shown and the old value
            // is returned.
            IWindowsFormsEditorService editorService = provider != null ?
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) : null;
            if (editorService != null)
            {
                using (PasswordForm form = new PasswordForm())
                {
                    if (editorService.ShowDialog(form) == DialogResult.OK)
                    {
                        // Only the first box is read, because OK can only be reached when both
                        // boxes hold the same text, including when both are empty.
                        value = form.Password;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// The new password and its confirmation.
        /// </summary>
        private class PasswordForm : Form
        {
            private readonly TextBox m_passwordTextBox = new TextBox();
            private readonly TextBox m_confirmTextBox = new TextBox();

            public PasswordForm()
            {
                Text = "Radio Password";
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterParent;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                ClientSize = new Size(300, 110);
                AddRow("New password:", m_passwordTextBox, 12);
                AddRow("Confirm password:", m_confirmTextBox, 42);

                Button okButton = new Button();
                okButton.Text = "OK";
                okButton.SetBounds(132, 77, 75, 23);
                // The OK button has no DialogResult of its own, so the form closes with OK only
                // when OkButton_Click sets it after the match check; Enter runs the same handler
                // because the button is the AcceptButton.
                okButton.Click += OkButton_Click;
                Controls.Add(okButton);

                Button cancelButton = new Button();
                cancelButton.Text = "Cancel";
                cancelButton.DialogResult = DialogResult.Cancel;
                cancelButton.SetBounds(213, 77, 75, 23);
                Controls.Add(cancelButton);

                AcceptButton = okButton;
                CancelButton = cancelButton;
            }

            public string Password
            {
                get { return m_passwordTextBox.Text; }
            }

            private void AddRow(string caption, TextBox textBox, int top)
            {
                Label label = new Label();
                label.Text = caption;
                // The label is placed 3 pixels below the top of its text box so that their text
                // lines up.
                label.SetBounds(12, top + 3, 110, 20);
                Controls.Add(label);
                // Both boxes mask what is typed with the system password character.
                textBox.UseSystemPasswordChar = true;
                textBox.SetBounds(128, top, 160, 20);
                Controls.Add(textBox);
            }

            private void OkButton_Click(object sender, EventArgs e)
            {
                if (m_passwordTextBox.Text != m_confirmTextBox.Text)
                {
                    MessageBox.Show(CoreResource.PasswordNotMatchMsg, CoreResource.PasswordNotMatchTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Returning without setting DialogResult keeps the dialog open so that both
                    // entries can be typed again.
                    return;
                }
                DialogResult = DialogResult.OK;
            }
        }
    }
}
