using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Firmware;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Content window that shows the tool, schema and firmware versions and the connected radio's
    /// net, battery and mission-memory status. The first status read is deferred to a one-shot
    /// timer so the constructor returns before any radio traffic.
    /// </summary>
    public class StatusScreen : ContentWindowItem
    {
        EventHandler<RadioListUpdateEventArgs> radioListHandler = null;
        RadioManager radioManager = RadioManager.GetInstance();
        /// <summary>
        /// Stays false until the first update finishes, so the window cannot be removed while a
        /// status read is under way.
        /// </summary>
        bool okToRemove = false;
        /// <summary>
        /// The refresh button's Click handler is attached on the refresh panel's first paint, so a
        /// click cannot start an update before the screen is shown.
        /// </summary>
        bool firstPaint = true;

        private System.ComponentModel.IContainer components = null;
        private Label titleLabel;
        private Button refreshButton;
        private StatusPanel statusPanel;
        private Panel refreshPanel;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Constructor
        /// </summary>
        public StatusScreen()
        {
            InitializeComponent();

            // Set the text on the title label
            UpdateSoftwareInformation();

            // Disable the refresh button
            refreshButton.Enabled = false;

            // Monitor radio changes from the RadioManager
            radioListHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
            // This subscription must be removed in Dispose, or the manager keeps the screen alive
            // and keeps calling into a disposed control.
            radioManager.ListUpdate += radioListHandler;

            // Start the timer
            timer1.Enabled = true;

            // Set up the refresh button event
            refreshPanel.Paint += new PaintEventHandler(refreshPanel_Paint);
        }


        /// <summary>
        /// Sets the help page to status screen
        /// </summary>
        public override HelpManager.HelpPages HelpPage
        {
            get { return HelpManager.HelpPages.StatusScreenHelpPage; }
        }

        /// <summary>
        /// Update the software revision information
        /// </summary>
        private void UpdateSoftwareInformation()
        {
            // Built only to read the firmware version for the title. The version is read once
            // here, so later firmware changes do not appear until the screen is recreated.
            FirmwareUpdater fwu = new FirmwareUpdater(null, null);

            // Get OPC Radio firmware version
            fwu.LoadRadioFirmware();
            FirmwareInfo fwi = fwu.RadioFirmwareInfo;
            String fwString = fwi.Version;

            // Update the title label
            String titleString = Resources.StatusScreenSUSVersionText2 + ApplicationHelper.SoftwareVersion + ", \n" +
                Resources.StatusScreenSchemaVersionText + ApplicationHelper.SchemaVersion + ", " + Resources.StatusScreenFWVersion + "v" + fwString;

            // Appends to the designer text. Calling this a second time would repeat the version
            // suffix.
            titleLabel.Text += " - " + titleString;
        }

        /// <summary>
        /// Updates Screen
        /// </summary>
        private void UpdateScreen()
        {
            // Cleared for the whole read, because the radio calls below block the UI thread and
            // the window must not be removed part way.
            okToRemove = false;
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // With no valid radio, the panel is replaced by a blank one instead of keeping stale
            // readings.
            if (radioManager.RadiosValid)
            {
                RequestAndDisplayStatusReports();
            }
            else
            {
                ClearScreen();
            }

            Cursor.Current = Cursors.Default;
            Cursor.Show();
            okToRemove = true;
        }

        /// <summary>
        /// Clears the screen to a blank state
        /// </summary>
        private void ClearScreen()
        {
            // Disable the refresh button
            refreshButton.Enabled = false;

            // A new, empty panel is swapped in rather than clearing fields on the old one.
            RefreshStatusPanel(new StatusPanel());            
        }

        /// <summary>
        /// Request and display the updated status reports
        /// </summary>
        private void RequestAndDisplayStatusReports()
        {
            DisplayRadioStatus(radioManager.CurrentRadio);

            // Enable the refresh button
            refreshButton.Enabled = true;
        }

        /// <summary>
        /// Display the argument to the status panel
        /// </summary>
        private void DisplayRadioStatus(SPRRadio radio)
        {          
            // The panel is filled off-screen and swapped in at the end. If a report fails, the
            // reports read before the failure still show and the rest stay blank.
            StatusPanel newPanel = new StatusPanel();

            // Validate
            if (radio.Connected && radio.Authenticated)
            {
                // Reports are read in order net, battery, mission memory. A RadioException stops
                // the remaining requests but is only logged, so the screen still refreshes.
                try
                {
                    // Request and Parse the net status report
                    XmlNode NetNode = radio.Status(StatusRequestType.StatusRequestNet);
                    NetChangeStatusResponse response = new NetChangeStatusResponse(NetNode);

                    // Update the status panel
                    newPanel.UpdateNetStatus(response);

                    // Request and Parse the battery status report
                    XmlNode BatteryNode = radio.Status(StatusRequestType.StatusRequestBattery);
                    BatteryStatusResponse response2 = new BatteryStatusResponse(BatteryNode);

                    // Update the status panel
                    newPanel.UpdateBatteryStatus(response2);

                    // Request and Parse the mission status report
                    XmlNode MissionNode = radio.Status(StatusRequestType.StatusRequestMissionMemory);
                    MissionStatusResponse missionResponse = new MissionStatusResponse(MissionNode);

                    // Update the status panel
                    newPanel.UpdateMissionStatus(missionResponse); 
                }
                catch (RadioException e)
                {
                    Logger.Log(LogLevel.LogLevelRadio, "** DisplayRadioStatus - Radio " + e.Message);
                }
            }
            else
            {
                // A radio that is not both connected and authenticated gets an empty panel. The
                // two flags are logged to show which check failed.
                Logger.Log(LogLevel.LogLevelRadio, "** DisplayRadioStatus: " + radio.Connected + " " + radio.Authenticated);
            }

            RefreshStatusPanel(newPanel);
        }

        /// <summary>
        /// Remove the old Status Panel; Display the new panel
        /// </summary>
        /// <param name="newPanel">The new StatusPanel to display</param>
        private void RefreshStatusPanel(StatusPanel newPanel)
        {
            // Layout is suspended so that removing the old panel and docking the new one cause a
            // single relayout. The old panel is removed and then disposed here.
            this.SuspendLayout();
            this.Controls.Remove(statusPanel);
            statusPanel.Dispose();
            statusPanel = newPanel;
            statusPanel.AutoScroll = true;
            statusPanel.Dock = DockStyle.Fill;
            this.Controls.Add(statusPanel);
            // Brought to front so the Fill-docked panel takes the space left after the docked
            // title and refresh panels.
            statusPanel.BringToFront();
            this.ResumeLayout(true);
        }
        
        /// <summary>
        /// Refresh Panel Paint Handler
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the paint event arguments</param>
        private void refreshPanel_Paint(object sender, PaintEventArgs e)
        {
            // Runs only once, so the Click handler is not added again on every repaint.
            if (firstPaint)
            {
                firstPaint = false;

                // Set up the refresh button event
                this.refreshButton.Click += new EventHandler(this.RefreshButtonClick);
            }
        }

        /// <summary>
        /// Refresh Panel Resize Handler
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param>
        private void RefreshPanelResize(object sender, EventArgs e)
        {
            // Keeps the button centred. For example, a 400 px wide panel and an 80 px button give
            // x = 200 - 40 = 160.
            refreshButton.Location = new Point((refreshPanel.Width / 2) - (refreshButton.Width / 2), 
                                               (refreshPanel.Height / 2) - (refreshButton.Height / 2));
        }

        /// <summary>
        /// Radio Manager List Update Event Handler
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // List updates can come from a non-UI thread. The call is re-posted to the UI thread
            // through the same handler.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(radioListHandler, new object[] { sender, e });
            }
            else
            {
                UpdateScreen();
            }
        }

        /// <summary>
        /// Refresh Button Click Event Handler
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param>		
        private void RefreshButtonClick(object sender, EventArgs e)
        {
            // Disabled during the update to block re-entrant clicks. It is re-enabled afterwards,
            // even when UpdateScreen's ClearScreen had disabled it because no radio was valid.
            refreshButton.Enabled = false;
            UpdateScreen();
            refreshButton.Enabled = true;
        }

        /// <summary>
        /// method to check if it is ok to remove content window
        /// </summary>
        /// <returns>true if the screen is not updating</returns>
        public override bool OKToRemoveItem()
        {
            // Stays false from construction until the first timer-driven update completes.
            return okToRemove;
        }

        /// <summary>
        /// Tick Event Handler
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the event arguments</param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // One-shot timer: disabled first so the 10 ms tick cannot fire again while the
            // blocking update runs.
            timer1.Enabled = false;
            UpdateScreen();
        }

        /// <summary>
        /// Dispose Event Call to Clean Up the Window
        /// </summary>
        /// <param name="disposing">this flag indicates whether to call the base class to dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Stop monitoring the radio list updates
            radioManager.ListUpdate -= radioListHandler;
            
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusScreen));
            this.titleLabel = new Label();
            this.refreshButton = new Button();
            this.refreshPanel = new Panel();
            this.statusPanel = new StatusPanel();
            this.timer1 = new System.Windows.Forms.Timer();
            this.refreshPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // refreshButton
            // 
            resources.ApplyResources(this.refreshButton, "refreshButton");
            this.refreshButton.Name = "refreshButton";
            // 
            // refreshPanel
            // 
            this.refreshPanel.Controls.Add(this.refreshButton);
            resources.ApplyResources(this.refreshPanel, "refreshPanel");
            this.refreshPanel.Name = "refreshPanel";
            this.refreshPanel.Resize += new EventHandler(this.RefreshPanelResize);
            // 
            // statusPanel
            // 
            resources.ApplyResources(this.statusPanel, "statusPanel");
            this.statusPanel.Name = "statusPanel";
            // 
            // timer1
            // 
            this.timer1.Interval = 10;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // StatusScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.statusPanel);
            this.Controls.Add(this.refreshPanel);
            this.Controls.Add(this.titleLabel);
            this.Name = "StatusScreen";
            resources.ApplyResources(this, "$this");
            this.refreshPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
