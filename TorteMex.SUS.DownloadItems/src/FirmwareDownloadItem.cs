/*
 * Download step that writes a firmware image to the radio and estimates how long the download and
 * the radio's processing will take. While this item runs, DataDownloader wires the radio's
 * FirmwareDownloadProgressUpdate event to the callback and sets batch-mode progress; a finally
 * block removes the handler. The version string only feeds the time estimate, and PerformTransfer
 * sends the bytes alone.
 */
using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.DownloadItems.Properties;

namespace TorteMex.SUS.DownloadItems
{
    public class FirmwareDownloadItem : IDownloadItem, IDisposable
    {
        private byte[] firmwareData = null;
        private string firmwareVersion = string.Empty;

        public FirmwareDownloadItem(byte[] firmwareData, string firmwareVersion)
        {
            this.firmwareData = firmwareData;
            this.firmwareVersion = firmwareVersion;
        }

        #region IDownloadItem Members
        public string SuccessLabel
        {
            get
            {
                return Resources.UpdateFirmwareScreenSuccessMessage;
            }
        }

        public string FailureLabel
        {
            get
            {
                return Resources.UpdateFirmwareScreenFailureMessage;
            }
        }

        public string StatusLabel
        {
            get
            {
                return Resources.UpdateFirmwareScreenProgressMessage;
            }
        }

        public void PerformTransfer(SPRRadio radio)
        {
            radio.SetFirmware(firmwareData);
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }

        /// <summary>
        /// Reading this after Dispose throws, because the image reference is then null.
        /// </summary>
        public int FirmwareLength
        {
            get 
            {
                return firmwareData.Length;
            }
        }

        /// <summary>
        /// Estimated full firmware download and processing time by extending the baud rate 
        /// calculation by the estimated processing time
        /// </summary>
        /// <returns>
        /// Estimated firmware download time
        /// </returns>
        public TimeSpan EstimatedProcessingTime()
        {
            // Get the baud rate (usually 115200), divide by 4 (10 bits / 40 bits), calculate number of packets 
            // (depends upon image size)
            ConfigurationManager cnfg = ConfigurationManager.GetInstance();
            // The preference is parsed outside the try block, so a non-numeric value throws from
            // this method instead of being ignored.
            int BaudRate = int.Parse(cnfg.GetPreferenceString(UserPreferences.BaudRate, "115200"));
            // Dividing the byte count by a quarter of the baud rate gives seconds, which
            // Convert.ToInt32 rounds. For example, a 460800-byte image at 115200 baud takes 460800
            // / 28800 = 16 seconds.
            int ConvertSecondsTransferred = Convert.ToInt32((firmwareData.Length) / (BaudRate / 4.0));
            TimeSpan Time = new TimeSpan(0, 0, ConvertSecondsTransferred);
            TimeSpan ProcessingTime;
            ProcessingTime = new TimeSpan();
            try
            {
                // Only the part before the first dot decides the extra time. If that part is not a
                // number, control lands in the catch and ProcessingTime stays zero.
                string[] versionNumbers = FirmwareVersion.Split('.');
                int firstNumber = int.Parse(versionNumbers[0]);
                if (firstNumber == 4)
                {// the 4 digit version
                    ProcessingTime = new TimeSpan(0, 2, 5);
                }
                else if (firstNumber <= 6)
                {// the older 3 digit version
                    ProcessingTime = new TimeSpan(0, 8, 30); // the old dtr
                }
                else //7, the new DTR
                {
                    ProcessingTime = new TimeSpan(0, 5, 30 );
                }
            }
            catch
            {
                //something odd so ignore
            }
            // For version 7.1 and the 16-second example, this returns 16 s + 5 min 30 s = 5 min 46
            // s.
            Time += ProcessingTime;
            return Time;
        }

        #endregion

        #region IDisposable Members
        public virtual void Dispose()
        {
            if (firmwareData != null)
            {
                firmwareData = null;
            }
        }
        #endregion
    }
}
