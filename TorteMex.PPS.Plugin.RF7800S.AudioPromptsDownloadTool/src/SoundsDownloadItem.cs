using System;
using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Class to download the selected sounds to the SPR radio.
    /// </summary>
    public class SoundsDownloadItem : IDownloadItem, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Contains the sound data to be downloaded to the SPR radio.
        /// </summary>
        private byte[] soundData;

        /// <summary>
        /// Contains the sound type of the downloaded sounds to the SPR radio.
        /// </summary>
        private ushort soundType;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SoundsDownloadItem class.
        /// </summary>
        /// <param name="soundData">
        /// Contains the sound data to be downloaded to the SPR radio.
        /// </param>
        /// <param name="soundType">
        /// Contains the sound type of the downloaded sounds to the SPR radio.
        /// </param>
        public SoundsDownloadItem(byte[] soundData, ushort soundType)
        {
            // The array is stored by reference, not copied, so the caller must not change it
            // before the transfer runs.
            this.soundData = soundData;
            this.soundType = soundType;
        }
        #endregion Constructor

        #region IDownloadItem Interface Members

        /// <summary>
        /// Gets the success message to be displayed when download succeeds. 
        /// This is the interface implementation of success label.
        /// </summary>
        /// <value>Value containing the message to be dispalyed.</value>
        public string SuccessLabel
        {
            get
            {
                return Resources.UpdateSoundsTransferSuccessMessage;
            }
        }

        /// <summary>
        /// Gets the failure message to be displayed when download fails. 
        /// This is the interface implementation of failure label.
        /// </summary>
        /// <value>Value containing the message to be dispalyed.</value>
        public string FailureLabel
        {
            get
            {
                return Resources.UpdateSoundsTransferErrorMessage;
            }
        }

        /// <summary>
        /// Gets the status message to be displayed during download. 
        /// This is the interface implementation of status label.
        /// </summary>
        /// <value>Value containing the message to be dispalyed.</value>
        public string StatusLabel
        {
            get
            {
                return Resources.UpdateSoundsTransferInProgressMessage;
            }
        }

        /// <summary>
        /// This method performs the download to Radio. This is the interface 
        /// implementation.
        /// </summary>
        /// <param name="radio">Value containing the instance of 
        /// SPRRadio.</param>
        public void PerformTransfer(SPRRadio radio)
        {
            // The sound type goes along with the raw data, so one radio call sends a whole prompt.
            radio.SetSound(soundType, soundData);
        }

        /// <summary>
        /// This method performs any cleanup necessary to release resources.
        /// This method will only be called after PerformTransfer has been 
        /// called. This is the interface implementation.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose only drops the reference to the sound data so it can be collected; after
            // that, PerformTransfer would pass null.
            if (soundData != null)
            {
                soundData = null;
            }
        }

        #endregion IDownloadItem Interface Members
    }
}
