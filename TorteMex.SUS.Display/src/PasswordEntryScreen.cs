using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display {
    /// <summary>
    /// 
    /// <para>
    ///  PasswordEntry Screen.
    /// </para>
    /// 
    /// <para>
    ///  ------------------
    /// </para>
    /// 
    /// <para>
    /// | |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    /// |                |
    /// </para>
    /// 
    /// <para>
    ///  ------------------
    /// </para>
    /// 
    /// </summary>
    /// <remarks>
    /// Screen to allow user to enter the password when entering privileged mode.
    /// </remarks>
    public class PasswordEntryScreen : Form {

        //used for storing the parent control's menu.
        MainMenu previousMenu = null;

        //used to store the password as typed
        private String password = String.Empty;

        #region Methods

        /// <summary>
        /// 
        /// <para>
        /// The string for password entered in the text box.
        /// </para>
        /// 
        /// </summary>
        /// <value>
        /// <para>
        /// The string for password.
        /// </para>
        /// 
        /// </value>
        /// <remarks>
        /// Returns the password taken from the text box.
        /// </remarks>
        public String Password {
            get {
                return password;
            }
        }
        /// <summary>
        /// 
        /// <para>
        /// Flag to Save Password
        /// </para>
        /// 
        /// </summary>
        /// <value>
        /// <para>
        /// The bool to save password
        /// </para>
        /// 
        /// </value>
        public bool SavePassword {
            get {
                // The box starts checked in InitializeComponent, so this is true unless the user
                // unchecks it.
                return this.rememberCB.CheckState == CheckState.Checked;
            }
        }
        #endregion
        #region Constructors

        public PasswordEntryScreen() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// <para>
        /// On click of ok button Enter Password screen is hidden. 
        /// </para>
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void OkButtonClick(object sender, EventArgs e) {
            // The button's DialogResult is OK, so the dialog closes after this click; the password
            // is captured here so Password holds it once ShowDialog returns.
            this.GetUserPassword();
        }

        /// <summary>
        /// 
        /// <para>
        /// On click of cancel button Enter Password screen is cleared off any entered text. 
        /// </para>
        /// 
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void CancelButtonClick(object sender, System.EventArgs e) {
            // The button's DialogResult is Cancel, so the dialog closes and Password keeps
            // whatever was captured earlier, initially an empty string.
            this.passwordTextBox.Text = String.Empty;
        }
        /// <summary>
        /// <para>
        /// On a change in parent control the old menu for the parent is retrieved and  replaced with the new one.
        /// </para>
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void PasswordEntryScreenParentChanged(object sender, System.EventArgs e) {
            MainMenu mainMenu = new MainMenu();
            Form parentForm = null;

            // With no top-level control there is no menu to swap, and nothing changes.
            if (TopLevelControl != null) {
                parentForm = TopLevelControl as Form;
                // The parent's current menu is kept in previousMenu and replaced by an empty one;
                // each parent change overwrites previousMenu.
                previousMenu = parentForm.Menu;
                parentForm.Menu = mainMenu;
            }
            else {
            }
        }
        /// <summary>
        /// <para>
        /// On pressing enter key on text box the GetUserPassword method is called. And the password entered is extracted.
        /// </para>
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void PasswordTextBoxKeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            // KeyUp fires when Enter is released, and setting DialogResult closes the dialog with
            // the same result as the OK button.
            if (e.KeyCode == Keys.Return) {
                GetUserPassword();
                DialogResult = DialogResult.OK;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        ///  <para>
        ///  Extracts the password typed into the text box.
        ///  </para>
        /// </summary>
        private void GetUserPassword() {
            // Reads the text before clearing the box; calling this again on an empty box replaces
            // the stored password with an empty string.
            password = this.passwordTextBox.Text;
            this.passwordTextBox.Text = String.Empty;
        }

        #endregion

        #region ComponentsOfOurForm

        private System.Windows.Forms.Label enterPasswordLabel;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel mainPanel;
        private MainMenu mainMenu;
        private CheckBox rememberCB;
        /// <summary>
        /// 
        /// <para>
        /// Clean up any resources being used.
        /// </para>
        /// 
        /// </summary>
        /// <param name="disposing"/>
        protected override void Dispose(bool disposing) {
            // components is only disposed when it was created; it stays null when no
            // container-owned component was added.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
        #endregion
        #region WindowsFormDesignerGeneratedCode
        /// <summary>
        /// 
        /// <para>Purpose: Contains Visual component data for form Password Entry. </para>
        /// 
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordEntryScreen));
            this.enterPasswordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.rememberCB = new System.Windows.Forms.CheckBox();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // enterPasswordLabel
            // 
            resources.ApplyResources(this.enterPasswordLabel, "enterPasswordLabel");
            this.enterPasswordLabel.Name = "enterPasswordLabel";
            // 
            // passwordTextBox
            // 
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PasswordTextBoxKeyUp);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
             resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.rememberCB);
            this.mainPanel.Controls.Add(this.enterPasswordLabel);
            this.mainPanel.Controls.Add(this.cancelButton);
            this.mainPanel.Controls.Add(this.passwordTextBox);
            this.mainPanel.Controls.Add(this.okButton);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // rememberCB
            // 
            this.rememberCB.Checked = true;
            this.rememberCB.CheckState = CheckState.Checked;
            resources.ApplyResources(this.rememberCB, "rememberCB");
            this.rememberCB.Name = "rememberCB";
            // 
            // PasswordEntryScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mainPanel);
            this.Menu = this.mainMenu;
            this.MinimizeBox = false;
            this.Name = "PasswordEntryScreen";
            this.ParentChanged += new System.EventHandler(this.PasswordEntryScreenParentChanged);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
