using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// Screen that converts a folder of sound files and sends them to the connected radios; it
	/// subscribes to the RadioManager list updates and unsubscribes in Dispose.
	/// </summary>
	public class UpdateSoundsScreen : ContentWindowItem
	{
		/// <summary>
		/// Size limit in bytes for one converted file; 20480 bytes is 20K, and anything larger is
		/// listed as too big rather than sent.
		/// </summary>
		private int MaxSoundFileSize = 20480;
		/// <summary>
		/// Only "\n" separates the lines of the problem report built for the message box.
		/// </summary>
		private string NewLine = "\n";
		private SoundManager soundManager;
		private RadioManager radioManager = RadioManager.GetInstance();
		private EventHandler<RadioListUpdateEventArgs> radioListHandler;
		private Label titleLabel;
		private Label directorySelectLabel;
		private Button updateButton;
		private FileExplorer fileExplorer;
		private Panel updateButtonPanel;
		private Panel mainPanel;
		private System.ComponentModel.IContainer components = null;

		// prevents the panel paint handler from firing more than once
		private bool firstPaint = true;
		// keeps track of any enabled RNDIS devices
		// so that they can be re-enabled if we temporarily disable them
		private List<string> enabledRndisDevices = new List<string>();

		/// <summary>
		/// Constructor for the UpdateSoundScreen
		/// </summary>
		public UpdateSoundsScreen()
		{
			// Initialize the components
			InitializeComponent();

			//  Update the screen so that it matches the most recent radio list validity
			UpdateScreen(this.radioManager.ListValidity);

			// Create the new RadioListUpdate object
			this.radioListHandler = RadioManagerListUpdate;

			// Attach the RadioListUpdate object to the radioManager's event
			this.radioManager.ListUpdate += this.radioListHandler;

			// Wire-up the paint event for the update panel
			this.updateButtonPanel.Paint += updateButtonPanel_Paint;

			// Set the InitialDirectory for the FileExplorer to the SUS location
			string startDirectory = ApplicationHelper.ApplicationPath + Path.DirectorySeparatorChar +
				ApplicationHelper.PromptsDirectory;
			this.fileExplorer.InitialDirectory = startDirectory;
		}

		void updateButtonPanel_Paint(object sender, PaintEventArgs e)
		{
			if (this.firstPaint)
			{
				this.firstPaint = false;
				// The click handler is attached on the first paint and never again, so one click
				// starts one update run.
				this.updateButton.Click += UpdateButtonClick;
			}
		}

		public override TorteMex.SUS.UserHelp.HelpManager.HelpPages HelpPage
		{
			get { return HelpManager.HelpPages.UpdateSoundsScreen; }
		}

		/// <summary>
		/// Event handler for when the radio list is updated
		/// </summary>
		/// <param name="sender">Object firing the event</param>
		/// <param name="e">List Update Event Arguments</param>
		private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
		{
			// List updates can arrive on another thread, so they are marshalled onto the UI thread
			// before the button state changes.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler<RadioListUpdateEventArgs>(this.RadioManagerListUpdate), new object[] { sender, e });
			}
			else
			{
				// if the radio update was successful, enable the update button otherwise disable it
				this.UpdateScreen(e.Validity);
			}
		}

		/// <summary>
		/// Event handler for when the update button is clicked
		/// </summary>
		/// <param name="sender">Object firing the event</param>
		/// <param name="e">Event Arguments</param>
		private void UpdateButtonClick(object sender, EventArgs e)
		{
			// Conversion and file reading run on the UI thread, so the wait cursor is shown until
			// they finish.
			Cursor.Current = Cursors.WaitCursor;

			// Create a new instance of the SoundManager
			soundManager = new SoundManager(this.fileExplorer.SelectedFolder);

			// convert all wave files in the selected directory
			soundManager.ConvertAllWaveFiles();

			// Stays false unless a transfer starts; when false, the temporary files are deleted at
			// the end of this handler.
			bool doTransfer = false;

			// Build a list of download items from each converted file
			List<IDownloadItem> downloadItemList = new List<IDownloadItem>();

			// List for any files that are over the maximum file size
			List<string> filesTooBigList = new List<string>();

			// List for any file read exceptions
			List<string> fileExceptionList = new List<string>();

			// iterate over each converted file and create the new download item
			// Until the bug is fixed, ignore any file that is bigger than 20K in size
			foreach (string outputFile in soundManager.ConvertedFiles)
			{
				// A failure on one file records only that file and lets the loop go on with the
				// rest.
				try
				{
					FileInfo fileInformation = new FileInfo(outputFile);
					// Get the size of the output file
					long outputFileSize = fileInformation.Length;

					// Until the bug is fixed, ignore any file that is bigger than 20K in size
					if (outputFileSize > this.MaxSoundFileSize)
					{
						// add this file to the list of files too big to transfer and go on to the next one
						filesTooBigList.Add(outputFile);
						// A file that is too big is not read, and it is not counted as a read
						// error.
						continue;
					}

					// read the converted file
					FileStream fileStream = new FileStream(outputFile, FileMode.Open, FileAccess.Read);
					BinaryReader fileReader = new BinaryReader(fileStream);
					// The cast to int holds because the size has already been checked to be at
					// most MaxSoundFileSize.
					byte[] fileBuffer = fileReader.ReadBytes((int)outputFileSize);
					fileReader.Close();
					fileStream.Close();

					// parse the type out of the file name
					string pattern = @"^(?<type>(\d+))\s+";
					// The type is the leading number before the first whitespace in the file name;
					// for example, "12 beep.wav" gives 12. A name with no such number, or a number
					// above 65535, makes Parse throw, and the file is listed as a read error.
					string outputFileType = Regex.Match(fileInformation.Name, pattern).Groups["type"].ToString();
					ushort soundType = UInt16.Parse(outputFileType);

					// create the new sound download item
					SoundsDownloadItem downloadItem = new SoundsDownloadItem(fileBuffer, soundType);
					downloadItemList.Add(downloadItem);
				}
				catch (Exception)
				{
					fileExceptionList.Add(outputFile);
				}
			}

			// turn off the hourglass
			Cursor.Current = Cursors.Default;

			// determine if we need to warn the user about any exceptions
			if ((soundManager.ConvertedFiles.Count + soundManager.SoundManagerExceptionList.Count) == 0)
			{
				// no files were selected for transfer
				MessageBox.Show(Resources.UpdateSoundsNoFilesMessage);
			}
			else
			{
				// create the DataDownloadScreen object, even if we don't plan to use it
				DataDownloadScreen dataDownloadScreen = new DataDownloadScreen(downloadItemList);

				// did we have any exceptions to warn the user about?
				if (fileExceptionList.Count + filesTooBigList.Count + soundManager.SoundManagerExceptionList.Count == 0)
				{
					// no exceptions, we can go directly to the transfer screen
					// disable any RNDIS interfaces
					this.DisableRndisDevices();

					// all done, transferring
					dataDownloadScreen.TransferComplete += DownloadScreenTransferComplete;
					// The download screen is loaded and TransferComplete is hooked before the
					// transfer starts; TransferComplete then deletes the temporary files.
					this.FireLoadItemEvent(dataDownloadScreen);
					doTransfer = true;
					// Devices are re-enabled only after this call returns.
					dataDownloadScreen.TransferItemsToRadio();

					// re-enable any RNDIS devices we disabled
					this.ReEnableRndisDevices();
				}
				else
				{
					// there were some exceptions, warn the user
					StringBuilder messageBuilder = new StringBuilder(Resources.UpdateSoundsErrorHeader);

					// if we have files that couldn't be read, show them
					if (fileExceptionList.Count > 0)
					{
						messageBuilder.Append(this.NewLine);
						messageBuilder.Append(this.NewLine);
						messageBuilder.Append(Resources.UpdateSoundsFileErrorMessage); // File error
						foreach(string file in fileExceptionList)
						{
							string readFile = file;
							messageBuilder.Append(this.NewLine);
							messageBuilder.Append(readFile);
						}
					}
					// if we have files that were too big, show them
					if (filesTooBigList.Count > 0)
					{
						messageBuilder.Append(this.NewLine);
						messageBuilder.Append(this.NewLine);
						messageBuilder.Append(Resources.UpdateSoundsFileTooLargeMessage); // File too large
						foreach(string file in filesTooBigList)
						{
							string bigFile = file;
							messageBuilder.Append(this.NewLine);
							messageBuilder.Append(bigFile);
						}
					}
					// if we have files that couldn't be converted, show them
					if (soundManager.SoundManagerExceptionList.Count > 0)
					{
						messageBuilder.Append(this.NewLine);
						messageBuilder.Append(this.NewLine);
						messageBuilder.Append(Resources.UpdateSoundsConversionErrorMessage); // conversion error
						foreach (SoundManagerException smException in soundManager.SoundManagerExceptionList)
						{
							messageBuilder.Append(this.NewLine);
							messageBuilder.Append(smException.FileName);
						}
					}

					// show any erroring files and ask the user if they want to continue
					// (only if we were able to convert at least 1 file)
					if (downloadItemList.Count > 0)
					{
						messageBuilder.Append(this.NewLine);
						messageBuilder.Append(this.NewLine);
						// The count is written directly in front of the question text, with no
						// space between them.
						messageBuilder.Append(downloadItemList.Count);
						messageBuilder.Append(Resources.UpdateSoundsContinueQuestion); // continue?
						DialogResult result = MessageBox.Show(
							messageBuilder.ToString(),
							string.Empty,
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button2);

						if (result == DialogResult.Yes)
						{
							// good to go, transfer the files
							this.DisableRndisDevices();
							this.FireLoadItemEvent(dataDownloadScreen);
							doTransfer = true;
							dataDownloadScreen.TransferItemsToRadio();
							this.ReEnableRndisDevices();
						}
					}
					else
					{
						MessageBox.Show(
							messageBuilder.ToString(),
							string.Empty,
							MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation,
							MessageBoxDefaultButton.Button1);
					}
				}
			}
			// Covers the cases where nothing was sent: no files, only errors, or the user answered
			// No.
			if (!doTransfer)
			{
				// delete the temporary sound files
				soundManager.DeleteTempSoundFiles();
			}
		}

		/// <summary>
		/// event handler for when the file transfer is processing is complete
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DownloadScreenTransferComplete(object sender, EventArgs e)
		{
			// The completion event can be raised off the UI thread, so it is re-posted to the UI
			// thread first.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler(this.DownloadScreenTransferComplete), new object[] { sender, e });
			}
			else
			{
				// delete the temporary sound files
				this.soundManager.DeleteTempSoundFiles();
			}
		}

		/// <summary>
		/// Disables any enabled RNDIS devices and records them so they can be re-enabled
		/// </summary>
		private void DisableRndisDevices()
		{
			this.enabledRndisDevices.Clear();
			// If disabling an RNDIS device fails, the error is logged and the transfer
			// still goes ahead.
			try
			{
				int numRndisDevs = DeviceHelper.CountRndisDevices();
				if(numRndisDevs > 0)
				{
					for(int i = 0; i < numRndisDevs; i++)
					{
						string rndisDevValue = DeviceHelper.GetRndisDeviceValue(i);
			            uint devInst = DeviceHelper.GetRndisDevInst(rndisDevValue);
			            // Only devices that were enabled are turned off and recorded, so
			            // the re-enable step leaves devices alone that were already off.
			            if (DeviceHelper.IsDeviceEnabled(devInst))
			            {
							DeviceHelper.SetRndisDeviceEnabled(rndisDevValue, false);
							// if we got here without an exception, add the value to our list
							this.enabledRndisDevices.Add(rndisDevValue);
			            }
					}
				}
			}
			catch(Win32Exception wex)
			{
				// The error code and any inner message are joined with no separator.
				string debugMsg = string.Format("Win32 exception attempting to disable RNDIS: {0}", wex.ErrorCode);
				if (wex.InnerException != null)
				{
					debugMsg += wex.InnerException.Message;
				}
				Logger.Log(LogLevel.Error, debugMsg);
			}
		}

		/// <summary>
		/// Re-enables any RNDIS devices that were disabled by DisableRndisDevices
		/// </summary>
		private void ReEnableRndisDevices()
		{
			try
			{
				// If one device fails to re-enable, the devices after it in the list stay
				// disabled.
				foreach (string deviceValue in this.enabledRndisDevices)
				{
					string rndisDevValue = deviceValue;
					DeviceHelper.SetRndisDeviceEnabled(rndisDevValue, true);
				}
			}
			catch (Exception ex)
			{
				string debugMsg = "Exception attempting to re-enable RNDIS";
				if (ex.InnerException != null)
				{
					debugMsg += ex.InnerException.Message;
				}
				Logger.Log(LogLevel.Error, debugMsg);
			}
		}

		/// <summary>
		/// Event handler for when the panel containing the OK button is resized
		/// </summary>
		/// <param name="sender">Object firing the event</param>
		/// <param name="e">Event Arguments</param>
		private void UpdateButtonPanelResize(object sender, EventArgs e)
		{
			// The button fills the panel except for a 10-pixel margin on each side; for example, a
			// 200x60 panel gives a 180x40 button.
			this.updateButton.Location = new Point(10, 10);
			this.updateButton.Size = new Size(this.updateButtonPanel.Width - 20,
				this.updateButtonPanel.Height - 20);
		}

		/// <summary>
		/// Updates the screen depending on the current validity
		/// </summary>
		/// <param name="currentValidity">Current Radio List Validity</param>
		private void UpdateScreen(RadioListValidity currentValidity)
		{
			// if the radio list is fully valid enable the update button
			if (currentValidity == RadioListValidity.Full)
			{
				// Updates are allowed only while the radio list validity is Full.
				this.updateButton.Enabled = true;
			}
			else
			{
				this.updateButton.Enabled = false;
			}
		}

		/// <summary>
		/// Overrides the Form dispose method to flush any components from the components list
		/// </summary>
		/// <param name="disposing">True if called from Dispose, false if called from the finalizer</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			// Unwire the radioListHandler from the ListUpdate event
			this.radioManager.ListUpdate -= this.radioListHandler;

			// call the base class
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the content of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
				typeof(UpdateSoundsScreen));
			this.titleLabel = new System.Windows.Forms.Label();
			this.directorySelectLabel = new System.Windows.Forms.Label();
			this.updateButton = new System.Windows.Forms.Button();
			this.updateButtonPanel = new System.Windows.Forms.Panel();
			this.mainPanel = new System.Windows.Forms.Panel();
			this.fileExplorer = new TorteMex.SUS.Display.FileExplorer();
			this.updateButtonPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// titleLabel
			//
			resources.ApplyResources(this.titleLabel, "titleLabel");
			this.titleLabel.Name = "titleLabel";
			//
			// directorySelectLabel
			//
			resources.ApplyResources(this.directorySelectLabel, "directorySelectLabel");
			this.directorySelectLabel.Name = "directorySelectLabel";
			//
			// updateButton
			//
			resources.ApplyResources(this.updateButton, "updateButton");
			this.updateButton.Name = "updateButton";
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
			this.mainPanel.Controls.Add(this.fileExplorer);
			this.mainPanel.Controls.Add(this.directorySelectLabel);
			resources.ApplyResources(this.mainPanel, "mainPanel");
			this.mainPanel.Name = "mainPanel";
			//
			// fileExplorer
			//
			resources.ApplyResources(this.fileExplorer, "fileExplorer");
			this.fileExplorer.Name = "fileExplorer";
			//
			// UpdateSoundsScreen
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.updateButtonPanel);
			this.Controls.Add(this.titleLabel);
			this.Name = "UpdateSoundsScreen";
			resources.ApplyResources(this, "$this");
			this.updateButtonPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion Windows Form Designer generated code
	}
}
