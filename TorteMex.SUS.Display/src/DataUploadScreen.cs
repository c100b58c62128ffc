/*
 * Uploads a caller-supplied list of items from the current radio on a background thread, and walks
 * the screen through a wait, a transferring and a success state for each item. The run ends in a
 * completed or an error state. TransferItemsFromRadio starts the worker TransferProcess, which
 * calls the Enter*State methods. Each of these methods moves itself onto the UI thread with
 * Invoke, so the worker blocks until the controls are updated. The transferring flag is set when
 * the worker starts and is cleared only by the error and completed states, and OKToRemoveItem uses
 * it to keep the screen in place until then. The first failing item stops the run, the cancel
 * button aborts the thread, and UploadComplete is raised from the worker when the loop ends.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Display.Properties;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// Screen that uploads a list of items from the radio and shows the progress.
	/// </summary>
	public class DataUploadScreen : ContentWindowItem
	{
	    // The display screens
        private System.Windows.Forms.Button transferStepOKButton;
        /// <summary>
        /// Only the wait state makes this visible, so cancelling is offered only during the pause
        /// before each item's transfer.
        /// </summary>
        private System.Windows.Forms.Button transferStepCancelButton;
        protected System.Windows.Forms.Label statusLabel;
        protected System.Windows.Forms.ProgressBar transferStepProgressBar;
        private System.Windows.Forms.TextBox errorDescriptionTextBox;
        /// <summary>
        /// Drives the bouncing progress bar; the wait and transferring states enable it and every
        /// other state stops it.
        /// </summary>
        private System.Windows.Forms.Timer progressBarTimer;

        /// <summary>
        /// This is the caller's list, stored by reference and read in order by the worker thread.
        /// </summary>
        private List<IUploadItem> itemsToTransfer = null;
        /// <summary>
        /// The worker thread; the cancel handler sets it to null, so a second cancel click finds
        /// nothing to abort.
        /// </summary>
        private Thread transferThread = null;
        /// <summary>
        /// Holds one string per item that transferred successfully, in list order; each start
        /// replaces it with a new list, so references taken earlier keep the old results.
        /// </summary>
        private List<String> uploadedData = null;
        /// <summary>
        /// Set on the calling thread when the worker starts and cleared on the UI thread by the
        /// error or completed state; while it is set, no second worker is started and the screen
        /// cannot be removed.
        /// </summary>
        private bool transferring = false;
        /// <summary>
        /// Written by the worker and read by the cancel handler on the UI thread to pick the
        /// failure label of the item in progress; it is null outside a run.
        /// </summary>
        private IUploadItem currentTransferItem = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Raised on the worker thread at the end of each run that is not aborted, whether the run
        /// succeeded or stopped on an error, so handlers that touch controls must move to the UI
        /// thread.
        /// </summary>
        public event EventHandler UploadComplete;

        /// <summary>
        /// Returns the live list, which the worker may still be appending to while a transfer runs.
        /// </summary>
        public List<String> UploadedData
        {
            get { return this.uploadedData; }
        }

        /// <summary>
        /// Constructor for the screen, takes a list of items to transfer
        /// </summary>
        /// <param name="itemsToTransfer">A list of items to transfer</param>
        public DataUploadScreen(List<IUploadItem> itemsToTransfer)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
        	this.InitializeComponent();

            // Keeps the caller's list itself, so changes made to it before the run starts are seen
            // by the worker.
            this.itemsToTransfer = itemsToTransfer;
            this.uploadedData = new List<String>();
            this.transferring = false;
        }

        /// <summary>
        /// Starts the transferring of items from the radio
        /// </summary>
        /// <returns>True if no transfer is in progress</returns>
        public bool TransferItemsFromRadio()
        {
            // A call made while a worker is running does not start another one.
            if (!this.transferring)
            {
                this.uploadedData = new List<String>();

                // Runs as a background thread, so it does not keep the process alive on exit.
                this.transferThread = new Thread(TransferProcess);
                this.transferThread.IsBackground = true;
                this.transferThread.Start();
                this.transferring = true;
            }

            return !this.transferring;
        }

        /// <summary>
        /// The screen may only be removed while no transfer is in process
        /// </summary>
        public override bool OKToRemoveItem()
        {
            return !this.transferring;
        }

        /// <summary>
        /// Handler for the cancel button, aborts the transferring thread
        /// </summary>
        private void TransferStepCancelButtonClick(object sender, EventArgs e)
        {
            Logger.Log(LogLevel.FINEST, "DataUpload Begin Cancel Transfer");

            try
            {
                if (this.transferThread != null)
                {
                    // Abort raises ThreadAbortException in the worker wherever it is, including
                    // during a sleep or an item's transfer. The error state then shows the cancel
                    // message under the failure label of the item in progress, or under an empty
                    // label if no item was set.
                    this.transferThread.Abort();
                    this.transferThread = null;

                    string itemStatusLabel = string.Empty;

                    if (null != this.currentTransferItem)
                    {
                        itemStatusLabel = this.currentTransferItem.FailureLabel;
                    }

                    EnterErrorState(itemStatusLabel,
                        Resources.TransferCancelledMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from aborting or from updating the screen are logged and swallowed,
                // so they do not escape the click handler.
                Logger.Log(LogLevel.FINEST, "DataUpload Cancel Transfer encouters exception " + ex.Message);
            }

            Logger.Log(LogLevel.FINEST, "DataUpload End Cancel Transfer");
        }

        /// <summary>
        /// Handler for the okay button, issues navigation up
        /// </summary>
        private void TransferStepOKButtonClick(object sender, EventArgs e)
        {
            // Only the completed and error states make this button visible.
            this.FireNavigateEvent(NavigationLocation.Up);
        }

        /// <summary>
        /// Display a bouncing progress bar
        /// </summary>
        private void ProgressBarTimerTick(object sender, EventArgs e)
        {
            // The wrap depends on Value landing exactly on Maximum; for example, with a Maximum of
            // 100 the bar runs 0, 20, 40, 60, 80, 100 and then back to 0, one step every 500 ms.
            if (this.transferStepProgressBar.Value
			    == this.transferStepProgressBar.Maximum)
            {
                this.transferStepProgressBar.Value = 0;
            }
            else
            {
                this.transferStepProgressBar.Value += 20;
            }
        }

        /// <summary>
        /// Do the work of transferring the items from the radio. This is run
        /// on a separate thread so the UI won't freeze while the transfer is
        /// going on.
        /// </summary>
        private void TransferProcess()
        {
            Logger.Log(LogLevel.FINEST, "DataUploadScreen: start transfer process");

            // theRadio may be null; it is handed to each item as it is, and is checked for null
            // only before the error handler is called.
            RadioManager manager = RadioManager.GetInstance();
            SPRRadio theRadio = manager.CurrentRadio;

            // Counts the items that transferred successfully; the count is compared with the list
            // size at the end to decide whether the completed state is shown.
            int transfers = 0;

            currentTransferItem = null;
            
            foreach (IUploadItem uploadItem in this.itemsToTransfer)
            {
                this.currentTransferItem = uploadItem;

                // The wait state comes first, with the cancel button visible, and the two-second
                // pause after it is the only window for cancelling this item.
                this.EnterWaitState(uploadItem.StatusLabel);

                Thread.Sleep(2000);

                // Hides the cancel button, so the transfer itself cannot be cancelled from the
                // screen.
                this.EnterTransferringState(uploadItem.StatusLabel);

                try
                {
                    // The item's result is appended only if PerformTransfer returns; an exception
                    // skips both the add and the count.
                    this.uploadedData.Add(uploadItem.PerformTransfer(theRadio));

                    this.EnterSuccessState(uploadItem.SuccessLabel);
                    transfers++;

                    // Keeps the success label on screen for two seconds before the next item's
                    // wait state replaces it.
                    Thread.Sleep(2000);
                }
                catch (RadioException radioException)
                {
                    string itemStatusLabel = string.Empty;

                    if (null != this.currentTransferItem)
                    {
                        itemStatusLabel = this.currentTransferItem.FailureLabel;
                    }

                    string exceptionMessage = radioException.Message;

                    // The inner message is appended after a period, so "Write failed" with an
                    // inner "Timeout" becomes "Write failed. Timeout".
                    if (radioException.InnerException != null)
                    {
                        exceptionMessage = exceptionMessage + ". " +
                            radioException.InnerException.Message;
                    }

                    this.EnterErrorState(itemStatusLabel, exceptionMessage);

                    Logger.Log(LogLevel.SEVERE,
                        "DataUploadScreen: RadioException - " + exceptionMessage);

                    // Warnings are only shown on screen. Other severities go to ErrorHandler,
                    // which disconnects the radio for Severe and shows a message box for the rest,
                    // here on the worker thread.
                    if (radioException.Severity != Severity.Warning)
                    {
                        if (null != theRadio)
                        {
                            ErrorHandler.HandleRadioException(radioException, theRadio);
                        }
                    }

                    // Stops at the first failing item; later items are not attempted, and the
                    // error state stays on screen because the completed check below fails.
                    break;

                }
                catch (Exception e)
                {
                    string itemStatusLabel = string.Empty;

                    if (null != this.currentTransferItem)
                    {
                        itemStatusLabel = this.currentTransferItem.FailureLabel;
                    }

                    string exceptionMessage = e.Message;

                    if (e.InnerException != null)
                    {
                        exceptionMessage = exceptionMessage + ". " +
                            e.InnerException.Message;
                    }

                    this.EnterErrorState(itemStatusLabel, exceptionMessage);

                    // Non-radio exceptions are only logged and never passed to ErrorHandler, so
                    // the radio is not disconnected for them.
                    Logger.Log(LogLevel.FINEST,
                        "DataUploadScreen: General Exception - " + exceptionMessage);

                    break;
                }
            }

            // Set to null so the cancel handler finds no item in progress once the loop is over.
            this.currentTransferItem = null;

            // With three items and the second one failing, transfers is 1, not 3, so the error
            // state remains; an empty list gives 0 == 0 and goes straight to the completed state.
            if (transfers == this.itemsToTransfer.Count)
            {
                this.EnterCompletedState(
                    Resources.UploadSuccessMessage);
            }

            // Raised after both outcomes; the null check covers the case of no subscribers.
            if (null != this.UploadComplete)
            {
                this.UploadComplete(this, new EventArgs());
            }

            Logger.Log(LogLevel.FINEST, "DataUploadScreen: end transfer process");

        }
        
        /// <summary>
        /// Display the "waiting to transfer" screen, step 1
        /// </summary>
        /// <param name="transferringMessage">Progress message to display</param>
        private void EnterWaitState(string transferringMessage)
        {
            // Since this is called on a separate thread, we might need to invoke
            // the screens updating property.
            if (this.InvokeRequired)
            {
                // Invoke is synchronous, so the worker waits here until the UI thread has run this
                // same method with InvokeRequired false.
                this.Invoke(new StateChangeDelegate(this.EnterWaitState),
                    new object[] { transferringMessage });
            }
            else
            {
                // Hide the other screens, show transfer screen 1
                this.statusLabel.Text = transferringMessage;

                this.transferStepCancelButton.Visible = true;
                this.transferStepOKButton.Visible = false;
                this.errorDescriptionTextBox.Visible = false;

                // Show the progress bar
                this.transferStepProgressBar.Visible = true;
                // Restarting at 0 gives each state a fresh bounce from the left.
                this.transferStepProgressBar.Value = 0;
                this.progressBarTimer.Enabled = true;

            	// Forces an immediate repaint instead of waiting for the message loop.
            	this.Refresh();
            }
        }

        /// <summary>
        /// Display the "complete" screen, step 4
        /// </summary>
        /// <param name="completionMessage">Completion message to display</param>
        private void EnterCompletedState(string completionMessage)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new StateChangeDelegate(this.EnterCompletedState),
                    new object[] { completionMessage });
            }
            else
            {
                this.statusLabel.Text = completionMessage;

                this.transferStepCancelButton.Visible = false;
                this.transferStepOKButton.Visible = true;
                this.errorDescriptionTextBox.Visible = false;

                this.transferStepProgressBar.Visible = false;
                this.transferStepProgressBar.Value = 0;
                this.progressBarTimer.Enabled = false;

                // Clearing the flag here and in the error state lets TransferItemsFromRadio and
                // OKToRemoveItem go ahead again; the success state leaves it set because more
                // items may follow.
                this.transferring = false;
            }
        }

        /// <summary>
        /// Display the "success" state after a transfer
        /// </summary>
        /// <param name="successMessage">Success message to display</param>
        private void EnterSuccessState(string successMessage)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new StateChangeDelegate(this.EnterSuccessState),
                    new object[] { successMessage });
            }
            else
            {
                this.statusLabel.Text = successMessage;

                // No buttons are shown during the short success pause between items.
                this.transferStepCancelButton.Visible = false;
                this.transferStepOKButton.Visible = false;
                this.errorDescriptionTextBox.Visible = false;

                this.transferStepProgressBar.Visible = false;
                this.transferStepProgressBar.Value = 0;
                this.progressBarTimer.Enabled = false;

                this.Refresh();
            }
        }

        /// <summary>
        /// Display the error screen, with message and details
        /// </summary>
        private void EnterErrorState(string errorMessage, string details)
        {
            if (this.InvokeRequired)
            {
                // Uses the two-argument delegate type because this state takes a label and a
                // details string.
                this.Invoke(new ErrorStateChangeDelegate(this.EnterErrorState),
                    new object[] { errorMessage, details });
            }
            else
            {
                this.statusLabel.Text = errorMessage;

                this.transferStepCancelButton.Visible = false;
                // OK is the way off the error screen, and the details box shows the exception text
                // or the cancel message.
                this.transferStepOKButton.Visible = true;
                this.errorDescriptionTextBox.Visible = true;
                this.errorDescriptionTextBox.Text = details;
                
                this.transferStepProgressBar.Visible = false ;
                this.transferStepProgressBar.Value = 0;
                this.progressBarTimer.Enabled = false;

                this.Refresh();
                this.transferring = false;
            }
        }

        /// <summary>
        /// Display the "transferring" state after a transfer
        /// </summary>
        /// <param name="transferringMessage">Progress message to display</param>
        private void EnterTransferringState(string transferringMessage)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new StateChangeDelegate(this.EnterTransferringState),
                    new object[] { transferringMessage });
            }
            else
            {
                this.statusLabel.Text = transferringMessage;

                // Cancel stays hidden during the transfer itself; only the bounce keeps running.
                this.transferStepCancelButton.Visible = false;
                this.transferStepOKButton.Visible = false;
                this.errorDescriptionTextBox.Visible = false;

                this.transferStepProgressBar.Visible = true;
                this.transferStepProgressBar.Value = 0;
                this.progressBarTimer.Enabled = true;

                this.Refresh();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-owned components are disposed only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataUploadScreen));
            this.transferStepProgressBar = new System.Windows.Forms.ProgressBar();
            this.transferStepOKButton = new System.Windows.Forms.Button();
            this.transferStepCancelButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.errorDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.progressBarTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // transferStepProgressBar
            // 
            resources.ApplyResources(this.transferStepProgressBar, "transferStepProgressBar");
            this.transferStepProgressBar.Name = "transferStepProgressBar";
            // 
            // transferStepOKButton
            // 
            resources.ApplyResources(this.transferStepOKButton, "transferStepOKButton");
            this.transferStepOKButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(201)), ((System.Byte)(220)), ((System.Byte)(233)));
            this.transferStepOKButton.Name = "transferStepOKButton";
            this.transferStepOKButton.Click += new System.EventHandler(this.TransferStepOKButtonClick);
            // 
            // transferStepCancelButton
            // 
            resources.ApplyResources(this.transferStepCancelButton, "transferStepCancelButton");
            this.transferStepCancelButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(201)), ((System.Byte)(220)), ((System.Byte)(233)));
            this.transferStepCancelButton.Name = "transferStepCancelButton";
            this.transferStepCancelButton.Click += new System.EventHandler(this.TransferStepCancelButtonClick);
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // errorDescriptionTextBox
            // 
            resources.ApplyResources(this.errorDescriptionTextBox, "errorDescriptionTextBox");
            this.errorDescriptionTextBox.Name = "errorDescriptionTextBox";
            // 
            // progressBarTimer
            // 
            this.progressBarTimer.Interval = 500;
            this.progressBarTimer.Tick += new System.EventHandler(this.ProgressBarTimerTick);
            // 
            // DataUploadScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.errorDescriptionTextBox);
            this.Controls.Add(this.transferStepProgressBar);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.transferStepOKButton);
            this.Controls.Add(this.transferStepCancelButton);
            this.Name = "DataUploadScreen";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
	}
}
