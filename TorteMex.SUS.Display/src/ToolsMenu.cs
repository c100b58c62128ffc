using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.Display.Properties;
using TorteMex.SUS.Communication;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Radio;
using TorteMex.SUS.UserHelp;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Menu of radio service tools. Button enablement follows the attached radio's firmware version
    /// and type, and is recomputed whenever the radio manager reports a list change.
    /// </summary>
    public class ToolsMenu : SelectionMenu
    {
        private RadioManager radioManager = RadioManager.GetInstance();

        /// <summary>
        /// Kept in a field so Dispose can unsubscribe the same delegate instance; a new delegate
        /// would not detach the handler and the singleton manager would keep this menu alive.
        /// </summary>
        EventHandler<RadioListUpdateEventArgs> radioListHandler;

        #region Component Designer generated code

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        // Main UI Objects
        MenuButton testRadioButton;
        MenuButton fillButton;
        MenuButton preferencesButton;
        MenuButton updateSoundsButton;
        MenuButton updateSoftwareButton;

        #endregion

        #region Constructors

        public ToolsMenu()
        {
            InitializeComponent();
            
            // Create the main UI buttons
            LoadDefaultSelections();
            // Runs after LoadDefaultSelections, so the version rules here overwrite the PTR-based
            // enablement set there whenever the radio list is valid.
            RefreshDefaultSelections();

            radioListHandler =
               new EventHandler<RadioListUpdateEventArgs>(
                   RadioManagerListUpdate);
            // Subscribed last, after every button exists, because the handler touches all five
            // buttons.
            radioManager.ListUpdate += radioListHandler;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Returns the help page enum for the content window
        /// </summary>
        public override HelpManager.HelpPages HelpPage
        {
            get { return HelpManager.HelpPages.Tools_MenuScreen; }
        }

        #endregion


        #region Methods

        /// <summary>
        /// This method creates the buttons that appear in the Tools Menu
        /// </summary>
        private void LoadDefaultSelections()
        {
            // Create built-in test
            testRadioButton = new MenuButton();
            testRadioButton.DisplayText = Resources.BITButtonDisplayText;
            testRadioButton.Image = Resources.RadioTestImage;
            testRadioButton.Navigate += new EventHandler(BuiltInTestButtonNavigate);
            this.Controls.Add(testRadioButton);

            // Create fill frequencies button
            fillButton = new MenuButton();
            fillButton.DisplayText = Resources.RadioFillButtonDisplayText;
            fillButton.Image = Resources.RadioFillImage;
            fillButton.Navigate += new EventHandler(FillButtonNavigate);
            this.Controls.Add(fillButton);

            // Create preferences button
            preferencesButton = new MenuButton();
            preferencesButton.DisplayText = Resources.PreferencesButtonDisplayText;
            preferencesButton.Image = Resources.PreferencesImage;
            preferencesButton.Navigate += new EventHandler(PreferencesButtonNavigate);
            this.Controls.Add(preferencesButton);
            
            // Create update sounds button
            updateSoundsButton = new MenuButton();
            updateSoundsButton.DisplayText = Resources.UpdateSoundsButtonDisplayText;
            updateSoundsButton.Image = Resources.UpdateSoundsImage;
            updateSoundsButton.Navigate += new EventHandler(UpdateSoundsButtonNavigate);
            this.Controls.Add(updateSoundsButton);

            // Create update firmware button
            updateSoftwareButton = new MenuButton();
            updateSoftwareButton.DisplayText = Resources.UpdateSoftwareButtonDisplayText;
            updateSoftwareButton.Image = Resources.UpdateSoftwareImage;
            updateSoftwareButton.Navigate += new EventHandler(UpdateSoftwareButtonNavigate);
            this.Controls.Add(updateSoftwareButton);

            // Create privileged mode button
            MenuButton privilegedModeButton = new MenuButton();
            privilegedModeButton.DisplayText = Resources.PrivilegedModeButtonDisplayText;
            privilegedModeButton.Image = Resources.PrivilegedModeImage;
            privilegedModeButton.Navigate += new EventHandler(PrivilegedModeButtonNavigate);
            this.Controls.Add(privilegedModeButton);

            // Disable the PTR updater
            if (null != radioManager.CurrentRadio)
            {
                //if the preferences file is set to overrule this, let the user update.
                if (ConfigurationManager.GetInstance().
                    GetPreferenceBool(UserPreferences.EnableFirmwareStoredOnFlash))
                {
                    updateSoftwareButton.Enabled = true;
                }
                else
                {
                    // Without the preference override, PTR radios cannot open the firmware updater
                    // from this menu; other radio types can.
                    updateSoftwareButton.Enabled = (radioManager.CurrentRadio.RadioType != RadioType.PTR);
                }
            }

            // Set initial focus if it exists
            this.Controls[0].Focus();
            // Controls[0] is the built-in test button because it is added first; the focus target
            // depends on that insertion order.
            lastFocusedControl = this.Controls[0];
        }

        /// <summary>
        /// This method enables/disables the main screen buttons based on
        /// Dependency on the current Radio Firmware.
        /// </summary>
        private void RefreshDefaultSelections()
        {
            // With no valid radio list, the buttons keep whatever state LoadDefaultSelections or
            // an earlier refresh left them in.
            if (radioManager.RadiosValid == true)
            {
                if (null != radioManager.CurrentRadio)
                {
                    // A version such as "7.4.12" yields major 7 and minor 4; later parts are
                    // ignored.
                    string[] versionStrings =
						radioManager.CurrentRadio.FirmwareVersion.Split('.');

                    int majorVersion = 0;
                    int minorVersion = 0;

                    // Convert values in string to integer
                    try
                    {
                        // A version with no dot throws IndexOutOfRangeException at
                        // versionStrings[1], and a non-numeric part throws FormatException; both
                        // land in the catch below.
                        majorVersion = Int32.Parse(versionStrings[0]);
                        minorVersion = Int32.Parse(versionStrings[1]);
                    }
                    catch (Exception)
                    {
                        // An unreadable version disables every tool, including firmware update,
                        // regardless of the preference checked at load time.
                        testRadioButton.Enabled = false;
                        fillButton.Enabled = false;
                        preferencesButton.Enabled = false;
                        updateSoundsButton.Enabled = false;
                        updateSoftwareButton.Enabled = false;
                        return;
                    }

                    // The fill feature is only available for versions greater than 
                    // or equal to 7.4
                    if ((majorVersion < 7) || ((majorVersion == 7) && (minorVersion < 4)))
                    {
                        // Versions below 7.4 (for example 6.9 or 7.3) lose only the fill feature.
                        // This branch is tested before the PTR one, so a PTR radio below 7.4 keeps
                        // every other tool enabled, except that the firmware updater still follows
                        // the PTR rule and preference from LoadDefaultSelections.
                        testRadioButton.Enabled = true;
                        fillButton.Enabled = false;
                        preferencesButton.Enabled = true;
                        updateSoundsButton.Enabled = true;
                        updateSoftwareButton.Enabled = ConfigurationManager.GetInstance().
                            GetPreferenceBool(UserPreferences.EnableFirmwareStoredOnFlash) ||
                            (radioManager.CurrentRadio.RadioType != RadioType.PTR);
					}
					else if (radioManager.CurrentRadio.RadioType 
						== RadioType.PTR)
					{
						// A PTR radio at 7.4 or later has every tool disabled, except that the firmware
						// updater still follows the preference, as in LoadDefaultSelections.
						testRadioButton.Enabled = false;
						fillButton.Enabled = false;
						preferencesButton.Enabled = false;
                        updateSoundsButton.Enabled = false;
						updateSoftwareButton.Enabled = ConfigurationManager.GetInstance().
							GetPreferenceBool(UserPreferences.EnableFirmwareStoredOnFlash);
					}
					else
                    {
                        testRadioButton.Enabled = true;
                        fillButton.Enabled = true;
                        preferencesButton.Enabled = true;
                        updateSoundsButton.Enabled = true;
                        updateSoftwareButton.Enabled = true;                                        
                    }
                }
            }
        }

        /// <summary>
        /// Loads up the new content screens
        /// </summary>
        /// <param name="itemToLoad">
        /// Content window instance to switch to
        /// </param>
        void LoadContentWindow(ContentWindowItem itemToLoad)
        {
            FireLoadItemEvent(itemToLoad);
        }

        /// <summary>
        /// Callback when updates occur to the Radio Manager list.
        /// </summary>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // This function and the function it calls must be executed
            // using this.BeginInvoke or they may be executed by a thread
            // other than the main thread. This will result in an exception
            // when the function attempts to alter databinding to the UI controls.
            // The databinding updates must be created using the main thread.
            if (this.InvokeRequired)
            {
                // Re-posts the same call onto the UI thread with the original arguments;
                // BeginInvoke returns at once, so the refresh runs later and not on the raising
                // thread.
                this.BeginInvoke(new EventHandler<RadioListUpdateEventArgs>
                                    (RadioManagerListUpdate), new Object[] { sender, e });
            }
            else
            {
                RefreshDefaultSelections();
            }
        }

        /// <summary>
        /// No button in this menu is wired to this handler.
        /// </summary>
        private void PrivilegedModeButtonNavigate(object sender, EventArgs e)
        {
            LoadContentWindow(new PrivilegedModeScreen());
        }

        private void PreferencesButtonNavigate(object sender, EventArgs e)
        {
            LoadContentWindow(new PreferencesScreen());
        }

        private void UpdateSoundsButtonNavigate(object sender, EventArgs e)
        {
            LoadContentWindow(new UpdateSoundsScreen());
        }

        private void UpdateSoftwareButtonNavigate(object sender, EventArgs e)
        {
            LoadContentWindow(new UpdateFirmwareScreen());
        }

        private void FillButtonNavigate(object sender, EventArgs e)
        {
            LoadContentWindow(new RadioFillScreen());
        }

        private void BuiltInTestButtonNavigate(object sender, EventArgs e)
        {
            LoadContentWindow(new BitResultsScreen());
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
			
            // Unsubscribed even when disposing is false, so a finalizer path also detaches from
            // the singleton manager.
            radioManager.ListUpdate -= radioListHandler;
			
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Bounds = new System.Drawing.Rectangle(0, 0, 255, 299);
            this.ClientSize = new System.Drawing.Size(255, 299);
            this.Height = 299;
            this.Size = new System.Drawing.Size(255, 299);
            this.Width = 255;
            this.ResumeLayout(false);

        }
    }
}
