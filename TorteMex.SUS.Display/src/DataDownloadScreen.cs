/*
 * Drives one screen through the stages of a data transfer to the radio. A DataDownloader holds the
 * screen as its callback and calls the state methods, which record whether a transfer is running
 * and pass status text and button visibility to ShowState. When the downloader raises its own
 * TransferComplete, the screen clears its flag and raises its TransferComplete in turn. While the
 * flag is set, OKToRemoveItem keeps the screen in place. A numeric progress report moves the bar
 * to a percentage; otherwise a timer cycles the bar to show activity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Display.Properties;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Radio;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Screen that sends a list of items to the radio through a DataDownloader and shows the
    /// progress reported through IDataDownloaderCallback. Created without items, it serves the
    /// firmware updater, which builds its own DataDownloader with this screen as the callback.
    /// </summary>
    public class DataDownloadScreen : ContentWindowItem, IDataDownloaderCallback
    {
        private Button transferStepOKButton;
        private Button transferStepCancelButton;
        private Label statusLabel;
        private ProgressBar transferStepProgressBar;
        private TextBox errorDescriptionTextBox;
        private Timer progressBarTimer;

        /// <summary>
        /// Set only through DownloadManager, so that the TransferComplete handler moves along with
        /// it.
        /// </summary>
        private DataDownloader downloader = null;
        /// <summary>
        /// True from the wait or transferring state until completion, an error, or the downloader's
        /// completion event.
        /// </summary>
        private bool transferring = false;
        /// <summary>
        /// The last reported progress kind; ShowState runs the activity timer only when this is not
        /// Downloading.
        /// </summary>
        private ProgressReportType progress = ProgressReportType.Unknown;

        /// <summary>
        /// Raised, on the transfer thread, when the current downloader has finished or was
        /// cancelled.
        /// </summary>
        public event EventHandler TransferComplete;

        public DataDownloadScreen()
        {
            this.InitializeComponent();
        }

        public DataDownloadScreen(List<IDownloadItem> itemsToTransfer) : this()
        {
            // The downloader sets DownloadManager on this callback in its constructor.
            new DataDownloader(itemsToTransfer, this);
        }

        /// <summary>
        /// Starts sending the items; returns true when no transfer could be started.
        /// </summary>
        public bool TransferItemsToRadio()
        {
            // Needs DownloadManager to have been set, either through the item-list constructor or
            // by an outside caller.
            return this.downloader.TransferItemsToRadio();
        }

        public override bool OKToRemoveItem()
        {
            return !this.transferring;
        }

        #region IDataDownloaderCallback Members

        public DataDownloader DownloadManager
        {
            get { return this.downloader; }
            set
            {
                if (this.downloader != null)
                {
                    // Unhooking the old downloader keeps a replaced one from still raising this
                    // screen's TransferComplete.
                    this.downloader.TransferComplete -= this.DownloaderTransferComplete;
                }
                this.downloader = value;
                if (this.downloader != null)
                {
                    this.downloader.TransferComplete += this.DownloaderTransferComplete;
                }
            }
        }

        public void ShowMessage(string errorMessage)
        {
            ErrorHandler.ShowMessage(errorMessage);
        }

        public void HandleRadioException(RadioException radioException, SPRRadio theRadio)
        {
            ErrorHandler.HandleRadioException(radioException, theRadio);
        }

        public void SetProgress(ProgressReportType progressType)
        {
            this.progress = progressType;
        }

        public void OnWaitStateEntered(string status)
        {
            this.transferring = true;
            this.ShowState(status, true, true, false, null);
        }

        public void OnTransferringStateEntered(string status)
        {
            this.transferring = true;
            this.ShowState(status, true, false, false, null);
        }

        public void OnCompletedStateEntered(string status)
        {
            this.transferring = false;
            // Completion hides progress and Cancel and shows OK, which navigates up.
            this.ShowState(status, false, false, true, null);
        }

        public void OnSuccessStateEntered(string status)
        {
            // Leaves the transferring flag untouched and shows neither button.
            this.ShowState(status, false, false, false, null);
        }

        public void OnErrorStateEntered(string status, string details)
        {
            this.transferring = false;
            // Because details is passed here, ShowState shows the error box beside the OK button.
            this.ShowState(status, false, false, true, details);
        }

        public void InitializeFirmwareList(string message)
        {
        }

        /// <summary>
        /// A numeric progress response is a percentage and moves the bar to it; other text is
        /// shown as the status.
        /// </summary>
        public void RadioFirmwareDownloadUpdate(object sender, RadioFirmwareDownloadEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so the sender
                // is not held up by the update.
                this.BeginInvoke(new EventHandler<RadioFirmwareDownloadEventArgs>(this.RadioFirmwareDownloadUpdate), new object[] { sender, e });
                return;
            }
            this.progress = e.ProgressType;
            int percent;
            if (int.TryParse(e.ProgressResponse, out percent))
            {
                this.progressBarTimer.Enabled = false;
                // A reported percentage stops the activity timer and is clamped to the bar's
                // range. With the default Maximum of 100, a report of 150 shows as 100 and -5
                // shows as 0.
                this.transferStepProgressBar.Value = Math.Max(0, Math.Min(percent, this.transferStepProgressBar.Maximum));
            }
            else
            {
                this.statusLabel.Text = e.ProgressResponse;
            }
        }

        #endregion

        private void DownloaderTransferComplete(object sender, EventArgs e)
        {
            // Also cleared here, so the screen can be removed once the downloader signals
            // completion.
            this.transferring = false;
            if (this.TransferComplete != null)
            {
                this.TransferComplete(this, e);
            }
        }

        /// <summary>
        /// Shows one state of the transfer; marshals onto the UI thread, as the downloader calls
        /// from its transfer thread.
        /// </summary>
        private void ShowState(string status, bool showProgress, bool showCancel, bool showOK, string details)
        {
            if (this.InvokeRequired)
            {
                // Invoke waits until the UI thread has applied the state, so states appear in the
                // order the transfer thread sends them.
                this.Invoke(new Action<string, bool, bool, bool, string>(this.ShowState),
                    new object[] { status, showProgress, showCancel, showOK, details });
                return;
            }
            this.statusLabel.Text = status;
            this.transferStepCancelButton.Visible = showCancel;
            this.transferStepOKButton.Visible = showOK;
            this.errorDescriptionTextBox.Visible = details != null;
            this.errorDescriptionTextBox.Text = details ?? string.Empty;
            this.transferStepProgressBar.Visible = showProgress;
            // Each new state starts the bar again from empty.
            this.transferStepProgressBar.Value = 0;
            // The timer animates only while the bar is visible and the last report was not
            // Downloading.
            this.progressBarTimer.Enabled = showProgress && this.progress != ProgressReportType.Downloading;
            this.Refresh();
        }

        private void TransferStepCancelButtonClick(object sender, EventArgs e)
        {
            if (this.downloader != null)
            {
                // This handler changes no screen state itself; the screen waits for the
                // downloader's state callbacks.
                this.downloader.CancelTransfer(Resources.TransferCancelledMessage);
            }
        }

        private void TransferStepOKButtonClick(object sender, EventArgs e)
        {
            this.FireNavigateEvent(NavigationLocation.Up);
        }

        /// <summary>
        /// Bounces the bar while no percentage is reported.
        /// </summary>
        private void ProgressBarTimerTick(object sender, EventArgs e)
        {
            // With Maximum 100 the bar steps 0, 20, 40, 60, 80, 100 and then drops back to 0, one
            // step per 500 ms tick.
            if (this.transferStepProgressBar.Value >= this.transferStepProgressBar.Maximum)
            {
                this.transferStepProgressBar.Value = 0;
            }
            else
            {
                this.transferStepProgressBar.Value = Math.Min(this.transferStepProgressBar.Value + 20, this.transferStepProgressBar.Maximum);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is not in the control tree, so it is disposed here explicitly.
                this.progressBarTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.statusLabel = new Label();
            this.transferStepProgressBar = new ProgressBar();
            this.errorDescriptionTextBox = new TextBox();
            this.transferStepOKButton = new Button();
            this.transferStepCancelButton = new Button();
            this.progressBarTimer = new Timer();
            this.SuspendLayout();
            this.statusLabel.Location = new Point(10, 20);
            this.statusLabel.Size = new Size(300, 40);
            this.statusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.statusLabel.Name = "statusLabel";
            this.transferStepProgressBar.Location = new Point(10, 70);
            this.transferStepProgressBar.Size = new Size(300, 20);
            this.transferStepProgressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.transferStepProgressBar.Name = "transferStepProgressBar";
            this.errorDescriptionTextBox.Location = new Point(10, 100);
            this.errorDescriptionTextBox.Size = new Size(300, 80);
            this.errorDescriptionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.errorDescriptionTextBox.Multiline = true;
            this.errorDescriptionTextBox.ReadOnly = true;
            this.errorDescriptionTextBox.Visible = false;
            this.errorDescriptionTextBox.Name = "errorDescriptionTextBox";
            this.transferStepOKButton.Location = new Point(10, 190);
            this.transferStepOKButton.Size = new Size(90, 28);
            this.transferStepOKButton.Text = "OK";
            this.transferStepOKButton.BackColor = Color.FromArgb(201, 220, 233);
            this.transferStepOKButton.Visible = false;
            this.transferStepOKButton.Name = "transferStepOKButton";
            this.transferStepOKButton.Click += new EventHandler(this.TransferStepOKButtonClick);
            this.transferStepCancelButton.Location = new Point(10, 190);
            this.transferStepCancelButton.Size = new Size(90, 28);
            this.transferStepCancelButton.Text = "Cancel";
            this.transferStepCancelButton.BackColor = Color.FromArgb(201, 220, 233);
            this.transferStepCancelButton.Visible = false;
            this.transferStepCancelButton.Name = "transferStepCancelButton";
            this.transferStepCancelButton.Click += new EventHandler(this.TransferStepCancelButtonClick);
            this.progressBarTimer.Interval = 500;
            this.progressBarTimer.Tick += new EventHandler(this.ProgressBarTimerTick);
            this.BackColor = Color.White;
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.transferStepProgressBar);
            this.Controls.Add(this.errorDescriptionTextBox);
            this.Controls.Add(this.transferStepOKButton);
            this.Controls.Add(this.transferStepCancelButton);
            this.Name = "DataDownloadScreen";
            this.ResumeLayout(false);
        }
    }
}
