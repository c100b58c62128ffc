/*
 * Download step that sends a fill, held as an XmlNode, to the radio through SetFill, with labels
 * for the in-progress, success and failure screens.
 */
using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using System.Xml;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{
    public class FillDownloadItem: IDownloadItem, IDisposable
    {
        /// <summary>
        /// The constructor sets this and Dispose drops the reference. A PerformTransfer call after
        /// Dispose passes null to SetFill.
        /// </summary>
        private XmlNode fillData = null;

        public FillDownloadItem(XmlNode fillData)
        {
            this.fillData = fillData;
        }

        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {
                return Resources.FillTransferSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.FillTransferErrorMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.FillTransferInProgressMessage;
            }
        }

        /// <summary>
        /// DataDownloader catches any exception thrown here, reports FailureLabel with the
        /// exception text and stops the remaining items.
        /// </summary>
        public void PerformTransfer(SPRRadio radio)
        {
            radio.SetFill(fillData);
        }

        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            if (fillData != null)
            {
                fillData = null;
            }
        }

        #endregion
    }
}
