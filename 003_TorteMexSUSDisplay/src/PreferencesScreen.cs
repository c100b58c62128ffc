using System;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Tools screen for the user preferences: the automatic firmware update and fill choices, and
    /// an ExePreferencesPanel for each external (program) module. Each change is saved at once
    /// through the ConfigurationManager.
    /// </summary>
    public class PreferencesScreen : ContentWindowItem
    {
        private ConfigurationManager configManager = ConfigurationManager.GetInstance();
        private FlowLayoutPanel preferencesPanel;

        /// <summary>
        /// The boolean preferences this screen edits, in display order, with their texts.
        /// </summary>
        private static readonly UserPreferences[] BoolPreferences = new UserPreferences[]
        {
            UserPreferences.AutoFirmwareUpdates,
            UserPreferences.AutoFillOption,
            UserPreferences.AutoFillLoadFill,
            UserPreferences.AutoFillLoadKeys,
            UserPreferences.AutoFillLoadPtt,
            UserPreferences.AutoFillLoadSms,
        };
        private static readonly string[] BoolPreferenceTexts = new string[]
        {
            Properties.Resources.PreferencesAutoFirmwareUpdatesText,
            Properties.Resources.PreferencesAutoFillOptionText,
            Properties.Resources.PreferencesAutoFillLoadFillText,
            Properties.Resources.PreferencesAutoFillLoadKeysText,
            Properties.Resources.PreferencesAutoFillLoadPttText,
            Properties.Resources.PreferencesAutoFillLoadSmsText,
        };

        public PreferencesScreen()
        {
            this.InitializeComponent();

            for (int i = 0; i < BoolPreferences.Length; i++)
            {
                UserPreferences preference = BoolPreferences[i];
                CheckBox preferenceCheckBox = new CheckBox();
                preferenceCheckBox.AutoSize = true;
                preferenceCheckBox.Text = BoolPreferenceTexts[i];
                preferenceCheckBox.Tag = preference;
                preferenceCheckBox.Checked = this.configManager.GetPreferenceBool(preference);
                preferenceCheckBox.CheckedChanged += new EventHandler(this.PreferenceCheckBoxCheckedChanged);
                this.preferencesPanel.Controls.Add(preferenceCheckBox);
            }

            foreach (ModuleInfo moduleInfo in this.configManager.GetModuleInfos())
            {
                if (moduleInfo.ModType == ModuleType.MockPanelModule)
                {
                    ExePreferencesPanel modulePanel = new ExePreferencesPanel((ModuleInfo)moduleInfo.Clone());
                    modulePanel.PreferencesModified += new EventHandler(this.ModulePreferencesModified);
                    this.preferencesPanel.Controls.Add(modulePanel);
                }
            }
        }

        public override HelpManager.HelpPages HelpPage
        {
            get { return HelpManager.HelpPages.prefs_general; }
        }

        private void PreferenceCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            CheckBox preferenceCheckBox = (CheckBox)sender;
            this.configManager.SetPreferenceBool((UserPreferences)preferenceCheckBox.Tag, preferenceCheckBox.Checked);
        }

        private void ModulePreferencesModified(object sender, EventArgs e)
        {
            this.configManager.SaveModuleInfo(((ExePreferencesPanel)sender).ModuleInfo);
        }

        private void InitializeComponent()
        {
            this.preferencesPanel = new FlowLayoutPanel();
            this.SuspendLayout();
            this.preferencesPanel.Dock = DockStyle.Fill;
            this.preferencesPanel.FlowDirection = FlowDirection.TopDown;
            this.preferencesPanel.WrapContents = false;
            this.preferencesPanel.AutoScroll = true;
            this.preferencesPanel.Name = "preferencesPanel";
            this.BackColor = Color.White;
            this.Controls.Add(this.preferencesPanel);
            this.Name = "PreferencesScreen";
            this.ResumeLayout(false);
        }
    }
}
