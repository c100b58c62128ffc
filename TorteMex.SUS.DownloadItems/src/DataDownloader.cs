using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using System.Collections.Generic;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;
using System.Threading;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{

    /// <summary>
    /// Runs a list of download items one after another on a background thread and reports each
    /// state through the callback. It also cancels the batch when the radio disconnects in the
    /// middle of an item.
    /// </summary>
    public class DataDownloader : IDisposable
    {
        #region Properties
        public event EventHandler TransferComplete;
        /// <summary>
        /// Raised on the transfer thread or on the thread that cancels, never marshalled, so
        /// handlers must do their own thread switching.
        /// </summary>
        protected void OnTransferComplete(EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler localCopy = TransferComplete;
            if (localCopy != null)
                localCopy(this, e);
        }


        public bool Transferring
        {
            get { return transferring; }
        }

        public DateTime TransferStartTime
        {
            get { return transferStartTime; }
        }

        public IEnumerable<IDownloadItem> ItemsToTransfer
        {
            get
            {
                return itemsToTransfer;
            }
        }
        #endregion
        #region Fields
        private List<IDownloadItem> itemsToTransfer;
        private RadioManager radioManager;
        private EventHandler<RadioListUpdateEventArgs> radioListHandler;
        private IDataDownloaderCallback callback;
        private Thread transferThread = null;
        private bool stopAsyncStatus = false;
        private bool transferring;
        private IDownloadItem currentTransferItem = null;
        private DateTime transferItemStartTime = DateTime.Now;
        private DateTime transferStartTime = DateTime.Now; 
        #endregion
        #region Signatures
        /// <summary>
        /// Sets the back reference on the callback and subscribes to the RadioManager list events.
        /// Dispose must be called to undo both, or the singleton keeps this instance alive.
        /// </summary>
        public DataDownloader(List<IDownloadItem> itemsToTransfer, IDataDownloaderCallback callbackObject)
        {
            this.itemsToTransfer = itemsToTransfer;
            transferring = false;
            callback = callbackObject;

            // wire event handlers
            callback.DownloadManager = this;
            radioManager = RadioManager.GetInstance();
            radioListHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
            radioManager.ListUpdate += radioListHandler;
            
        }

        #endregion
        #region Private Methods

        #region Public Methods
        /// <summary>
		/// Called to initiate data transfer process, creates thread for transfer on first 
        /// call to prevent multiple threads from being created if a transfer is already in progress
		/// </summary>
		/// <returns>true if transfer could not be initiated, false otherwise</returns>
		public bool TransferItemsToRadio()
        {
            // The flag is set only after Start, so two callers racing here could both start a
            // thread. Callers are expected to start from a single thread.
            if (transferring == false)
            {
                transferThread = new Thread(new ThreadStart(TransferProcess));
                transferThread.IsBackground = true;
                transferThread.Start();
                transferring = true;
            }

			// Returns true when no transfer is running after the call. A transfer that has just
			// started returns false.
			return (transferring == false);
        }

        // listener for when a radio disconnects

        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            //background thread will take care of popping us back, but in this case lets let the user abort
            //in a reasonable fashion. If they have timers running or screens up and we pop the message from
            //this thread, that basically makes napoleon angry, get it? Napoleon Dynamite...angry...ok nm
            Logger.Log(LogLevel.DEBUG,"DataDownloadScreen - enter RadioManagerListUpdate "+e.RadioUpdateType+" "+transferring);
            // A disconnect during a ReconnectItem is expected, because the radio resets.
            // Cancelling then would abort a normal reconnect, so that item is excluded.
            if ((e.RadioUpdateType == RadioListUpdateType.RadioDeviceDisconnect) && 
                transferring &&
                (currentTransferItem != null) && 
                !(currentTransferItem is ReconnectItem))
            {
                  // Passes the status label as the error message, so the screen shows what was in
                  // progress when the radio dropped.
                  CancelTransfer(currentTransferItem.StatusLabel,Resources.RadioDisconnectedDuringTransferMessage);
            }

            //else do nothing, radio is selecting a new radio
            Logger.Log(LogLevel.DEBUG,"DataDownloadScreen - done RadioManagerListUpdate");
        }

        /// <summary>
		/// Called to cancel the current data transfer process
		/// </summary>
		/// <param name="errorDetails">Message describing the reason for the failure</param>
		public void CancelTransfer(string errorDetails)
        {
           // With no item running the failure label stays empty, and only the details describe the
           // error.
           string failureLabel = String.Empty;
            if (currentTransferItem != null)
            {
                failureLabel = currentTransferItem.FailureLabel;
            }         
            CancelTransfer(failureLabel, errorDetails);            
        }

        /// <summary>
        /// Aborts the transfer thread before reporting the error, so the thread cannot post a later
        /// success or complete state over the error. If the thread is null, nothing is reported.
        /// </summary>
        private void CancelTransfer(string errorMessage, string errorDetails)
        {
            Logger.Log(LogLevel.VERBOSE, "DataDownload Begin Cancel Transfer");
            try
            {
                if (transferThread != null)
                {
                    // Thread.Abort raises ThreadAbortException inside TransferProcess. That
                    // exception is passed on there without a report, so the error state is
                    // reported once, here.
                    transferThread.Abort();
                    transferThread = null;
                    TriggerErrorStateEntry(errorMessage, errorDetails);
                    OnTransferComplete(EventArgs.Empty);
                }
            }
            catch(Exception e)
            {
                Logger.Log(LogLevel.VERBOSE, "DataDownload Cancel Transfer encouters exception " + e.Message);
            }
            Logger.Log(LogLevel.VERBOSE, "DataDownload End Cancel Transfer");
        }

        /// <summary>
        /// Turns async status back on only when this batch has already passed an
        /// AsyncStatusOffItem, so the radio is not left with reporting disabled. Any failure while
        /// restoring is ignored, so the error still reaches the screen.
        /// </summary>
        private void TriggerErrorStateEntry(string errorMessage, string errorDetails)
        {
            try
            {
                if ((stopAsyncStatus) && (radioManager.CurrentRadio != null) && (radioManager.CurrentRadio.Connected))
                {
                    radioManager.CurrentRadio.AsyncStatus(true);
                }
            }
            catch
            {
                //do nothing, attempting to restore radio
            }
            callback.OnErrorStateEntered(errorMessage, errorDetails);
            transferring = false;
        }

        /// <summary>
		/// Transfer Process; called by transfer thread, will initiate transfer and periodically update progress
		/// </summary>
		private void TransferProcess()
        {
            Logger.Log(LogLevel.VERBOSE, "DataDownloader: start TransferProcess");
            SPRRadio radio = radioManager.CurrentRadio;

            int count = 0;

            int numRemaining = 0;
            string labelMessage;

            currentTransferItem = null;
            transferStartTime = DateTime.Now;

            // Setup browse wizard
            callback.InitializeFirmwareList(string.Empty);

            // update Application State
            callback.OnWaitStateEntered(string.Empty);

            // Initialize the label messages
            numRemaining = itemsToTransfer.Count;

            // Perform the transfer of each item in the list
            foreach (IDownloadItem itemToTransfer in itemsToTransfer)
            {
                currentTransferItem = itemToTransfer;
                transferItemStartTime = DateTime.Now;

                // Sound items skip the 100 ms pauses so a long run of sound files is not slowed
                // down. Every other item gets a short gap before and after.
                if (!(itemToTransfer is SoundsDownloadItem))
                {
                    Thread.Sleep(100);
                }

                PreventPDASleep sleepPreventer = new PreventPDASleep();
                try
                {

                    // The radio is read again for each item because an exception outside
                    // PerformTransfer can leave CurrentRadio null. A null radio then reaches
                    // PerformTransfer and fails there as a general exception.
                    radio = radioManager.CurrentRadio; // reset this here in case a radio exception outside perform transfer
                    // was thrown resetting the object to null
                    // subscribe to specific events for each type of
                    // firmware update we are doing
                    if ((itemToTransfer is FirmwareDownloadItem) && (radio != null))
                    {
                        // The handler must be removed in finally against the same radio object, or
                        // the callback stays attached to it.
                        radio.FirmwareDownloadProgressUpdate += callback.RadioFirmwareDownloadUpdate;
                        callback.SetProgress(ProgressReportType.BatchMode);
                    }
                    if (itemToTransfer is AsyncStatusOffItem)
                    {
                        // Set before the transfer runs, so a failure inside this very item still
                        // attempts to restore async status.
                        stopAsyncStatus = true;
                    }

                    // updating screens need this running
                    sleepPreventer.StartWakeupTimer();

                    // update status screen
                    labelMessage = itemToTransfer.StatusLabel;

                    if (itemToTransfer is SoundsDownloadItem)
                    {
                        // count is the number of items already done, so the first sound item in a
                        // batch of 5 shows "0 of 5". The total counts all items in the batch, not
                        // only sounds.
                        labelMessage = (labelMessage + " " + count + " of " + itemsToTransfer.Count.ToString());

                    }
                    // update Application State
                    callback.OnTransferringStateEntered(labelMessage);

                    Logger.Log(LogLevel.VERBOSE, "DataDownloader: start " + labelMessage);
                    // Transfer Item to Radio
                    itemToTransfer.PerformTransfer(radio);

                    // Perform bookkeeping
                    count++;
                    numRemaining--;

                    // Sound items post no per-item success, so only the "n of m" transferring
                    // label moves on between files.
                    if (!(itemToTransfer is SoundsDownloadItem))
                    {
                        //update Application State
                        callback.OnSuccessStateEntered(itemToTransfer.SuccessLabel);
                        Thread.Sleep(100);
                    }
                }
                catch (RadioException e)
                {
                    string errorMessage = string.Empty;
                    if (currentTransferItem != null)
                    {
                        errorMessage = currentTransferItem.FailureLabel;
                    }

                    string errorDetails = e.Message;
                    if (e.InnerException != null)
                    {
                        errorDetails += ". " + e.InnerException.Message;
                    }

                    TriggerErrorStateEntry(errorMessage, errorDetails);
                    Logger.Log(LogLevel.FORCE, "DataDownloader: RadioException - " + errorDetails);
                    // Only Error severity goes to the callback's radio handler. A Suppressible
                    // error, such as a reconnect timeout, is shown and logged only.
                    if ((e.Severity == Severity.Error) && (radio != null))
                    {
                        callback.HandleRadioException(e, radio);
                    }
                    break;
                }
                catch (OutOfMemoryException e)
                {
                    string errorMessage = string.Empty;
                    if (currentTransferItem != null)
                    {
                        errorMessage = currentTransferItem.FailureLabel;
                    }

                    string errorDetails = Resources.OutOfMemoryError + " " + e.Message;

                    TriggerErrorStateEntry(errorMessage, errorDetails);
                    Logger.Log(LogLevel.FORCE, "DataDownloader: OutOfMemoryException Message - " + e.Message);
                    Logger.Log(LogLevel.FORCE, "DataDownloader: OutOfMemoryException Stack - " + e.StackTrace);

                    break;
                }
                catch (ThreadAbortException)
                {
                    // the cancelling thread reports the error state
                    throw;
                }
                catch (Exception e)
                {
                    string errorMessage = string.Empty;
                    if (currentTransferItem != null)
                    {
                        errorMessage = currentTransferItem.FailureLabel;
                    }

                    string errorDetails = e.Message;
                    if (e.InnerException != null)
                    {
                        errorDetails += ". " + e.InnerException.Message;
                    }

                    TriggerErrorStateEntry(errorMessage, errorDetails);
                    Logger.Log(LogLevel.VERBOSE, "DataDownloader: General Exception - " + errorDetails);
                    break;
                }
                finally
                {
                    sleepPreventer.StopWakeupTimer();
                    // unsubscribe the subscribed methods
                    if ((itemToTransfer is FirmwareDownloadItem) && (radio != null))
                    {
                        radio.FirmwareDownloadProgressUpdate -= callback.RadioFirmwareDownloadUpdate;
                    }
                }
            }

            // All items succeeding is detected only by count. After a break, transferring has
            // already been cleared by TriggerErrorStateEntry.
            currentTransferItem = null;
            // update Application State
            if (count == itemsToTransfer.Count)
            {
                callback.OnCompletedStateEntered(Resources.DownloadSuccessMessage);
                transferring = false;
            }
            // Raised on both success and failure, so listeners cannot use this event to tell the
            // outcome.
            OnTransferComplete(EventArgs.Empty);
            Logger.Log(LogLevel.VERBOSE, "DataDownloader: end transfer process");
        }

        /// <summary>
        /// join on transfer, for closure control in parent
        /// </summary>
        public void JoinOnTransfer()
        {
            // Returns at once if called before TransferItemsToRadio or after a cancel has nulled
            // the thread.
            Thread thread = transferThread;
            if (thread != null)
            {
                thread.Join();
            }
        }

        /// <summary>
        /// Dispose performs the release of most persistent objects created
        /// </summary>
        public void Dispose()
        {
            // Breaks the reference cycle with the callback and unsubscribes from the singleton.
            // Disposes every item, so the list passed to the constructor is emptied for its owner
            // too.
            callback.DownloadManager = null; // unlink circular dependency
            radioManager.ListUpdate -= radioListHandler;

            foreach (IDownloadItem item in itemsToTransfer)
            {
                item.Dispose();
            }
            itemsToTransfer.Clear();
        }

        #endregion
    }

    #endregion
}
