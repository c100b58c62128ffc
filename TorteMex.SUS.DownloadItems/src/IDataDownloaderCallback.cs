using System;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Interfaces.Status;

namespace TorteMex.SUS.DownloadItems
{
    /// <summary>
    /// This interface was designed as a callback service
    /// for the DataDownloader class. In this manner the
    /// callback handler's implementation of this interface
    /// should locally store a reference to the downloader
    /// instance. In this manner, access to the transfer
    /// process is made possible in addition to the
    /// capability to respond to transfer notifications
    /// </summary>
    public interface IDataDownloaderCallback
    {

        #region Method Declarations
        /// <summary>
        /// Gets/Sets the download manager through the callback class
        /// POSTCONDITION: the download manager reference is set
        /// to the same reference as used in downloader to fire 
        /// the download transactions. Only one reference to this
        /// should exist and any containers wishing to check the
        /// status of the downloader should perform that work
        /// within the callback instance class.
        /// </summary>
		DataDownloader DownloadManager
        {
            // DataDownloader sets this in its constructor and clears it to null in Dispose.
            // Implementations must accept null.
            get;
            set;
        }

        /// <summary>
        /// Shows a Message Box with the given Message
        /// </summary>
        /// <param name="errorMessage"></param>
        void ShowMessage(string errorMessage);

        /// <summary>
        /// Handle Radio Exception during Download
        /// </summary>
        void HandleRadioException(RadioException radioException, SPRRadio theRadio);

        /// <summary>
        /// Sets the Progress bar with the appropriate State
        /// </summary>
        /// <param name="progressType"></param>
        void SetProgress(ProgressReportType progressType);

        /// <summary>
        /// Update the screen controls to notify the user
        /// that the system is handling other concurrent
        /// processes or has encountered a wait state.
        /// This state is special in that the element will
        /// not close until the transfer is complete
        /// </summary>
        void OnWaitStateEntered(string status);

        /// <summary>
        /// Update the screen controls to notify the user
        /// that the system is in a transfer state
        /// The transfer state is special in that the
        /// element will not close until the transfer
        /// has terminated through a success or error
        /// state.
        /// </summary>
        void OnTransferringStateEntered(string status);

        /// <summary>
        /// Update the screen controls to notify the user
        /// that the system has completed the transfer
        /// operations. This operation specifically
        /// triggers the closing behavior of the element
        /// to allow users the active close operation.
        /// </summary>
        void OnCompletedStateEntered(string status);

        /// <summary>
        /// Update the screen controls to notify the user
        /// that the system has transferred a single item
        /// with success. This state does not trigger any
        /// closing behavior.
        /// </summary>
        /// <param name="status"></param>
        void OnSuccessStateEntered(string status);

        /// <summary>
        /// Update the screen controls to notify the user
        /// that transfer processes have an error. This
        /// state triggers the active close behavior of
        /// the element to allow the users approach to
        /// the error.
        /// </summary>
        void OnErrorStateEntered(string status, string details);

        /// <summary>
        /// DataDownloader always passes an empty string, once at the start of each batch.
        /// </summary>
        void InitializeFirmwareList(string message);

        /// <summary>
        /// Subscribed to the radio's firmware progress event only while a firmware item runs. It is
        /// raised on the radio's thread.
        /// </summary>
        void RadioFirmwareDownloadUpdate(object sender, RadioFirmwareDownloadEventArgs e);

        #endregion
    }
}
