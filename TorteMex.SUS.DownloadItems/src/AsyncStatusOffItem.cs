/*
 * Download step that switches off the radio's asynchronous status reporting. When DataDownloader
 * reaches this item it sets a flag. If a later step fails, or the transfer is cancelled,
 * DataDownloader then calls AsyncStatus(true) on a still-connected radio to turn reporting back
 * on.
 */
using System;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{
    public class AsyncStatusOffItem : IDownloadItem, IDisposable
    {
        private RadioManager radioManager = null;

        public AsyncStatusOffItem()
        {
            radioManager = RadioManager.GetInstance();
        }

        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {       
                return Resources.AsyncStatusOffSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.AsyncStatusOffErrorMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.AsyncStatusOffMessage;
            }
        }

        /// <summary>
        /// Turns off the asynchronous status reporting of the radio.
        /// </summary>
        public void PerformTransfer(SPRRadio radio)
        {
            // Passing false turns reporting off on the radio that DataDownloader reads from
            // RadioManager just before this call.
            radio.AsyncStatus(false);
        }
        #endregion

        #region IDisposable Members
        public virtual void Dispose()
        {
            radioManager = null;
        }
        #endregion
    }
}
