/*
 * Provides a Windows Forms control for picking the default application and editing each
 * application's preferences. The combo box lists the built-in "Ground Force Tracker" entry first,
 * then the names ThirdPartyPrefsManager returns, then "New...". Changing the selection first
 * stores the third-party configuration being left, then swaps either SOLBENIAPreferences or
 * ThirdPartyPrefsControl into the panel. OnApply, which is also reachable through the static Apply
 * handler, saves all settings, writes the default name to AppConfig and rebuilds the SPR routing
 * toward that default. The handlers coordinate through shared flags: m_bDisplayingSOLBENIA,
 * m_bThirdPartyDirty, m_bGetDefault, m_bDontChangeApp and m_iCurrentApp.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalvelin.Utility.Config;
using System.Collections.Generic;


namespace GarleNex
{
    public class PreferencesControl : System.Windows.Forms.UserControl
    {
        #region Member Variables

        //used to display the new application entry name in the combo box
        protected const string NEW_ENTRY = "New...";
        
        protected ThirdPartyPrefsManager m_prefsManager;
        protected ThirdPartyPrefsControl m_thirdPartyControl;
        protected SOLBENIAPreferences m_solbeniaPreferences;
        /// <summary>
        /// Set while the selection is put back programmatically, so the re-entered
        /// SelectedIndexChanged handler skips both the warning and the panel swap.
        /// </summary>
        protected bool m_bDontChangeApp;
        /// <summary>
        /// Index of the entry whose panel is shown. It is restored when the user cancels leaving an
        /// unnamed configuration.
        /// </summary>
        protected int m_iCurrentApp;
        /// <summary>
        /// Persisted under "DefaultSAAppName". OnApply falls back to "Ground Force Tracker" when no
        /// stored item carries this name.
        /// </summary>
        protected string m_sDefaultApp;
        protected RouterManager m_routerManager;
        //this one tells if we are dirty already
        protected bool m_bThirdPartyDirty;
        //this used for the check box
        protected bool m_bGetDefault;
        //a static handler which relays the apply method to the current control
        public static EventHandler Apply = null;

        /// <summary>
        /// Called after a delete or a default-checkbox change; the same delegate is also given to
        /// both child controls.
        /// </summary>
        protected EventHandler m_eDirtyCallBack;

        #endregion


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel m_pPrefs;
        private System.Windows.Forms.CheckBox m_cbDefaultSAApp;
        private System.Windows.Forms.Label m_saAppLabel;
        private System.Windows.Forms.Button m_bDeleteAppButton;
        private System.Windows.Forms.ComboBox m_cbAppCombo;

        /// <summary>
        /// True while SOLBENIAPreferences occupies the panel. In that state the third-party control
        /// is neither saved nor checked for an empty name.
        /// </summary>
        protected bool m_bDisplayingSOLBENIA = true;

        /// <summary>
        /// The order matters here. RefreshComboBox reads the current selection, so one must exist
        /// before it runs. The later selection of the default raises SelectedIndexChanged when the
        /// index changes, and that handler fills the panel.
        /// </summary>
        public PreferencesControl(EventHandler dirtyCallBack)
        {
            InitializeComponent();

            m_cbAppCombo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Replaces any handler left by an earlier instance.
            Apply = new EventHandler(OnApply);

            m_prefsManager = new ThirdPartyPrefsManager();
            m_thirdPartyControl = new ThirdPartyPrefsControl(dirtyCallBack);
            m_thirdPartyControl.Dock = DockStyle.Fill;
            m_thirdPartyControl.AutoScroll = true;

            m_solbeniaPreferences = new SOLBENIAPreferences(dirtyCallBack);
            m_solbeniaPreferences.Dock = DockStyle.Fill;
            m_solbeniaPreferences.AutoScroll = true;

            m_sDefaultApp = AppConfig.GetStringVal("DefaultSAAppName", ConfigDefaults.DEFAULT_SA_APP_NAME);
            
            m_eDirtyCallBack = dirtyCallBack;
            
            // Gives RefreshComboBox a current item to read and restore after it rebuilds the list.
            m_cbAppCombo.SelectedItem = "Ground Force Tracker";

            m_routerManager = new RouterManager();

            RefreshComboBox();
            m_cbAppCombo.SelectedItem = m_sDefaultApp;


        }
       

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);

        }

        #region Component Designer generated code
       
        /// <summary>
        /// Rebuilds the list and restores the previous selection by its text. If that text is gone,
        /// for example after deleting "AppX" while it was selected, index 0 is chosen instead.
        /// </summary>
        protected void RefreshComboBox()
        {
            string z = string.Empty;
            z =  m_cbAppCombo.SelectedItem.ToString();
            m_cbAppCombo.Items.Clear();
            
            m_cbAppCombo.Items.Add("Ground Force Tracker");
            List<string> conFig = new List<string>(m_prefsManager.GetAppNames());
            foreach (string application in conFig)
            {
                m_cbAppCombo.Items.Add(application);
            }
            m_cbAppCombo.Items.Add(NEW_ENTRY);
            m_cbAppCombo.SelectedItem = z;
            if (m_cbAppCombo.SelectedIndex < 0 && m_cbAppCombo.Items.Count > 0)
            {
                // Index 0 is always the built-in entry, because it is added first. Setting the
                // flags before the index changes makes the handler that fires next skip saving the
                // third-party control.
                if (m_cbAppCombo.Items[0].ToString().Equals("Ground Force Tracker"))
                {
                    m_bDisplayingSOLBENIA = true;
                    m_bThirdPartyDirty = false;
                   
                }
                m_cbAppCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs in three phases: store or validate the outgoing third-party configuration, sync the
        /// default checkbox, then swap the panel. The child's Configuration still holds the
        /// application being left, so SetConfigItem stores its edits. A false result rebuilds the
        /// list.
        /// </summary>
        private void m_SAAppCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(m_thirdPartyControl.Configuration.Name)
                && !m_bDisplayingSOLBENIA)
            {
                if (m_bGetDefault)
                {
                    m_sDefaultApp = m_thirdPartyControl.Configuration.Name;
                    m_bGetDefault = false;
                }
                if (!m_prefsManager.SetConfigItem(m_thirdPartyControl.Configuration))
                {
                    RefreshComboBox();
                }
                m_bDontChangeApp = false;
            }
            else if (String.IsNullOrEmpty(m_thirdPartyControl.Configuration.Name)
                && !m_bDisplayingSOLBENIA && !m_bDontChangeApp)
            {
                // OK lets the unnamed configuration be abandoned. Cancel puts back m_iCurrentApp
                // with m_bDontChangeApp set, so the re-entered handler returns without swapping.
                DialogResult dRes = MessageBox.Show(SOLBENIAPlugIn.RM.GetString("NameNotSpecifiedWarning"),
                        SOLBENIAPlugIn.RM.GetString("Warning"), MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                if (dRes != DialogResult.OK)
                {
                    m_bDontChangeApp = true;
                    m_cbAppCombo.SelectedIndex = m_iCurrentApp;
                    m_bDontChangeApp = false;
                    return;
                }
                else
                {
                    m_bDontChangeApp = false;
                }
            }
            if (!m_bDontChangeApp)
            {

                // Changing Checked raises CheckStateChanged, which may update m_sDefaultApp and
                // fire the dirty callback.
                if (m_cbAppCombo.Text.Equals(m_sDefaultApp))
                {
                    m_cbDefaultSAApp.Checked = true;
                }
                else
                {
                    m_cbDefaultSAApp.Checked = false;
                }
                if (m_cbAppCombo.Text.Equals("Ground Force Tracker"))
                {
                   
                    m_iCurrentApp = m_cbAppCombo.SelectedIndex;
                    m_bDisplayingSOLBENIA = true;
                    m_pPrefs.Controls.Clear();
                    m_pPrefs.Controls.Add(m_solbeniaPreferences);
                    m_pPrefs.Invalidate();
                    m_bDeleteAppButton.Enabled = false;
                }
                else
                {
                    
                    m_iCurrentApp = m_cbAppCombo.SelectedIndex;
                    m_bDisplayingSOLBENIA = false;
                    m_pPrefs.Controls.Clear();
                    // Loads the stored configuration for the chosen name. The dirty flag set just
                    // after makes OnApply store it again later.
                    m_thirdPartyControl.Configuration = m_prefsManager.GetConfigItem(m_cbAppCombo.Text);
                    m_pPrefs.Controls.Add(m_thirdPartyControl);
                    m_bThirdPartyDirty = true;
                    m_pPrefs.Invalidate();
                    if (!m_cbAppCombo.Text.Equals(NEW_ENTRY))
                    {
                        m_bDeleteAppButton.Enabled = true;
                    }
                    else
                    {
                        m_bDeleteAppButton.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Works in this order: store third-party edits, save the dictionary, apply SOLBENIA
        /// changes, and rebuild the list if the store returned false. It then validates and
        /// persists the default name and rewrites the routing, which is saved last.
        /// </summary>
        public void OnApply(object sender, EventArgs e)
        {
            bool bRefresh = true;
            if (m_bThirdPartyDirty)
            {
                if (!String.IsNullOrEmpty(m_thirdPartyControl.Configuration.Name))
                {
                    if (m_bGetDefault)
                    {
                        
                        m_sDefaultApp = m_thirdPartyControl.Configuration.Name;
                        m_bGetDefault = false;
                    }
                    bRefresh = m_prefsManager.SetConfigItem(m_thirdPartyControl.Configuration);
                }
                else
                {
                    // An unnamed configuration is not stored, but the remaining apply steps still
                    // run.
                    MessageBox.Show(SOLBENIAPlugIn.RM.GetString("NameNotSpecifiedShort"), SOLBENIAPlugIn.RM.GetString("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
            }
           
            
          m_prefsManager.SaveConfigDictionary();
          m_solbeniaPreferences.ApplyChanges(this, new EventArgs());
          if (!bRefresh)
          {
              RefreshComboBox();
          }
         
          // Falls back when no stored item carries the default name. For example, a deleted
          // default "AppX" yields an item whose Name differs, so the built-in entry becomes the
          // default.
          if (!m_prefsManager.GetConfigItem(m_sDefaultApp).Name.Equals(m_sDefaultApp))
          {
              m_sDefaultApp = "Ground Force Tracker";
          }


          AppConfig.SetStringVal("DefaultSAAppName", m_sDefaultApp);

          // Old SPR and SOLBENIA destinations are removed first so the routing holds only one
          // destination for the current default.
          m_routerManager.RemoveDestinations("SPR");
          m_routerManager.RemoveDestinations("SOLBENIA");

          // Empty address and zero ports. It is the first argument to AddDestination in both
          // branches.
          RouterConfigItem SPRConfigItem = new RouterConfigItem();
          SPRConfigItem.Name = "SPR";
          SPRConfigItem.Ident = "SPR";
          SPRConfigItem.IpAddress = String.Empty;
          SPRConfigItem.ReceivePort = 0;
          SPRConfigItem.TransmitPort = 0;

          // The built-in default routes to loopback, with ports read from AppConfig that fall back
          // to 11100 for receive and 11000 for send. Any other default takes its settings from the
          // stored third-party item.
          if (m_sDefaultApp.Equals("Ground Force Tracker"))
          {
              RouterConfigItem SOLBENIAConfigItem = new RouterConfigItem();
              SOLBENIAConfigItem.Name = "Ground Force Tracker";
              SOLBENIAConfigItem.Ident = "SOLBENIA";
              SOLBENIAConfigItem.IpAddress = RouterManager.LOOP_BACK_IP_ADDRESS_STRING;
              SOLBENIAConfigItem.ReceivePort = AppConfig.GetIntegerVal("SOLBENIA_RECEIVE_PORT", 11100);
              SOLBENIAConfigItem.TransmitPort = AppConfig.GetIntegerVal("SOLBENIA_SEND_PORT", 11000);

              m_routerManager.AddDestination(SPRConfigItem, SOLBENIAConfigItem);
          }
          else
          {
              m_routerManager.AddDestination(SPRConfigItem, new RouterConfigItem(m_prefsManager.GetConfigItem(m_sDefaultApp)));
          }

          m_routerManager.SaveRouterSettings();

        }

        
        /// <summary>
        /// The built-in entry cannot be removed. If the removed entry was the default, the default
        /// moves to item 0, the built-in one. The dirty callback fires even when nothing was
        /// removed.
        /// </summary>
        private void m_DeleteAppButton_Click_1(object sender, System.EventArgs e)
        {
            if (!m_cbAppCombo.Text.Equals("Ground Force Tracker"))
            {
                if (m_cbDefaultSAApp.Checked)
                {
                    m_sDefaultApp = m_cbAppCombo.Items[0].ToString();
                }
                m_prefsManager.RemoveConfigItem(m_cbAppCombo.Text);
                RefreshComboBox();
            }
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        /// <summary>
        /// Unticking leaves m_sDefaultApp unchanged. Ticking while "New..." is selected only sets
        /// m_bGetDefault, and the name is picked up at the next store.
        /// </summary>
        private void m_cbDefaultSAApp_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_cbDefaultSAApp.Checked)
            {
                if (!m_cbAppCombo.Text.Equals(NEW_ENTRY))
                {
                    m_sDefaultApp = m_cbAppCombo.Text;
                }
                else
                {
                    m_bGetDefault = true;
                }
            }
            if (m_eDirtyCallBack != null)
            {
                m_eDirtyCallBack(sender, e);
            }
        }

        /// <summary>
        /// Positions and texts come from the resource file. This method also wires the checkbox,
        /// button and combo box events to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesControl));
            this.m_pPrefs = new System.Windows.Forms.Panel();
            this.m_cbDefaultSAApp = new System.Windows.Forms.CheckBox();
            this.m_saAppLabel = new System.Windows.Forms.Label();
            this.m_bDeleteAppButton = new System.Windows.Forms.Button();
            this.m_cbAppCombo = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // m_pPrefs
            // 
            resources.ApplyResources(this.m_pPrefs, "m_pPrefs");
            this.m_pPrefs.Name = "m_pPrefs";
            // 
            // m_cbDefaultSAApp
            // 
            resources.ApplyResources(this.m_cbDefaultSAApp, "m_cbDefaultSAApp");
            this.m_cbDefaultSAApp.Name = "m_cbDefaultSAApp";
            this.m_cbDefaultSAApp.CheckStateChanged += new System.EventHandler(this.m_cbDefaultSAApp_CheckStateChanged);
            // 
            // m_saAppLabel
            // 
            resources.ApplyResources(this.m_saAppLabel, "m_saAppLabel");
            this.m_saAppLabel.Name = "m_saAppLabel";
            // 
            // m_bDeleteAppButton
            // 
            resources.ApplyResources(this.m_bDeleteAppButton, "m_bDeleteAppButton");
            this.m_bDeleteAppButton.Name = "m_bDeleteAppButton";
            this.m_bDeleteAppButton.Click += new System.EventHandler(this.m_DeleteAppButton_Click_1);
            // 
            // m_cbAppCombo
            // 
            this.m_cbAppCombo.Items.AddRange(new object[] {
            resources.GetString("m_cbAppCombo.Items"),
            resources.GetString("m_cbAppCombo.Items1")});
            resources.ApplyResources(this.m_cbAppCombo, "m_cbAppCombo");
            this.m_cbAppCombo.Name = "m_cbAppCombo";
            this.m_cbAppCombo.SelectedIndexChanged += new System.EventHandler(this.m_SAAppCombo_SelectedIndexChanged);
            // 
            // PreferencesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.m_cbDefaultSAApp);
            this.Controls.Add(this.m_saAppLabel);
            this.Controls.Add(this.m_bDeleteAppButton);
            this.Controls.Add(this.m_cbAppCombo);
            this.Controls.Add(this.m_pPrefs);
            this.Name = "PreferencesControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
