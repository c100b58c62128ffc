namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
    using System.Windows.Forms;

    using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;
    using System.Threading;

    //=========================================================================================
    //
    // Class DataDownloader 
    //
    //=========================================================================================

    public class DataDownloader : IDisposable
    {
        #region Public Events
        // public event to pass transfer completion between classes.
        public event EventHandler TransferComplete;

        /// <summary>
        /// Handlers run on whichever thread raises the event. TransferProcess raises it from a
        /// worker thread once per radio in each phase, so UI handlers must marshal to the UI thread
        /// themselves.
        /// </summary>
        protected void OnTransferComplete(EventArgs e)
        {
            if (this.TransferComplete != null)
            {
                this.TransferComplete(this, e);
            }
        }
		
		// public event to pass download successful completion between classes.
        public event EventHandler DownloadComplete;

        /// <summary>
        /// Raised only by the coordinating thread, after both phases have finished. It is never
        /// raised when no radio was selected.
        /// </summary>
        protected void OnDownloadComplete(EventArgs e)
        {
            if (this.DownloadComplete != null)
            {
                this.DownloadComplete(this, e);
            }
        }
		#endregion

		#region Public Properties
        public bool Transferring
        {
            get
            {
                return transferring;
            }
        }

        public DateTime TransferStartTime
        {
            get
            {
                return transferStartTime;
            }
        }

        public IEnumerable<IDownloadItem> ItemsToTransfer
        {
            get
            {
                return itemsToTransfer;
            }
        }
        #endregion

        #region Class Data

        /// <summary>
        /// Holds whichever thread was started last: first the coordinator, then each per-radio
        /// worker in turn. CancelTransfer and JoinOnTransfer act on this single reference.
        /// </summary>
        Thread transferThread;
        List<IDownloadItem> itemsToTransfer;
        RadioManager radioManager;
        EventHandler<RadioListUpdateEventArgs> radioListHandler;

        // interface to dispatch status updates to caller
        private IDataDownloaderCallback callback;

        // transfer data fields
        private bool transferring;
        private bool stopAsyncStatus;
        private IDownloadItem currentTransferItem;
        private DateTime transferItemStartTime = DateTime.Now;
        private DateTime transferStartTime = DateTime.Now;
        // utilities to allow us to track seperate completion times per port
        private Dictionary<string, AutoResetEvent> dictPortEvent = new Dictionary<string, AutoResetEvent>();
        #endregion

        //=========================================================================================

        #region Constructor
        public DataDownloader(List<IDownloadItem> itemsToTransfer, IDataDownloaderCallback callbackObject)
        {
            // The list is kept by reference. StartTransferProcess clears and refills it for the
            // reconnect phase, and Dispose empties it, so the caller's list changes too.
            this.itemsToTransfer = itemsToTransfer;
            this.transferring = false;
            this.callback = callbackObject;
            // Back-reference from the callback to this downloader. Dispose sets it to null again.
            this.callback.DownloadManager = this;

            radioManager = RadioManager.GetInstance();

            // The delegate is kept in a field so Dispose can detach it. While attached, the shared
            // RadioManager instance keeps this downloader reachable.
            radioListHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
            radioManager.ListUpdate += radioListHandler;
        }
        #endregion

        #region Public methods
		
        /// <summary>
        /// Method that creates a thread for a compressed file transfer.
        /// </summary>
        public bool TransferItemsToRadio()
        {
            if (!this.transferring)
            {
                //new file transfer thread
                this.transferThread = new Thread(new ThreadStart(StartTransferProcess));
                // Background threads do not keep the process alive after the main form closes.
                transferThread.IsBackground = true;

                this.transferring = true;

                //run transfer thread
                this.transferThread.Start();
            }

            return !this.transferring;
        }
		
        /// <summary>
        /// Runs on the coordinating thread in two phases. First, every item goes to each selected
        /// radio in parallel, and the thread waits for all radios. Then a single ReconnectItem goes
        /// to the radios that finished without an error message.
        /// </summary>
        private void StartTransferProcess()
        {
            // return the selected radio in a list.
            IEnumerable<SPRRadio> radios = radioManager.ConnectedRadios.AsEnumerable().Where(radio => radio.Selected);
            // ToList snapshots the selection, so later changes to Selected do not affect either
            // phase.
            List<SPRRadio> selectedRadios = radios.ToList<SPRRadio>();
            //Initial Download of everythingexcept reconnect

            dictPortEvent.Clear();
            // Radios are keyed by their host control port name, so the names must be distinct.
            // Dictionary.Add throws on a duplicate key.
            foreach (SPRRadio ConnectedRadio in selectedRadios)
            {
                //Clear per radio exceptions
                ConnectedRadio.ExceptionMessage = string.Empty;
                // create a disctionary of events based on serial ports of both radios
                dictPortEvent.Add(ConnectedRadio.HostControlPortName, new System.Threading.AutoResetEvent(false));
                transferThread = new Thread(new ParameterizedThreadStart(TransferProcess));
                transferThread.IsBackground = true;
                transferThread.Start(ConnectedRadio);
            }
            // With no radio selected there is no wait, no reconnect and no DownloadComplete.
            if (dictPortEvent.Count > 0)
            {
                // Returns only after every worker has called Set on its own event. A worker that
                // stops before its Set leaves this wait blocked. WaitAll accepts at most 64
                // handles and fails on an STA thread; this thread is created without an apartment
                // setting, so it runs as MTA.
                System.Threading.WaitHandle.WaitAll(dictPortEvent.Values.ToArray());

                //Download Reconnect, now all radios should be rebooted
                itemsToTransfer.Clear();
                // The reconnect phase reuses the shared list. It now holds only a ReconnectItem,
                // so each worker's item count becomes 1.
                itemsToTransfer.Add(new ReconnectItem());
                // ExceptionMessage was cleared before phase one. Only radios for which it is still
                // empty are reconnected.
                List<SPRRadio> radiosWithoutErrorMessages= new List<SPRRadio>(selectedRadios.Where(radio => string.IsNullOrEmpty(radio.ExceptionMessage)));

                // Fresh events are created so that only the radios in this phase are waited on.
                dictPortEvent.Clear();
                foreach (SPRRadio ConnectedRadio in radiosWithoutErrorMessages)
                {
                    dictPortEvent.Add(ConnectedRadio.HostControlPortName, new System.Threading.AutoResetEvent(false));
                    transferThread = new Thread(new ParameterizedThreadStart(TransferProcess));
                    transferThread.IsBackground = true;
                    transferThread.Start(ConnectedRadio);
                }
                // If every radio failed phase one, no worker starts, but DownloadComplete is still
                // raised.
                if (dictPortEvent.Count > 0)
                    System.Threading.WaitHandle.WaitAll(dictPortEvent.Values.ToArray());

                this.transferring = false;
                // Inform the UI that the Download Complete.
                OnDownloadComplete(EventArgs.Empty);
            }
            else
                this.transferring = false;
        }

        // we have a handler that checks for any change to the radiolist and 
        // if a radio is removed (maybe extracted by the user), or added
        // we initiate a cancellation of transfer and inform the GUI.
        //
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            Logger.Log(LogLevel.Info, "DataDownloadScreen - enter RadioManagerListUpdate " + e.RadioUpdateType + " " + this.transferring);

            // did somebody just pull a radio?
            if (e.RadioUpdateType == RadioListUpdateType.REMOVED)
            {
                // A removal while the ReconnectItem is current does not cancel. Only removals
                // during the other items do.
                if (this.transferring && currentTransferItem != null && !(currentTransferItem is ReconnectItem))
                    this.CancelTransfer(e.ModifiedRadio, this.currentTransferItem.StatusLabel, Resources.RadioDisconnectedDuringTransferMessage);
            }

            Logger.Log(LogLevel.Info, "DataDownloadScreen - done RadioManagerListUpdate");
        }

        /// <summary>
        /// Method that cancels the ongoing transfer gracefully thread wise.
        /// </summary>
        public void CancelTransfer(string errorDetails)
        {
            // Uses the failure label of the item in progress. It stays empty when no item is
            // current.
            string errorMessage = string.Empty;

            // if we have a current tranfer item set, use it.  Otherwise the transfer has already
            // finished and we won't be using it anyway
            if (this.currentTransferItem != null)
                errorMessage = this.currentTransferItem.FailureLabel;

            this.CancelTransfer(errorMessage, errorDetails);
        }

        /// <summary>
        /// Method that cancels the ongoing transfer gracefully thread wise.
        /// </summary>
        private void CancelTransfer(string errorMessage, string errorDetails)
        {
            Logger.Log(LogLevel.Info_Critical, "DataDownload Begin Cancel Transfer");

            try
            {
                if (this.transferThread != null)
                {
                    // Abort raises ThreadAbortException in the last stored thread. A catch block
                    // can observe it, but the runtime rethrows it when that block ends.
                    this.transferThread.Abort();
                    this.transferThread = null;
                    TriggerErrorStateEntry(errorMessage, errorDetails);

                    // Raised only when a thread was held. If transferThread is already null,
                    // nothing is reported.
                    this.OnTransferComplete(EventArgs.Empty);
                }
            }
            catch(Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "DataDownload Cancel Transfer encouters exception " + e.Message);               
            }

            Logger.Log(LogLevel.Info_Critical, "DataDownload End Cancel Transfer");
        }

        /// <summary>
        /// Method that cancels the ongoing transfer gracefully thread wise.
        /// </summary>
        private void CancelTransfer(SPRRadio radio, string errorMessage, string errorDetails)
        {
            // Per-radio variant. It reports through OnErrorStateEntered with the radio's port name
            // instead of OnCancelStateEntered.
            Logger.Log(LogLevel.Info_Critical, "DataDownload Begin Cancel Transfer");

            try
            {
                if (this.transferThread != null)
                {
                    this.transferThread.Abort();
                    this.transferThread = null;
                    TriggerErrorStateEntry(radio ,errorMessage, errorDetails);

                    this.OnTransferComplete(EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Info_Critical, "DataDownload Cancel Transfer encounters exception " + e.Message);
            }

            Logger.Log(LogLevel.Info_Critical, "DataDownload End Cancel Transfer");
        }

        /// <summary>
        /// Reports once through OnCancelStateEntered. Exceptions from stopping async status are
        /// swallowed so that the callback and the flag reset still happen.
        /// </summary>
        private void TriggerErrorStateEntry(string errorMessage, string errorDetails)
        {
            try
            {
                // return the selected radio in a list.
                IEnumerable<SPRRadio> radios = radioManager.ConnectedRadios.AsEnumerable().Where(radio => radio.Selected);
                List<SPRRadio> selectedRadios = radios.ToList<SPRRadio>();

                foreach (SPRRadio ConnectedRadio in selectedRadios)
                {
                    if (this.stopAsyncStatus && ConnectedRadio != null && ConnectedRadio.Connected)
                    {
                        radioManager.CurrentRadio.AsyncStatus(false);
                    }
                }
            }
            catch 
            {
            }

            this.callback.OnCancelStateEntered(errorMessage, errorDetails);
            this.transferring = false;
        }

        /// <summary>
        /// radio must not be null. The check inside the try guards only the async-status call, and
        /// the report below dereferences it.
        /// </summary>
        private void TriggerErrorStateEntry(SPRRadio radio ,string errorMessage, string errorDetails)
        {
            try
            {
                if (this.stopAsyncStatus && radio != null && radio.Connected)
                {
                    radio.AsyncStatus(false);
                }
            }
            catch
            {
            }

            this.callback.OnErrorStateEntered(radio.HostControlPortName , errorMessage, errorDetails);
            // The other radios may still be transferring: the coordinating thread clears the flag
            // once every worker has ended.
        }
		
        // the actual transfer process operates in a thread and has
        // as a parameter, the ConnectedRadio object.
        private void TransferProcess(object radio)
        {
            // Per-radio worker. Items run in list order, and the first failure skips the remaining
            // items for this radio only. It always ends by signalling its port's event, which
            // releases the coordinator's WaitAll.
            Logger.Log(LogLevel.Info_Critical, "DataDownloader: start TransferProcess");

            // StartTransferProcess always passes an SPRRadio here, so the cast does not yield
            // null.
            SPRRadio ConnectedRadio = radio as SPRRadio;
            int transferredItemCount = 0;
            int remainingItemCount = 0;
            try
            {
                currentTransferItem = null;

                // get updated time
                this.transferStartTime = DateTime.Now;

                this.callback.OnWaitStateEntered(string.Empty);
                remainingItemCount = this.itemsToTransfer.Count;

                // perform each download item
                foreach (IDownloadItem downloadItem in this.itemsToTransfer)
                {
                    currentTransferItem = downloadItem;

                    // capture time that this item starts
                    this.transferItemStartTime = DateTime.Now;

                    // Juggling threads can sometimes cause UI methods to go out
                    // of sync with progress bars.  A brief nap should help keep
                    // everything in sync
                    if (!(downloadItem is SoundsDownloadItem))
                    {
                        System.Threading.Thread.Sleep(100);
                    }

                    try
                    {
                        // update the UI dialog to indicate we are entering the transferring state
                        string statusLabel = string.Format(downloadItem.StatusLabel, ConnectedRadio.HostControlPortName);
                        if (downloadItem is SoundsDownloadItem)
                        {
                            StringBuilder sb = new StringBuilder(statusLabel);
                            // Appends the 1-based position and the total, e.g. label + "3 of 12" for
                            // the third of twelve items. Non-sound items count toward both numbers.
                            sb.Append(transferredItemCount + 1);
                            sb.Append(" of ");
                            sb.Append(itemsToTransfer.Count);
                            statusLabel = sb.ToString();
                        }
                        this.callback.OnTransferringStateEntered(ConnectedRadio.HostControlPortName, statusLabel);
                        Logger.Log(LogLevel.Info_Critical, "DataDownloader: start " + statusLabel);



                        // The reconnection callback fires before the ReconnectItem transfer begins.
                        if (downloadItem is ReconnectItem)
                            this.callback.InitializeReconnection(string.Empty);

                        // (as appropriate for each item!) perform the actual download
                        downloadItem.PerformTransfer(ConnectedRadio);

                        // transfer succeeded. let's update the dialog
                        if (!(downloadItem is SoundsDownloadItem))
                        {
                            this.callback.OnSuccessStateEntered(ConnectedRadio.HostControlPortName, downloadItem.SuccessLabel);
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    catch (RadioException radioException)
                    {
                        string lastSuccessfulXferItem = string.Empty;
                        if (currentTransferItem != null)
                        {
                            // Holds the FailureLabel of the item that just threw.
                            lastSuccessfulXferItem = currentTransferItem.FailureLabel;
                        }

                        string errorDetails = radioException.Message;
                        if (radioException.InnerException != null)
                        {
                            // Joined as "outer. inner", e.g. "Timeout. Port closed".
                            errorDetails = errorDetails + ". " + radioException.InnerException.Message;
                        }

                        // something failed, and an exception was thrown
                        this.TriggerErrorStateEntry(ConnectedRadio, lastSuccessfulXferItem, errorDetails);
                        Logger.Log(LogLevel.Error, "DataDownloader: RadioException - " + errorDetails);
                        // Every severity except NONFATAL goes to the callback's HandleRadioException.
                        // The error report above is made in every case.
                        if (radioException.Severity != Severity.NONFATAL)
                        {
                            if (ConnectedRadio != null)
                            {
                                this.callback.HandleRadioException(radioException, ConnectedRadio);
                            }
                        }

                        // Stops this radio's remaining items. Other radios' workers continue.
                        break;
                    }
                    catch (OutOfMemoryException memoryException)
                    {
                        string lastSuccessfulXferItem = string.Empty;
                        if (currentTransferItem != null)
                        {
                            lastSuccessfulXferItem = currentTransferItem.FailureLabel;
                        }

                        // The resource text is prefixed to the message. The stack trace goes to the
                        // log only.
                        string errorDetails = Resources.OutOfMemoryError + " " + memoryException.Message;
                        // something failed, and an exception was thrown
                        this.TriggerErrorStateEntry(ConnectedRadio, lastSuccessfulXferItem, errorDetails);
                        Logger.Log(LogLevel.Error, "DataDownloader: " + ConnectedRadio.HostControlPortName + ": OutOfMemoryException Message - " + memoryException.Message);
                        Logger.Log(LogLevel.Error, "DataDownloader: " + ConnectedRadio.HostControlPortName + ": OutOfMemoryException Stack - " + memoryException.StackTrace);
                        break;
                    }
                    catch (Exception e)
                    {
                        string lastSuccessfulXferItem =string.Empty;
                        if (currentTransferItem != null)
                        {
                            lastSuccessfulXferItem = currentTransferItem.FailureLabel;
                        }

                        string errorDetails = e.Message;
                        if (e.InnerException != null)
                        {
                            errorDetails = errorDetails + ". " + e.InnerException.Message;
                        }

                        // something failed, and an exception was thrown
                        this.TriggerErrorStateEntry(ConnectedRadio, lastSuccessfulXferItem, errorDetails);
                        Logger.Log(LogLevel.Info_Critical, "DataDownloader:  "+ ConnectedRadio.HostControlPortName + ": General Exception - " + errorDetails);
                        break;
                    }

                    // Counts only items that finished without an exception.
                    transferredItemCount++;
                    remainingItemCount--;
                }

                currentTransferItem = null;

                // Completion is reported only when every item succeeded. A failed radio was already
                // reported through TriggerErrorStateEntry.
                if (transferredItemCount == this.itemsToTransfer.Count)
                {
                    this.callback.OnCompletedStateEntered(ConnectedRadio.HostControlPortName , Resources.DownloadSuccessMessage);
                }

                this.OnTransferComplete(EventArgs.Empty);

                Logger.Log(LogLevel.Info_Critical, "DataDownloader: " + ConnectedRadio.HostControlPortName + ": end transfer process");
            }
            finally
            {
                // Must stay the last step and must be reached on every way out of the loop. The key
                // exists because it was added before this thread started.
                dictPortEvent[ConnectedRadio.HostControlPortName].Set();  
            }
        }

        /// <summary>
        /// Returns at once before the first start and after a cancel, when transferThread is null.
        /// Only the last stored thread is joined.
        /// </summary>
        public void JoinOnTransfer()
        {
            Thread thread = transferThread;
            if (thread != null)
            {
                thread.Join();
            }
        }
		#endregion
        #region IDispose
        /// <summary>
        /// Disposes every item and empties the shared list, so no further transfer has anything to
        /// send.
        /// </summary>
        public void Dispose()
        {
            callback.DownloadManager = null;
            // stop monitoring the radio manager list
            radioManager.ListUpdate -= radioListHandler;
            // remove the transfer item references
            foreach (IDownloadItem item in this.itemsToTransfer)
            {
                item.Dispose();
            }
            this.itemsToTransfer.Clear();
        }
        #endregion
    }
}
