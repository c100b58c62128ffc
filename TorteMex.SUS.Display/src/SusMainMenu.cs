using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Main menu for the SUS application
    /// </summary>
    public class SusMainMenu : SelectionMenu
    {
        /// <summary>
        /// Both managers are obtained through GetInstance, so this menu shares them with the rest
        /// of the application.
        /// </summary>
        private RadioManager radioManager = RadioManager.GetInstance();
        private ConfigurationManager configMgr = ConfigurationManager.GetInstance();
        private EventHandler<RadioListUpdateEventArgs> radioListHandler = null;
        private MenuButton toolsButton;
        private MenuButton statusButton;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public SusMainMenu()
        {
            InitializeComponent();

            // Load the plug-in selections
            LoadPlugInSelections();

            // Load the default selections
            LoadDefaultSelections();

            // Refresh the list
            RefreshDefaultSelections();

            // Register for update events
            configMgr.PreferencesModified += new EventHandler<PreferencesModifiedEventArgs>(PreferencesModifiedHandler);
            // The handler is kept in a field so the same delegate can be unsubscribed in Dispose
            // and re-posted through BeginInvoke.
            radioListHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
            radioManager.ListUpdate += radioListHandler;
        }

        /// <summary>
        /// Sets the help page to the main menu page
        /// </summary>
        public override HelpManager.HelpPages HelpPage
        {
            get
            {
                return HelpManager.HelpPages.SusMainMenuHelpPage;
            }
        }

        #region Private Methods

        /// <summary>
        /// Refreshes the plug-in selections based on the active modules
        /// </summary>
        private void RefreshPlugInSelections()
        {
            foreach (Control ctrl in this.Controls)
            {
                // Only plug-in module buttons are refreshed. The tools and status MenuButtons are
                // skipped.
                if (!(ctrl is ModuleButton))
                    continue;

                ModuleButton btn = (ModuleButton)ctrl;
                // If no active module is reported for this application type, the button falls back
                // to its default appearance.
                if (!btn.RefreshModule(configMgr.GetActiveModule(btn.AppType)))
                    btn.RefreshDefault(btn.AppType);
            }
        }

        /// <summary>
        /// Refreshes (Enable/Diable) the user selections based on the radio connection status
        /// </summary>
        private void RefreshDefaultSelections()
        {
            // Both branches enable the tools and status buttons, so they stay available whether or
            // not a radio is valid.
            if (radioManager.RadiosValid)
            {
                toolsButton.Enabled = true;
                statusButton.Enabled = true;
            }
            else
            {
                toolsButton.Enabled = true;
                statusButton.Enabled = true;
            }
        }

        /// <summary>
        /// Loads the default selections
        /// </summary>
        private void LoadDefaultSelections()
        {
            toolsButton = new MenuButton();
            toolsButton.DisplayText = Resources.ToolsButtonDisplayText;
            toolsButton.Image = Resources.ToolsImage;
            toolsButton.Navigate += new EventHandler(ToolsButtonNavigate);
            this.Controls.Add(toolsButton);

            statusButton = new MenuButton();
            statusButton.DisplayText = Resources.StatusButtonDisplayText;
            statusButton.Image = Resources.StatusImage;
            statusButton.Navigate += new EventHandler(StatusButtonNavigate);
            this.Controls.Add(statusButton);
			
            // Controls[0] is the first plug-in button, because LoadPlugInSelections runs before
            // this method. If no plug-in buttons were added, it would be the tools button.
            this.Controls[0].Focus();
            lastFocusedControl = this.Controls[0];
        }

        /// <summary>
        /// Loads the selcetions from the individual plugin dlls
        /// </summary>
        private void LoadPlugInSelections()
        {
            // Only these two application types get buttons. The order of this array sets their
            // order in Controls, ahead of tools and status.
            ApplicationType[] appTypes = new ApplicationType[] { ApplicationType.REMOTEACCESS, ApplicationType.WaveformInstaller };

            foreach (ApplicationType type in appTypes)
            {
                // Skips WaveformDesigner if it is ever added to the array above. It is not in the
                // array now, so this never skips anything.
                if (type == ApplicationType.WaveformDesigner)
                    continue;

                ModuleButton btn = new ModuleButton(type);
                btn.LoadControl += new EventHandler<LoadControlEventArgs>(LoadControlHandler);

                this.Controls.Add(btn);
            }

            RefreshPlugInSelections();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Radio List Update Event Handler
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // List updates may arrive off the UI thread. The handler re-posts itself through
            // BeginInvoke before touching controls.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(radioListHandler, new object[] { sender, e });
            }
            else
            {
                RefreshPlugInSelections();
                RefreshDefaultSelections();
            }
        }

        /// <summary>
        /// Load Control Event Handler
        /// </summary>
        /// <param name="sender">The sending Object</param>
        /// <param name="e">Event Args</param>
        private void LoadControlHandler(object sender, LoadControlEventArgs e)
        {
            FireLoadControlEvent(e.ControlToLoad);
        }

        /// <summary>
        /// Preferences Modified Handler
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param>
        private void PreferencesModifiedHandler(object sender, PreferencesModifiedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Same re-posting to the UI thread as for radio list updates.
                this.BeginInvoke(new EventHandler<PreferencesModifiedEventArgs>(PreferencesModifiedHandler),
                                 new object[] { sender, e });
            }
            else
            {
                // Only changes to the active modules affect the plug-in buttons. Other preference
                // changes are ignored.
                if (e.PreferenceType == PreferenceTypes.TypeActiveModules)
                    RefreshPlugInSelections();
            }
        }

        /// <summary>
        /// Click Service to launch the Tools menu
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param> 
        private void ToolsButtonNavigate(object sender, EventArgs e)
        {
            FireLoadItemEvent(new ToolsMenu());
        }

        /// <summary>
        /// Click Service to launch the Status Screen, AKA the Home Screen
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param>
        private void StatusButtonNavigate(object sender, EventArgs e)
        {
            // A new StatusScreen is created on every navigation. Its constructor starts the
            // one-shot timer, so the status is read again each time.
            FireLoadItemEvent(new StatusScreen());
        }

        /// <summary>
        /// method to check if it is ok to remove the component
        /// </summary>
        /// <returns>false</returns>
        public override bool OKToRemoveItem()
        {
            // The main menu always refuses removal.
            return false;
        }

        /// <summary>
        /// Shuts Down the Main Menu
        /// </summary>
        /// <param name="disposing">true if disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The PreferencesModified subscription is not removed here, only the radio list one.
            radioManager.ListUpdate -= radioListHandler;
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SusMainMenu));
            this.SuspendLayout();
            // 
            // SusMainMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "SusMainMenu";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        #endregion
    }
}
