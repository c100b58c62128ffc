/*
 * Download step that sends one sound image of a given type to the radio through SetSound.
 * DataDownloader treats this type differently in three ways. It skips the 100 ms pause before the
 * item. It appends a "count of total" counter to StatusLabel, where the count is items already
 * finished and the total is the whole list, so the third item of five shows "2 of 5". It does not
 * enter the success state after the item.
 */
using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using TorteMex.SUS.DownloadItems.Properties;


namespace TorteMex.SUS.DownloadItems
{
    public class SoundsDownloadItem : IDownloadItem, IDisposable
    {
        private byte[] soundData = null;
        private ushort soundType;

        public SoundsDownloadItem(byte[] soundData, ushort soundType)
        {
            this.soundData = soundData;
            this.soundType = soundType;
        }

        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {
                return Resources.UpdateSoundsTransferSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.UpdateSoundsTransferErrorMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.UpdateSoundsTransferInProgressMessage;
            }
        }

        public void PerformTransfer(SPRRadio radio)
        {
            radio.SetSound(soundType, soundData);

        }

        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            if (soundData != null)
            {
                soundData = null;
            }
        }

        #endregion
    }
}
