/*
 * Guards the password modification screen. OK passes straight through when no password is set;
 * otherwise it passes only after AuthenticationMgr accepts the typed text, and shows an error
 * message on failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.UserHelp;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Entry to privileged mode: asks for the privileged mode password (when one is set) through
    /// AuthenticationMgr, then opens the screen that changes or removes that password.
    /// </summary>
    public class PrivilegedModeScreen : ContentWindowItem
    {
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Button okButton;

        public PrivilegedModeScreen()
        {
            this.InitializeComponent();
            // With no password set the box is disabled, since OK does not read it then.
            this.passwordTextBox.Enabled = AuthenticationMgr.IsPasswordEnabled();
        }

        public override HelpManager.HelpPages HelpPage
        {
            get { return HelpManager.HelpPages.privileged_mode; }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            if (!AuthenticationMgr.IsPasswordEnabled() || AuthenticationMgr.Authenticate(this.passwordTextBox.Text))
            {
                this.FireLoadItemEvent(new PrivilegedModePasswordModificationScreen());
            }
            else
            {
                MessageBox.Show(Properties.Resources.PasswordAuthenticationErrorString);
            }
            // The entry is cleared whether or not it was accepted, so a typed password does not
            // stay in the box.
            this.passwordTextBox.Text = String.Empty;
        }

        private void InitializeComponent()
        {
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.okButton = new Button();
            this.SuspendLayout();
            this.passwordLabel.Location = new Point(10, 20);
            this.passwordLabel.Size = new Size(200, 20);
            this.passwordLabel.Text = "Password:";
            this.passwordLabel.Name = "passwordLabel";
            this.passwordTextBox.Location = new Point(10, 45);
            this.passwordTextBox.Size = new Size(200, 20);
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Name = "passwordTextBox";
            this.okButton.Location = new Point(10, 80);
            this.okButton.Size = new Size(90, 28);
            this.okButton.Text = "OK";
            this.okButton.BackColor = Color.FromArgb(201, 220, 233);
            this.okButton.Name = "okButton";
            this.okButton.Click += new EventHandler(this.OkButtonClick);
            this.BackColor = Color.White;
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.okButton);
            this.Name = "PrivilegedModeScreen";
            this.ResumeLayout(false);
        }
    }
}
