/*
 * The constructor lays out one top-down, scrolling column in a fixed order. The boolean check
 * boxes come first, then module panels and the plug-in page in the order the configuration lists
 * modules. Check boxes and module panels each call the ConfigurationManager from their change
 * handlers. The plug-in only raises an event that sets pluginModified, and OKToRemoveItem reads
 * that flag; the plug-in stays subscribed until then.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Tools screen for the user preferences: the automatic firmware update and fill choices, and
    /// an ExePreferencesPanel for each external (program) module. Each change is saved at once
    /// through the ConfigurationManager. The preferences page of each active plug-in is embedded
    /// too; its changes are saved as the plug-in's preference data when the screen is left.
    /// </summary>
    public class PreferencesScreen : ContentWindowItem
    {
        /// <summary>
        /// The shared configuration instance; every read and save on this screen goes through it.
        /// </summary>
        private ConfigurationManager configManager = ConfigurationManager.GetInstance();
        private FlowLayoutPanel preferencesPanel;
        private ISusSAPlugIn plugin;
        /// <summary>
        /// A copy of the plug-in's module record, so its preferences change on the copy and are
        /// written back only by SaveModuleInfo.
        /// </summary>
        private ModuleInfo pluginModule;
        private bool pluginModified;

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
        /// <summary>
        /// Parallel to BoolPreferences: entry i is the text for preference i, so both arrays must
        /// keep the same order and length.
        /// </summary>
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
                // Checked is set before CheckedChanged is hooked, so loading the stored value does
                // not save it straight back.
                preferenceCheckBox.Checked = this.configManager.GetPreferenceBool(preference);
                preferenceCheckBox.CheckedChanged += new EventHandler(this.PreferenceCheckBoxCheckedChanged);
                this.preferencesPanel.Controls.Add(preferenceCheckBox);
            }

            foreach (ModuleInfo moduleInfo in this.configManager.GetModuleInfos())
            {
                // Each module panel edits a clone, so nothing reaches the configuration until the
                // panel reports a change and its ModuleInfo is saved.
                if (moduleInfo.ModType == ModuleType.MockPanelModule)
                {
                    ExePreferencesPanel modulePanel = new ExePreferencesPanel((ModuleInfo)moduleInfo.Clone());
                    modulePanel.PreferencesModified += new EventHandler(this.ModulePreferencesModified);
                    this.preferencesPanel.Controls.Add(modulePanel);
                }
                else if (moduleInfo.ModType == ModuleType.PLUGIN && this.plugin == null
                    && moduleInfo.ModuleName == this.configManager.GetActiveModuleName(moduleInfo.AppType))
                {
                    // Only the first plug-in module that is active for its application type is
                    // taken, because later matches see plugin as non-null. If GetPlugin returns
                    // null, plugin stays null and a later matching module is still tried.
                    this.plugin = this.configManager.GetPlugin(moduleInfo.AppType);
                    if (this.plugin != null)
                    {
                        this.pluginModule = (ModuleInfo)moduleInfo.Clone();
                        this.preferencesPanel.Controls.Add(this.plugin.Preferences);
                        this.plugin.PreferencesModified += new EventHandler(this.PluginPreferencesModified);
                    }
                }
            }
        }

        private void PluginPreferencesModified(object sender, EventArgs e)
        {
            this.pluginModified = true;
        }

        public override bool OKToRemoveItem()
        {
            if (this.plugin != null)
            {
                // A new delegate for the same method and target removes the earlier subscription.
                this.plugin.PreferencesModified -= new EventHandler(this.PluginPreferencesModified);
                if (this.pluginModified)
                {
                    this.pluginModule.Preferences = this.plugin.PreferenceData;
                    this.configManager.SaveModuleInfo(this.pluginModule);
                }
                // Clearing the plug-in makes later calls skip this block, so the data is saved at
                // most once.
                this.plugin = null;
            }
            return true;
        }

        public override HelpManager.HelpPages HelpPage
        {
            get { return HelpManager.HelpPages.prefs_general; }
        }

        private void PreferenceCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            CheckBox preferenceCheckBox = (CheckBox)sender;
            // Tag holds the UserPreferences value set in the constructor, so one handler serves
            // every check box.
            this.configManager.SetPreferenceBool((UserPreferences)preferenceCheckBox.Tag, preferenceCheckBox.Checked);
        }

        private void ModulePreferencesModified(object sender, EventArgs e)
        {
            // The sender is the panel that changed, and its own ModuleInfo copy is what gets
            // saved.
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
