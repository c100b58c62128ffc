/*
 * Download step that sends key data, held as an XmlNode, to the radio through its Keys call, with
 * labels for the status screens.
 */
using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using System.Xml;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{
    public class KeysDownloadItem: IDownloadItem, IDisposable
    {
        /// <summary>
        /// The constructor sets this once and Dispose releases it. DataDownloader.Dispose disposes
        /// every item in its list.
        /// </summary>
        private XmlNode keyData = null;

        public KeysDownloadItem(XmlNode keyData)
        {
            this.keyData = keyData;
        }

        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {
                return Resources.KeysTransferSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.KeysTransferErrorMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.KeysTransferInProgressMessage;
            }
        }

        /// <summary>
        /// Exceptions propagate to DataDownloader, which reports FailureLabel with the exception
        /// message and stops the remaining items.
        /// </summary>
        public void PerformTransfer(SPRRadio radio)
        {
            radio.Keys(keyData);
        }

        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            if (keyData != null)
            {
                keyData = null;
            }
        }

        #endregion
    }
}
