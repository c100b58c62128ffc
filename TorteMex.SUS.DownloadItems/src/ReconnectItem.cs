/*
 * Download step that resets the radio, then blocks until RadioManager reports a connected,
 * authenticated radio again, or fails after a timeout. DataDownloader's disconnect handler does
 * not cancel the transfer while this item is current, so the disconnect caused by the reset leaves
 * the batch running.
 */
using System;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Utility;
using System.Threading;
using TorteMex.SUS.Radio;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{
    public class ReconnectItem : IDownloadItem, IDisposable
    {
        private RadioManager radioManager = null;

        public ReconnectItem()
        {
            radioManager = RadioManager.GetInstance();
        }

        /// <summary>
        /// A fixed 35-second figure that depends on neither the radio nor the polling timeout.
        /// </summary>
        public TimeSpan EstimatedProcessingTime()
        {
            //simple way might not always be right 
           TimeSpan Time = new TimeSpan(0, 0, 35);
            return Time;
        }

        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {
                return Resources.RadioReconnectSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.RadioReconnectErrorMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.RadioReconnectStatusMessage;
            }
        }

        public void PerformTransfer(SPRRadio radio)
        {
            //DataDownloader catches exceptions from radio.Reset()
            radio.Reset();
            //KindaHack-No API query to see when zio and munge are back and running
            Thread.Sleep(500);
            // Measured in milliseconds. Polling every 100 ms allows at most 1500 checks, about 150
            // seconds after the initial half-second pause.
            int timeOut = 150000; 
            while ( (timeOut > 0) && !IsRadioBackFromReset)
            {
                Thread.Sleep(100);
                timeOut = timeOut - 100;
            }
            if (timeOut <= 0)
            {
                // With Suppressible severity, DataDownloader still enters the error state with
                // FailureLabel but does not call HandleRadioException. It makes that call only for
                // Severity.Error.
                throw new RadioException( Severity.Suppressible, Resources.RadioReconnectErrorMessage );
            }
        }
        #endregion

        #region IDisposable Members
        public virtual void Dispose()
        {
            radioManager = null;
        }
        #endregion
        private bool IsRadioBackFromReset
        {
            get
            {
                bool isBackFromReset = false;
                // Each poll reads the manager's current radio rather than the radio passed to
                // PerformTransfer. A null radio counts as not back, and the radio must be both
                // connected and authenticated.
                SPRRadio radio = radioManager.CurrentRadio;
                if (radio != null)
                {
                    if (radio.Connected)
                    {
                        if (radio.Authenticated)
                        {
                            isBackFromReset = true;
                        }
                    }
                }
                return isBackFromReset;
            }
        }
    }
}
