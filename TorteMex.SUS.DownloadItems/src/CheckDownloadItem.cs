/*
 * Download step that asks the radio to check its fill and carries no payload of its own.
 * DataDownloader shows its three labels before the call, after success or on failure.
 */
using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{
    public class CheckDownloadItem: IDownloadItem, IDisposable
    {
        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {
                return Resources.CheckFillSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.CheckFillErrorMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.CheckFillInProgressMessage;
            }
        }

        public void PerformTransfer(SPRRadio radio)
        {
            radio.CheckFill();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The item holds no data, so there is nothing to release.
        /// </summary>
        public virtual void Dispose()
        {

        }

        #endregion
    }
}
