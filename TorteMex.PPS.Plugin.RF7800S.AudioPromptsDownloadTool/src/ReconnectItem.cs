/*
 * Turns a radio reset into a download step that blocks until the radio manager reports the radio
 * back. PerformTransfer subscribes to ListUpdate, resets the radio and waits on a reset event; the
 * handler sets that event when a radio is added and the list is valid. The subscription is removed
 * in a finally block, so it ends on success, on timeout or on an exception from the reset.
 */
using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;
using System;
using System.Threading;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Download item that resets the radio and waits for it to reconnect.
    /// </summary>
    public class ReconnectItem : IDownloadItem, IDisposable
    {
        private RadioManager radioManager;
        private ManualResetEvent radioReconnected;
        private EventHandler<RadioListUpdateEventArgs> radioConnectionDelegate;

        public ReconnectItem()
        {
            radioManager = RadioManager.GetInstance();
            radioReconnected = new ManualResetEvent(false);
            // Stored once so that the same delegate instance is both added and removed in
            // PerformTransfer.
            radioConnectionDelegate = this.RadioManagerListUpdate;
        }

        #region IDownloadItem Members

        public TimeSpan EstimatedProcessingTime()
        {
            // A 35-second estimate, far below the five-minute limit the wait actually enforces.
            TimeSpan time =  new TimeSpan(0, 0, 35);
            return time; 
        }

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
            radioManager.ListUpdate += this.radioConnectionDelegate;
            try
            {
                radio.Reset();
                // Clears any signal left from an earlier transfer before the wait starts.
                radioReconnected.Reset();
                // 300000 ms is five minutes; if the wait times out, the step fails with a fatal
                // RadioException.
                if (!radioReconnected.WaitOne(300000))
                {
                    throw new RadioException(Severity.FATAL, Resources.RadioReconnectErrorMessage);
                }
            }
            finally
            {
                radioManager.ListUpdate -= this.radioConnectionDelegate;
            }
        }
        #endregion

        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {

            // Any added radio that leaves the list valid ends the wait, not only the radio that
            // was reset.
            if (e.RadioUpdateType == RadioListUpdateType.ADDED &&
                e.Validity == RadioListValidity.VALID)
            {
                radioReconnected.Set();
            }
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            radioReconnected = null;
            radioConnectionDelegate = null;
            radioManager = null;
        }

        #endregion

    }
}
