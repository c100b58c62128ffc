/*
 * Holds a snapshot of one port's download: the current step, the firmware file, byte counts and
 * timings, plus two derived percentages. RaiseDownloadProgressEvent passes it to DownloadProgress
 * handlers under a lock. Every value is fixed at construction, and both percentages are recomputed
 * on each read.
 */
using System;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    public class FWLoadProgressEventArgs : EventArgs
    {
        public enum OperationType
        {
            UnknownOperation,
            OpeningSerialPort,
            Authenticating,
            LoadingFirmware,
            InitializingFirmware,
            ResettingRadio,
            WaitingForRadio,
            ReconnectingRadio
        }

        private OperationType m_currentOperation;
        private string m_portName = string.Empty;
        private string m_firmwareFilePath = string.Empty;
        private long m_bytesTransferred;
        private long m_totalBytesToTransfer;
        private TimeSpan m_elapsedTime;
        private TimeSpan m_expectedDuration;
        /// <summary>
        /// Has no getter and serves only as the denominator of PercentCompleteTime, kept apart from
        /// ExpectedDuration.
        /// </summary>
        private TimeSpan m_totalDuration;

        public FWLoadProgressEventArgs(string portName
            , OperationType currentOperation
            , string firmwareFilePath
            , long bytesWritten
            , long totalBytes
            , TimeSpan elapsedTime
            , TimeSpan expectedDuration
            , TimeSpan totalDuration)
        {
            m_portName = portName;
            m_currentOperation = currentOperation;
            m_firmwareFilePath = firmwareFilePath;
            // The constructor parameter bytesWritten is exposed as BytesTransferred.
            m_bytesTransferred = bytesWritten;
            m_totalBytesToTransfer = totalBytes;
            m_elapsedTime = elapsedTime;
            m_expectedDuration = expectedDuration;
            m_totalDuration = totalDuration;
        }

        public string PortName
        {
            get
            {
                return m_portName;
            }
        }

        public OperationType CurrentOperation
        {
            get
            {
                return m_currentOperation;
            }
        }

        public Int32 PercentCompleteTime
        {
            get
            {
                // Divides elapsed seconds by total seconds and scales the result to 100, and the
                // cast truncates. For example, 45 s of 120 s gives 37.5, which is reported as 37.
                // If elapsed time runs past the total, the value exceeds 100.
                return (Int32)((m_elapsedTime.TotalSeconds * 100.0) / m_totalDuration.TotalSeconds);
            }
        }

        public Int32 PercentCompleteData
        {
            get
            {
                // Uses integer long math, which truncates: 1500 of 4000 bytes gives 150000 / 4000
                // = 37. A zero total throws DivideByZeroException.
                return (Int32)((m_bytesTransferred * 100) / m_totalBytesToTransfer);
            }
        }

        public string FirmwareFilePath
        {
            get
            {
                return m_firmwareFilePath;
            }
        }

        public long BytesTransferred
        {
            get
            {
                return m_bytesTransferred;
            }
        }

        public long TotalBytesToTransfer
        {
            get
            {
                return m_totalBytesToTransfer;
            }
        }

        public TimeSpan ElapsedTime
        {
            get
            {
                return m_elapsedTime;
            }
        }

        public TimeSpan ExpectedDuration
        {
            // Neither percentage uses this value; PercentCompleteTime relies on the separate total
            // duration.
            get
            {
                return m_expectedDuration;
            }
        }
    }
}
