/*
 * Modal prompt that collects a masked password and hands it back through the Password property
 * once OK or Enter closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.RF7800S.Programming.Properties;
using TorteMex.PPS.UI.Core;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    public class SPRPasswordDlg : Form
    {
        private System.ComponentModel.IContainer components = null;
        private AlphaNumericTextBox m_passwordTextBox;
        private Label m_passwordLabel;
        private Label m_userPassLabel;
        private Button m_okButton;

        #region Private Methods

        public SPRPasswordDlg()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates the labels and button, and replaces
            // their designer text with the localized resource strings.
            InitializeResources();

            // Lets Enter in the text box click OK.
            this.AcceptButton = m_okButton;
        }
        private void InitializeResources()
        {
            Text = Resources.PasswordTitle;
            m_userPassLabel.Text = Resources.PasswordPrompt;
            m_passwordLabel.Text = Resources.PasswordLabel;
            m_okButton.Text = Resources.PasswordOkButton;
        }

        public string Password
        {
            get
            {
                return m_passwordTextBox.Text;
            }
            set
            {
                m_passwordTextBox.Text = value;
            }
        }

        private void SPRPasswordDlg_Activated(object sender, EventArgs e)
        {
            // Puts the caret in the password box each time the dialog is activated.
            m_passwordTextBox.Focus();
        }

        private void m_okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close makes ShowDialog return OK; closing with the title
            // bar button returns Cancel instead.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The password box accepts letters, rejects whitespace, masks input with asterisks and
        /// holds at most 64 characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_passwordLabel = new System.Windows.Forms.Label();
            this.m_userPassLabel = new System.Windows.Forms.Label();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_passwordTextBox = new TorteMex.PPS.UI.Core.AlphaNumericTextBox();
            this.SuspendLayout();
            // 
            // m_passwordLabel
            // 
            this.m_passwordLabel.Location = new System.Drawing.Point(36, 51);
            this.m_passwordLabel.Name = "m_passwordLabel";
            this.m_passwordLabel.Size = new System.Drawing.Size(70, 23);
            this.m_passwordLabel.TabIndex = 10;
            this.m_passwordLabel.Text = "Password:";
            this.m_passwordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_userPassLabel
            // 
            this.m_userPassLabel.Location = new System.Drawing.Point(20, 9);
            this.m_userPassLabel.Name = "m_userPassLabel";
            this.m_userPassLabel.Size = new System.Drawing.Size(246, 42);
            this.m_userPassLabel.TabIndex = 13;
            this.m_userPassLabel.Text = "SPRUser name password";
            this.m_userPassLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_okButton
            // 
            this.m_okButton.Location = new System.Drawing.Point(264, 99);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(75, 23);
            this.m_okButton.TabIndex = 14;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_passwordTextBox
            // 
            this.m_passwordTextBox.AllowLetters = true;
            this.m_passwordTextBox.AllowWhiteSpace = false;
            this.m_passwordTextBox.Location = new System.Drawing.Point(112, 54);
            this.m_passwordTextBox.MaxLength = 64;
            this.m_passwordTextBox.Name = "m_passwordTextBox";
            this.m_passwordTextBox.PasswordChar = '*';
            this.m_passwordTextBox.Size = new System.Drawing.Size(227, 20);
            this.m_passwordTextBox.TabIndex = 10;
            // 
            // SPRPasswordDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(351, 136);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_userPassLabel);
            this.Controls.Add(this.m_passwordLabel);
            this.Controls.Add(this.m_passwordTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SPRPasswordDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SPRPasswordDlg";
            this.Activated += new System.EventHandler(this.SPRPasswordDlg_Activated);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
