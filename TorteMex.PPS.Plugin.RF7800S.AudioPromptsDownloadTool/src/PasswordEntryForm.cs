/*
 * Dialog that collects a password and a choice to remember it. OK copies the text box into
 * Password and then clears the box. Cancel only clears the box, so Password keeps any earlier
 * value, which is empty if OK was never pressed. Both buttons carry a DialogResult, so the form
 * closes after either handler runs.
 */
using System;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public partial class PasswordEntryForm : Form
    {
        private MainMenu previousMenu;

        private string password = string.Empty;
        
        public string Password
        {
            get
            {
                return password;
            }
        }

        public bool SavePassword
        {
            get
            {
                // The checkbox starts checked, so SavePassword is true unless the user unticks it.
                return rememberCB.CheckState == CheckState.Checked;
            }
        }
        /// <summary>
        /// constructor
        /// </summary>
        public PasswordEntryForm()
        {
            InitializeComponent();
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            this.GetUserPassword();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            passwordTextBox.Text = string.Empty;
        }

        private void GetUserPassword()
        {
            password = passwordTextBox.Text;
            passwordTextBox.Text = string.Empty;
        }
    }
}
