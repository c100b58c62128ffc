/*
 * Edits the display name, command line, icon path and application path of a ModuleInfo passed in,
 * writing each change straight into that object and raising PreferencesModified after it. The two
 * editable text fields update the object on every keystroke through TextChanged. The two read-only
 * path fields change only through their browse buttons and a file dialog filtered by extension.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// A control used to manipulate the preferences for an Exe plugin
    /// </summary>
    public class ExePreferencesPanel : UserControl
    {
        #region non-interface member functions

        /// <summary>
        /// This is the caller's object, edited in place rather than copied; the ModuleInfo property
        /// returns the same instance.
        /// </summary>
        private ModuleInfo moduleInfo;
        /// <summary>
        /// The extensions offered by the icon dialog, built once in the constructor.
        /// </summary>
        private List<string> iconFileTypes;

        public ModuleInfo ModuleInfo
        {
            get { return this.moduleInfo; }
        }

        /// <summary>
        /// Raised after each change has been written into moduleInfo, so handlers can read the new
        /// values from it.
        /// </summary>
        public event EventHandler PreferencesModified;

        /// <summary>
        /// Create an instance of this class with the given object containing
        /// the preference information.
        /// </summary>
        /// <param name="moduleInfo">The preference information to initialize with</param>
        public ExePreferencesPanel(ModuleInfo moduleInfo)
        {
            this.InitializeComponent();

            this.moduleInfo = moduleInfo;

            this.iconFileTypes = new List<string>();

            this.iconFileTypes.Add(".png");
            this.iconFileTypes.Add(".jpg");
            this.iconFileTypes.Add(".bmp");

            // The boxes are filled before the TextChanged handlers are attached below, so loading
            // the initial values neither writes back nor raises PreferencesModified.
            this.appPathTextBox.Text = moduleInfo.ApplicationPath;
            this.iconTextBox.Text = moduleInfo.IconPath;
            this.commandLineTextBox.Text = moduleInfo.CommandLine;
            this.nameTextBox.Text = moduleInfo.DisplayedName;

            this.appPathBrowseButton.Click +=
                new EventHandler(this.ApplicationPathBrowseButtonClick);

            this.iconBrowseButton.Click +=
                new EventHandler(this.IconPathBrowseButtonClick);

            this.commandLineTextBox.TextChanged +=
                new EventHandler(this.CommandLineTextboxTextChanged);

            this.nameTextBox.TextChanged +=
                new EventHandler(this.NameTextboxTextChanged);
        }

        private void NameTextboxTextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, so typing a five-character name raises five events.
            this.moduleInfo.DisplayedName = this.nameTextBox.Text;
            this.FirePreferencesModifiedEvent();
        }

        private void CommandLineTextboxTextChanged(object sender, EventArgs e)
        {
            this.moduleInfo.CommandLine = this.commandLineTextBox.Text;
            this.FirePreferencesModifiedEvent();
        }

        /// <summary>
        /// When browsing for an icon, open the file dialog so the user
        /// can select which icon they want to use.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">Arguments about the event</param>
        private void IconPathBrowseButtonClick(object sender, EventArgs e)
        {
            CompactOpenFileDialog openFileDialog = new CompactOpenFileDialog();
            openFileDialog.FileExtensionFilterList = this.iconFileTypes;

            // A cancelled dialog leaves both the object and the box unchanged and raises nothing.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.moduleInfo.IconPath = openFileDialog.FileName;
                this.iconTextBox.Text = openFileDialog.FileName;

                this.FirePreferencesModifiedEvent();
            }
        }

        /// <summary>
        /// When browsing for an application, open the file dialog so the user
        /// can select which executable they want to use.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">Arguments about the event</param>
        private void ApplicationPathBrowseButtonClick(object sender, EventArgs e)
        {
            CompactOpenFileDialog openFileDialog = new CompactOpenFileDialog();

            // Offers executables only; this list is rebuilt on each click, unlike the icon list.
            List<string> exeFileTypes = new List<string>();
            exeFileTypes.Add(".exe");
            openFileDialog.FileExtensionFilterList = exeFileTypes;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.appPathTextBox.Text = openFileDialog.FileName;
                this.moduleInfo.ApplicationPath = openFileDialog.FileName;

                this.FirePreferencesModifiedEvent();
            }
        }

        private void FirePreferencesModifiedEvent()
        {
            // With no subscribers there is no event to raise, and the null check keeps the call
            // from throwing.
            if (null != this.PreferencesModified)
            {
                this.PreferencesModified(this, new EventArgs());
            }
        }

        #endregion non-interface member functions

        #region Windows Form Designer generated code

        private System.Windows.Forms.Label appPathLabel;
        /// <summary>
        /// Read-only, so its text changes only through the application browse button.
        /// </summary>
        private System.Windows.Forms.TextBox appPathTextBox;
        private System.Windows.Forms.Button appPathBrowseButton;
        private System.Windows.Forms.Label commandLineLabel;
        private System.Windows.Forms.TextBox commandLineTextBox;
        private System.Windows.Forms.Label iconLabel;
        private System.Windows.Forms.TextBox iconTextBox;
        private System.Windows.Forms.Button iconBrowseButton;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox nameTextBox;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExePreferencesPanel));
            this.appPathLabel = new System.Windows.Forms.Label();
            this.appPathTextBox = new System.Windows.Forms.TextBox();
            this.appPathBrowseButton = new System.Windows.Forms.Button();
            this.commandLineLabel = new System.Windows.Forms.Label();
            this.commandLineTextBox = new System.Windows.Forms.TextBox();
            this.iconLabel = new System.Windows.Forms.Label();
            this.iconTextBox = new System.Windows.Forms.TextBox();
            this.iconBrowseButton = new System.Windows.Forms.Button();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // appPathLabel
            // 
            this.appPathLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            resources.ApplyResources(this.appPathLabel, "appPathLabel");
            this.appPathLabel.Name = "appPathLabel";
            // 
            // appPathTextBox
            // 
            resources.ApplyResources(this.appPathTextBox, "appPathTextBox");
            this.appPathTextBox.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.appPathTextBox.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.appPathTextBox.Name = "appPathTextBox";
            this.appPathTextBox.ReadOnly = true;
            // 
            // appPathBrowseButton
            // 
            resources.ApplyResources(this.appPathBrowseButton, "appPathBrowseButton");
            this.appPathBrowseButton.BackColor = System.Drawing.Color.FromArgb(201, 220, 233);
            this.appPathBrowseButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.appPathBrowseButton.Name = "appPathBrowseButton";
            // 
            // commandLineLabel
            // 
            this.commandLineLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            resources.ApplyResources(this.commandLineLabel, "commandLineLabel");
            this.commandLineLabel.Name = "commandLineLabel";
            // 
            // commandLineTextBox
            // 
            resources.ApplyResources(this.commandLineTextBox, "commandLineTextBox");
            this.commandLineTextBox.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.commandLineTextBox.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.commandLineTextBox.Name = "commandLineTextBox";
            // 
            // iconLabel
            // 
            this.iconLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            resources.ApplyResources(this.iconLabel, "iconLabel");
            this.iconLabel.Name = "iconLabel";
            // 
            // iconTextBox
            // 
            resources.ApplyResources(this.iconTextBox, "iconTextBox");
            this.iconTextBox.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.iconTextBox.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.iconTextBox.Name = "iconTextBox";
            this.iconTextBox.ReadOnly = true;
            // 
            // iconBrowseButton
            // 
            resources.ApplyResources(this.iconBrowseButton, "iconBrowseButton");
            this.iconBrowseButton.BackColor = System.Drawing.Color.FromArgb(201, 220, 233);
            this.iconBrowseButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.iconBrowseButton.Name = "iconBrowseButton";
            // 
            // nameLabel
            // 
            this.nameLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.nameTextBox.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.nameTextBox.Name = "nameTextBox";
            // 
            // ExePreferencesPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.appPathLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.appPathTextBox);
            this.Controls.Add(this.iconBrowseButton);
            this.Controls.Add(this.appPathBrowseButton);
            this.Controls.Add(this.iconTextBox);
            this.Controls.Add(this.commandLineLabel);
            this.Controls.Add(this.iconLabel);
            this.Controls.Add(this.commandLineTextBox);
            this.Name = "ExePreferencesPanel";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
