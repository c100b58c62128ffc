/*
 * Download step that sends role data, held as an XmlNode, to the radio through its Role call, with
 * labels for the in-progress, success and failure screens.
 */
using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using System.Xml;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{
    public class RoleDownloadItem: IDownloadItem, IDisposable
    {
        /// <summary>
        /// Held from construction until Dispose clears it. DataDownloader.Dispose disposes every
        /// item, and after that PerformTransfer would pass null.
        /// </summary>
        private XmlNode roleData = null;

        public RoleDownloadItem(XmlNode roleData)
        {
            this.roleData = roleData;
        }

        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {
                return Resources.RoleTransferSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.RoleTransferErrorMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.RoleTransferInProgressMessage;
            }
        }

        /// <summary>
        /// Exceptions propagate to DataDownloader, which shows FailureLabel and stops the remaining
        /// items.
        /// </summary>
        public void PerformTransfer(SPRRadio radio)
        {
            radio.Role(roleData);
        }

        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            if (roleData != null)
            {
                roleData = null;
            }
        }

        #endregion
    }
}
