/*
 * Lists the firmware images found on the host and lets the user send one to the radio. The
 * constructor fills the list under the shared host-firmware lock, warns when nothing usable is
 * there, and subscribes to radio-list and firmware-query events on two singletons. Dispose removes
 * both handlers and clears the static active flag. Both event handlers move onto the UI thread
 * with BeginInvoke before touching controls. The update button's state is worked out from one row
 * index by EnableUpdateButton, which also uses that index into HostFirmwareInfo, so list rows must
 * stay in the same order as that collection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using TorteMex.SUS.Display.Properties;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Firmware;
using TorteMex.SUS.UserHelp;

namespace TorteMex.SUS.Display
{	
	/// <summary>
	/// Encapsulates the "Update Firmware" form
	/// </summary>
	public class UpdateFirmwareScreen : ContentWindowItem
	{
		// Message separator
        private const string ErrorMessageSeparator = "\n";
		private RadioManager radioMgr = RadioManager.GetInstance();
		private FirmwareDisplay firmwareDisplay = FirmwareDisplay.GetInstance();

        /// <summary>
        /// Static, so it is shared by every instance: the constructor sets it to true and Dispose
        /// sets it to false.
        /// </summary>
        public static bool UpdateFirmwareScreenActive = false;        
        
        /// <summary>
        /// Both handlers are kept in fields so that Dispose can remove the same delegate instances
        /// it added.
        /// </summary>
        EventHandler<RadioListUpdateEventArgs> radioListHandler;
        EventHandler radioVersionQueryCompleteHandler;
        /// <summary>
        /// Designer label text saved before a version is appended, so the label can be rebuilt
        /// after each radio firmware query.
        /// </summary>
        string originalFirmwareVersionLabel;
        string originalSchemaVersionLabel;

		#region Design Controls

		// Required designer variable
		private System.ComponentModel.IContainer components = null;
        private Label titleLabel;
        private Label selectionLabel;
        private Button updateButton;
        private Panel updateButtonPanel;
        private Panel mainPanel;
        /// <summary>
        /// Columns are file name, version and timestamp, and each row's Tag holds its FirmwareInfo.
        /// </summary>
        private System.Windows.Forms.ListView fwList;
        private System.Windows.Forms.ColumnHeader chFile;
        private System.Windows.Forms.ColumnHeader chVersion;
        private System.Windows.Forms.ColumnHeader chDate;
        private Label currentVersionLabel;
        private Label currentSchemaLabel;

		#endregion

		#region Constructor

		public UpdateFirmwareScreen()
		{
			InitializeComponent();
            
            LoadHostFirmware();

            HostFirmwareMessage();

			// Runs after LoadHostFirmware, so a radio list that is not valid turns the button off
			// even if a row was found to be upgradable.
			RadioListUpdate( radioMgr.ListValidity );

            radioListHandler =
               new EventHandler<RadioListUpdateEventArgs>(
                   RadioListUpdateHandler);

            radioMgr.ListUpdate += radioListHandler;

            originalFirmwareVersionLabel = currentVersionLabel.Text;
            // Appends the radio's reported version to the designer text saved on the line above.
            currentVersionLabel.Text += firmwareDisplay.FirmwareUpdater.RadioFirmwareInfo.Version;

            originalSchemaVersionLabel = currentSchemaLabel.Text;
            currentSchemaLabel.Text += ApplicationHelper.SchemaVersion;

            radioVersionQueryCompleteHandler = new EventHandler(
                RadioFirmwareQueryCompleteHandler);
            firmwareDisplay.FirmwareUpdater.RadioFirmwareQueryComplete +=
                radioVersionQueryCompleteHandler;

            UpdateFirmwareScreenActive = true;
        }

		#endregion

		#region Methods

        /// <summary>
        /// Loads all updateable firmware into the current menu
        /// </summary>
        private void LoadHostFirmware()
        {
            // Disabling and clearing first lets a reload after a firmware query start from an
            // empty list rather than adding duplicate rows.
            updateButton.Enabled = false;
            fwList.Items.Clear();

            ListViewItem lvi;

            lock (firmwareDisplay.HostFirmwareLock)
            {
                firmwareDisplay.LoadHostFirmware();

                if (firmwareDisplay.HostFirmwareInfo.Count > 0)
                {
                    // Sort firmware in descending order.
                    firmwareDisplay.HostFirmwareInfo.Sort();

                    // Rows are added in the sorted collection's order, so row i and
                    // HostFirmwareInfo[i] describe the same image.
                    foreach (FirmwareInfo fw in firmwareDisplay.HostFirmwareInfo)
                    {
                        lvi = new ListViewItem();
                        lvi.Text = Path.GetFileNameWithoutExtension(fw.FilePath);
                        lvi.SubItems.Add(fw.Version);
                        lvi.SubItems.Add(fw.TimeStamp.ToShortDateString()+' '+
                                            fw.TimeStamp.ToShortTimeString());
                        // UpdateButtonClick reads this Tag to get the image to flash.
                        lvi.Tag = fw;
                        fwList.Items.Add(lvi);
                    }
                }
            }
            // Picks the last row, so with three rows index 2 is selected; an empty list passes -1,
            // which leaves the button disabled.
            EnableUpdateButton(fwList.Items.Count - 1);
        }

        /// <summary>
        /// Produce a message to user about the validity of host Firmware
        /// </summary>
        private void HostFirmwareMessage()
        {
            // Both warnings add the firmware path after a newline, and both mark the window as not
            // valid: one when no images are found, one when HasDifferentVersion reports none.
            if (firmwareDisplay.HostFirmwareInfo.Count > 0)
            {
                if (!firmwareDisplay.HasDifferentVersion())
                {
                    MessageBox.Show(Resources.UpdateFirmwareScreenNoNewFirmwareMessage + ErrorMessageSeparator + firmwareDisplay.FirmwarePath,
                                    Resources.UpdateFirmwareScreenNoNewFirmwareCaption);

                    validContentWindow = false;
                }
            }
            else
            {
                MessageBox.Show(Resources.UpdateFirmwareScreenNoFirmwareMessage + ErrorMessageSeparator + firmwareDisplay.FirmwarePath,
                                Resources.UpdateFirmwareScreenNoFirmwareCaption);

                validContentWindow = false;
            }
        }

		#endregion

        public override HelpManager.HelpPages HelpPage
        {
            get { return HelpManager.HelpPages.UpdateFirmwareScreen; }
        }

        private void RadioFirmwareQueryCompleteHandler(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(
                                    RadioFirmwareQueryCompleteHandler), new Object[] { sender, e });
            }
            else
            {
                // Update the current firmware version label to the new radio firmware version.
                currentVersionLabel.Text = originalFirmwareVersionLabel;
                // The label is reset to the saved text first; otherwise each query would append
                // another version to the previous one.
                currentVersionLabel.Text += firmwareDisplay.FirmwareUpdater.RadioFirmwareInfo.Version;

                // We may have upgraded the firmware so we need to reload the listbox of available firmware.
                LoadHostFirmware();
            }
        }

        private void RadioListUpdateHandler(object sender, RadioListUpdateEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<RadioListUpdateEventArgs>
                                    (RadioListUpdateHandler), new Object[] { sender, e });
            }
            else
            {
                RadioListUpdate(e.Validity);
            }
        }

        /// <summary>
        /// Checks the listview item to determine that one radio has been selected
        /// for update. Once item is validated for update, the user is warned that 
        /// update will occur on the Primary Radio.	
        /// </summary>
        private void UpdateButtonClick(object sender, EventArgs e)
        {
            // Ensure at least one radio exists
            if (!radioMgr.RadiosValid)
            {
                MessageBox.Show(Resources.UpdateFirmwareScreenNoRadioMessage,
                                Resources.UpdateFirmwareScreenNoRadioCaption);
            }
            // Ensure only one item has been selected
            else if (fwList.SelectedIndices.Count != 1)
            {
                MessageBox.Show(Resources.UpdateFirmwareScreenSingleSelectionMessage,
                                Resources.UpdateFirmwareScreenSingleSelectionCaption);
            }
            // Update the selected firmware
            else
            {
                // The update runs on the UI thread, so the wait cursor stays up and the button
                // stays disabled until PerformUpdate returns.
                Cursor.Current = Cursors.WaitCursor;
                updateButton.Enabled = false;
                FirmwareInfo firmwareInfo = (FirmwareInfo)fwList.Items[fwList.SelectedIndices[0]].Tag;
                firmwareDisplay.FirmwareUpdater.PerformUpdate(firmwareInfo);
                Cursor.Current = Cursors.Default;
                // Checks again whether the same row may be flashed, since the radio's version may
                // now differ.
                EnableUpdateButton(fwList.SelectedIndices[0]);
            }
        }

        private void UpdateButtonPanelResize(object sender, EventArgs e)
        {
            // Make the button and border around it (which make it look as though it is beveled inward) resize with the panel
            updateButton.Location = new Point(5, 5);
            // Keeps a 5-pixel border on every side: a 100 by 40 panel gives a 90 by 30 button at
            // (5, 5).
            updateButton.Size = new Size(updateButtonPanel.Width - 10, updateButtonPanel.Height - 10);
        }

        private void fwList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ListView.SelectedIndexCollection selectedItems = fwList.SelectedIndices;
                if (selectedItems.Count > 0)
                {
                    // Several selected rows disable the button, while no selection leaves it as it
                    // was.
                    if (fwList.SelectedIndices.Count > 1)
                    {
                        updateButton.Enabled = false;
                    }
                    else if (selectedItems[0] > -1)
                    {
                        updateButton.Enabled = firmwareDisplay.FirmwareUpdater.IsFirmwareUpgradeAllowed(firmwareDisplay.HostFirmwareInfo[selectedItems[0]]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the upgrade check is logged at FORCE level and the button
                // keeps its previous state.
                Logger.Log(LogLevel.FORCE, "UpdateFirmwareScreen: Message - " + ex.Message);
                Logger.Log(LogLevel.FORCE, "UpdateFirmwareScreen: Stack - " + ex.StackTrace);
            }
        }

        private void RadioListUpdate(RadioListValidity rlv)
        {
            if (rlv == RadioListValidity.VALID)
            {
                // A valid radio list re-checks the last row, the same default that
                // LoadHostFirmware uses.
                EnableUpdateButton(fwList.Items.Count - 1);
            }
            else
            {
                updateButton.Enabled = false;
            }
        }

        private void EnableUpdateButton(int selectedItemNumber)
        {
            try
            {
                if (fwList.SelectedIndices.Count > 1)
                {
                    updateButton.Enabled = false;
                }
                else if (selectedItemNumber >= 0)
                {
                    updateButton.Enabled = firmwareDisplay.FirmwareUpdater.IsFirmwareUpgradeAllowed(firmwareDisplay.HostFirmwareInfo[selectedItemNumber]);

                    // Selecting the row raises SelectedIndexChanged, which works out the same
                    // enabled state again for that row.
                    if (!fwList.Items[selectedItemNumber].Selected)
                    {
                        fwList.Items[selectedItemNumber].Selected = true;
                    }
                }
                else
                {
                    updateButton.Enabled = false;
                }
            }
            catch (Exception)
            {
                // If the check throws, the row is left unselected.
                fwList.Items[selectedItemNumber].Selected = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Both publishers are singletons that outlive this screen, so the handlers are removed
            // here; otherwise they would keep the disposed screen referenced and still run on it.
            radioMgr.ListUpdate -= radioListHandler;
            firmwareDisplay.FirmwareUpdater.RadioFirmwareQueryComplete -= radioVersionQueryCompleteHandler;
            UpdateFirmwareScreenActive = false;
            base.Dispose(disposing);
        }

        #region Designer generated Code

        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                    typeof(UpdateFirmwareScreen));
            this.titleLabel = new System.Windows.Forms.Label();
            this.selectionLabel = new System.Windows.Forms.Label();
            this.updateButton = new System.Windows.Forms.Button();
            this.updateButtonPanel = new System.Windows.Forms.Panel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.fwList = new System.Windows.Forms.ListView();
            this.chFile = new System.Windows.Forms.ColumnHeader();
            this.chVersion = new System.Windows.Forms.ColumnHeader();
            this.chDate = new System.Windows.Forms.ColumnHeader();
            this.currentSchemaLabel = new System.Windows.Forms.Label();
            this.currentVersionLabel = new System.Windows.Forms.Label();
            this.updateButtonPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // selectionLabel
            // 
            resources.ApplyResources(this.selectionLabel, "selectionLabel");
            this.selectionLabel.Name = "selectionLabel";
            // 
            // updateButton
            // 
            resources.ApplyResources(this.updateButton, "updateButton");
            this.updateButton.Name = "updateButton";
            this.updateButton.Click += new System.EventHandler(this.UpdateButtonClick);
            // 
            // updateButtonPanel
            // 
            this.updateButtonPanel.Controls.Add(this.updateButton);
            resources.ApplyResources(this.updateButtonPanel, "updateButtonPanel");
            this.updateButtonPanel.Name = "updateButtonPanel";
            this.updateButtonPanel.Resize += new System.EventHandler(this.UpdateButtonPanelResize);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.fwList);
            this.mainPanel.Controls.Add(this.selectionLabel);
            this.mainPanel.Controls.Add(this.currentSchemaLabel);
            this.mainPanel.Controls.Add(this.currentVersionLabel);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // fwList
            // 
            this.fwList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chFile,
            this.chVersion,
            this.chDate});
            resources.ApplyResources(this.fwList, "fwList");
            this.fwList.FullRowSelect = true;
            this.fwList.Name = "fwList";
            this.fwList.View = System.Windows.Forms.View.Details;
            this.fwList.SelectedIndexChanged += new System.EventHandler(this.fwList_SelectedIndexChanged);
            // 
            // chFile
            // 
            resources.ApplyResources(this.chFile, "chFile");
            // 
            // chVersion
            // 
            resources.ApplyResources(this.chVersion, "chVersion");
            // 
            // chDate
            // 
            resources.ApplyResources(this.chDate, "chDate");
            // 
            // currentSchemaLabel
            // 
            resources.ApplyResources(this.currentSchemaLabel, "currentSchemaLabel");
            this.currentSchemaLabel.Name = "currentSchemaLabel";
            // 
            // currentVersionLabel
            // 
            resources.ApplyResources(this.currentVersionLabel, "currentVersionLabel");
            this.currentVersionLabel.Name = "currentVersionLabel";
            // 
            // UpdateFirmwareScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.updateButtonPanel);
            this.Controls.Add(this.titleLabel);
            this.Name = "UpdateFirmwareScreen";
            resources.ApplyResources(this, "$this");
            this.updateButtonPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion
	}
}
