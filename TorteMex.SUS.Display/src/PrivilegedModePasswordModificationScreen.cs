/*
 * Lets the user turn the privileged-mode password on, change it, or remove it, with all checks and
 * storage done through AuthenticationMgr. The constructor sets the remove-password box and the
 * field enablement from whether a password is currently enabled. The box's CheckStateChanged
 * handler then enables or clears the fields as the user toggles it, and it asks for the old
 * password before removal. OkButtonClick compares the box with the stored enabled state to decide
 * whether to disable, set or change the password. ParentChanged swaps the hosting form's menu for
 * an empty one and restores it through previousMenu and previousParentForm when the screen is
 * detached.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using TorteMex.SUS.UserHelp;
using System.Security.Cryptography;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display {
    /// <summary>
    /// 
    /// <para>
    ///  PasswordModification Screen.
    /// </para>
    /// 
    /// <para>
    ///  ---------------------------------------
    /// </para>
    /// 
    /// <para>
    /// |      |Old Password______________|      |
    /// </para>
    /// 
    /// <para>
    /// |     |New Password_______________|      |
    /// </para>
    /// 
    /// <para>
    /// |      |Retype New Password _____ |      |
    /// </para>
    /// 
    /// <para>
    /// |      | |      |
    /// </para>
    /// 
    /// <para>
    /// |  Remove Password                    |
    /// </para>
    /// 
    /// <para>
    /// |                                                |
    /// </para>
    /// 
    /// <para>
    /// |    OK                                       |
    /// </para>
    /// 
    /// <para>
    ///  ---------------------------------------
    /// </para>
    /// 
    /// </summary>
    /// <remarks>
    /// Screen to allow user to Modify the Privileged-Mode password
    /// </remarks>
    public class PrivilegedModePasswordModificationScreen : ContentWindowItem {
        

        
        
        #region Constructors

        public PrivilegedModePasswordModificationScreen() {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
            // The handler is already wired in InitializeComponent, so if the box was unchecked,
            // setting Checked to true here raises CheckStateChanged. With no password enabled,
            // that takes the handler's last branch, which clears and disables all three fields
            // before the lines below disable them again.
            if(AuthenticationMgr.IsPasswordEnabled()) {
                this.removePasswordCheckBox.Checked = false;
                this.oldPasswordTextBox.Enabled = true;
            } else {
                this.removePasswordCheckBox.Checked = true;
                this.oldPasswordTextBox.Enabled = false;
                this.newPasswordTextBox.Enabled = false;
                this.newPasswordReenterTextBox.Enabled = false;
            }
        }
        #endregion
        #region Overrides

        /// <summary>
        /// 
        /// <para>
        /// Returns the Applicable help page for the Password Modification screen
        /// </para>
        /// 
        /// </summary>
        /// <value>
        /// <para>
        /// The function returns Applicable help page for the Password Modification screen.
        /// </para>
        /// 
        /// </value>
        /// <remarks>
        /// HelpPage property is overridden for displaying unique help information.
        /// </remarks>
        public override TorteMex.SUS.UserHelp.HelpManager.HelpPages HelpPage {
            // Returns the same help page whatever state the fields are in.
            get {
                return TorteMex.SUS.UserHelp.HelpManager.HelpPages.PrivilegedModePasswordModificationScreen;
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// 
        /// <para>
        /// On click of ok button Previleged Mode password Modification screen is hidden and back to 
        /// the main screen
        /// </para>
        /// 
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void OkButtonClick(object sender, EventArgs e) {
            bool showMainScreen = false;
            // True only when the box disagrees with the stored state, meaning the user asks to
            // switch mode. Ticked with a password enabled means remove it; unticked with none
            // enabled means create one.
            if((this.removePasswordCheckBox.Checked && AuthenticationMgr.IsPasswordEnabled())
                || (!this.removePasswordCheckBox.Checked && !AuthenticationMgr.IsPasswordEnabled())) {
                if(this.removePasswordCheckBox.Checked) {
                    // No old-password check happens here, because ticking the box with a password
                    // enabled already required Authenticate to succeed in
                    // RemovePasswordCheckBoxCheckStateChanged.
                    AuthenticationMgr.SetPasswordEnabled(false);
                    showMainScreen = true;
                } else {
                    // Both entries must match exactly, compared as plain strings.
                    if(this.newPasswordTextBox.Text == this.newPasswordReenterTextBox.Text) {
                        if(AuthenticationMgr.IsValidPassword(this.newPasswordTextBox.Text)) {
                            // The new password is encrypted and stored before password mode is
                            // switched on.
                            encryptedPassword = AuthenticationMgr.EncryptPassword(this.newPasswordTextBox.Text);
                            AuthenticationMgr.StorePassword(encryptedPassword);
                            AuthenticationMgr.SetPasswordEnabled(true);
                            showMainScreen = true;
                        } else {
                            // If IsValidPassword rejects the text, both fields are cleared and no
                            // message is shown here, so the screen stays open.
                            this.newPasswordTextBox.Text = String.Empty;
                            this.newPasswordReenterTextBox.Text = String.Empty;
                        }
                    }
                    else {
                        MessageBox.Show(TorteMex.SUS.Display.Properties.Resources.PasswordMismatchErrorString);
                        // Re-ticking the box raises CheckStateChanged again. Because no password
                        // is enabled, the handler's last branch clears and disables all fields.
                        // Example: the user unticks, types "abc" and "abd", gets the mismatch
                        // message, and is returned to the ticked, disabled state.
                        this.removePasswordCheckBox.Checked = true;
                        this.newPasswordTextBox.Text = String.Empty;
                        this.newPasswordReenterTextBox.Text = String.Empty;
                    }
                }
            } else if(AuthenticationMgr.IsPasswordEnabled()) {
                    if(AuthenticationMgr.Authenticate(this.oldPasswordTextBox.Text)) {
                        if(this.newPasswordTextBox.Text == this.newPasswordReenterTextBox.Text) {
                            if(AuthenticationMgr.IsValidPassword(this.newPasswordTextBox.Text)) {
                                encryptedPassword = AuthenticationMgr.EncryptPassword(this.newPasswordTextBox.Text);
                                AuthenticationMgr.StorePassword(encryptedPassword);
                                // SetPasswordEnabled is not called, because password mode is
                                // already on.
                                showMainScreen = true;
                            } else {
                                this.newPasswordTextBox.Text = String.Empty;
                                this.newPasswordReenterTextBox.Text = String.Empty;
                            }
                        }
                        else {
                            MessageBox.Show(TorteMex.SUS.Display.Properties.Resources.PasswordMismatchErrorString);
                            this.newPasswordTextBox.Text = String.Empty;
                            this.newPasswordReenterTextBox.Text = String.Empty;
                        }
                    } else {
                        // On a failed old password, all three fields are cleared so the user must
                        // start over.
                        MessageBox.Show(TorteMex.SUS.Display.Properties.Resources.PasswordAuthenticationErrorString);
                        this.oldPasswordTextBox.Text = String.Empty;
                        this.newPasswordTextBox.Text = String.Empty;
                        this.newPasswordReenterTextBox.Text = String.Empty;
                    }
            } else { // No password exists yet and No need to remove password, as the checkbox is also unchecked.
                showMainScreen = true;
            }
            // The screen hides only on the success paths and the nothing-to-do path. Every failure
            // leaves it open with the relevant fields cleared.
            if(showMainScreen) {
                this.Hide();
            }
        }

        /// <summary>
        /// 
        /// <para>
        /// On click of cancel button the Privileged mode Modification screen is hidden and main screen is displayed. 
        /// </para>
        /// 
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void CancelButtonClick(object sender, System.EventArgs e) {
            // Hides without touching stored password state or clearing the fields, so any typed
            // text is still there if the screen is shown again.
            this.Hide();
        }

        /// <summary>
        /// 
        /// <para>
        /// Event handler for event when the Remove password check box is changed
        /// </para>
        /// 
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void RemovePasswordCheckBoxCheckStateChanged(object sender, EventArgs e) {
            // Ticking removal while a password is enabled requires the text already typed in the
            // old-password box to authenticate.
            if(this.removePasswordCheckBox.Checked && AuthenticationMgr.IsPasswordEnabled()) {
                if(AuthenticationMgr.Authenticate(this.oldPasswordTextBox.Text)) {
                    this.newPasswordTextBox.Text = String.Empty;
                    this.newPasswordReenterTextBox.Text = String.Empty;
                    this.newPasswordTextBox.Enabled = false;
                    this.newPasswordReenterTextBox.Enabled = false;
                } else {
                    MessageBox.Show(TorteMex.SUS.Display.Properties.Resources.PasswordModeErrorString);
                    // Unticking re-raises this handler. With a password enabled and the box
                    // unticked, it falls to the last branch, which clears and re-enables all three
                    // fields.
                    this.removePasswordCheckBox.Checked = false;
                }
            } else if(!this.removePasswordCheckBox.Checked && !AuthenticationMgr.IsPasswordEnabled()) {
                this.newPasswordTextBox.Text = String.Empty;
                this.newPasswordReenterTextBox.Text = String.Empty;
                this.newPasswordTextBox.Enabled = true;
                this.newPasswordReenterTextBox.Enabled = true;
            } else {
                this.oldPasswordTextBox.Text = String.Empty;
                this.newPasswordTextBox.Text = String.Empty;
                this.newPasswordReenterTextBox.Text = String.Empty;
                if(this.removePasswordCheckBox.Checked) {
                    this.oldPasswordTextBox.Enabled = false;
                    this.newPasswordTextBox.Enabled = false;
                    this.newPasswordReenterTextBox.Enabled = false;
                } else {
                    this.oldPasswordTextBox.Enabled = true;
                    this.newPasswordTextBox.Enabled = true;
                    this.newPasswordReenterTextBox.Enabled = true;
                }
            }
        }
        /// <summary>
        /// <para>
        /// On change of parent control the menu of the parent form is replaced, and restored when the screen is removed. 
        /// </para>
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        private void PrivilegedModePasswordModificationScreenParentChanged(object sender, System.EventArgs e) {

            // Each time the screen is attached, a fresh empty MainMenu is created and installed on
            // the hosting form.
            MainMenu mainMenu = new MainMenu();
            Form parentForm = TopLevelControl as Form;
            // Attaching records the form and its current menu. Detaching, when TopLevelControl is
            // null, puts that menu back.
            if (TopLevelControl != null) {
                parentForm = TopLevelControl as Form;
                previousParentForm = parentForm;
                previousMenu = parentForm.Menu;
                parentForm.Menu = mainMenu;
            }
            else if (previousParentForm != null) {
                previousParentForm.Menu = previousMenu;
                // Clearing the stored form makes the restore happen once per attach, so a second
                // detach does nothing.
                previousParentForm = null;
            }
        }
        #endregion

        #region ComponentsOfOurForm
        // Private Variables.
        private MainMenu previousMenu;
        /// <summary>
        /// The form whose menu was replaced, kept so the menu can be restored after TopLevelControl
        /// becomes null. It is null while the screen is not attached or has already been restored.
        /// </summary>
        private Form previousParentForm;
        #region Variables

        /// <summary>
        /// Holds the last result of EncryptPassword. It is written only in OkButtonClick, right
        /// before being passed to StorePassword.
        /// </summary>
        private string encryptedPassword;
        private System.Windows.Forms.TextBox oldPasswordTextBox;
        private System.Windows.Forms.Label oldPasswordLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox newPasswordTextBox;
        private System.Windows.Forms.Label newPasswordLabel;
        private System.Windows.Forms.TextBox newPasswordReenterTextBox;
        private System.Windows.Forms.Label newPasswordReenterLabel;
        private System.Windows.Forms.CheckBox removePasswordCheckBox;
        private System.Windows.Forms.Panel mainPanel;
        
        /// <summary>
        /// 
        /// <para>
        /// Clean up any resources being used.
        /// </para>
        /// 
        /// </summary>
        /// <param name="disposing"/>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
        #endregion
        #endregion
        #region WindowsFormDesignerGeneratedCode
        /// <summary>
        /// 
        /// <para>Purpose: Contains Visual component data for form Password Modification. </para>
        /// 
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrivilegedModePasswordModificationScreen));
            this.oldPasswordTextBox = new System.Windows.Forms.TextBox();
            this.oldPasswordLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.newPasswordTextBox = new System.Windows.Forms.TextBox();
            this.newPasswordLabel = new System.Windows.Forms.Label();
            this.newPasswordReenterTextBox = new System.Windows.Forms.TextBox();
            this.newPasswordReenterLabel = new System.Windows.Forms.Label();
            this.removePasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // oldPasswordTextBox
            // 
            resources.ApplyResources(this.oldPasswordTextBox, "oldPasswordTextBox");
            this.oldPasswordTextBox.Name = "oldPasswordTextBox";
            // 
            // oldPasswordLabel
            // 
            resources.ApplyResources(this.oldPasswordLabel, "oldPasswordLabel");
            this.oldPasswordLabel.Name = "oldPasswordLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // newPasswordTextBox
            // 
            resources.ApplyResources(this.newPasswordTextBox, "newPasswordTextBox");
            this.newPasswordTextBox.Name = "newPasswordTextBox";
            // 
            // newPasswordLabel
            // 
            resources.ApplyResources(this.newPasswordLabel, "newPasswordLabel");
            this.newPasswordLabel.Name = "newPasswordLabel";
            // 
            // newPasswordReenterTextBox
            // 
            resources.ApplyResources(this.newPasswordReenterTextBox, "newPasswordReenterTextBox");
            this.newPasswordReenterTextBox.Name = "newPasswordReenterTextBox";
            // 
            // newPasswordReenterLabel
            // 
            resources.ApplyResources(this.newPasswordReenterLabel, "newPasswordReenterLabel");
            this.newPasswordReenterLabel.Name = "newPasswordReenterLabel";
            // 
            // removePasswordCheckBox
            // 
            resources.ApplyResources(this.removePasswordCheckBox, "removePasswordCheckBox");
            this.removePasswordCheckBox.Name = "removePasswordCheckBox";
            this.removePasswordCheckBox.CheckStateChanged += new System.EventHandler(this.RemovePasswordCheckBoxCheckStateChanged);
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.Color.Transparent;
            this.mainPanel.Controls.Add(this.removePasswordCheckBox);
            this.mainPanel.Controls.Add(this.newPasswordReenterLabel);
            this.mainPanel.Controls.Add(this.newPasswordReenterTextBox);
            this.mainPanel.Controls.Add(this.newPasswordLabel);
            this.mainPanel.Controls.Add(this.newPasswordTextBox);
            this.mainPanel.Controls.Add(this.okButton);
            this.mainPanel.Controls.Add(this.cancelButton);
            this.mainPanel.Controls.Add(this.oldPasswordLabel);
            this.mainPanel.Controls.Add(this.oldPasswordTextBox);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // PrivilegedModePasswordModificationScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mainPanel);
            this.Name = "PrivilegedModePasswordModificationScreen";
            resources.ApplyResources(this, "$this");
            this.ParentChanged += new System.EventHandler(this.PrivilegedModePasswordModificationScreenParentChanged);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
