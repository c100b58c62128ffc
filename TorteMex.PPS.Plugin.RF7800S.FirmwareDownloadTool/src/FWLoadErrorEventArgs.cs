/*
 * Tells subscribers which port failed and which kind of failure occurred. RaiseDownloadErrorEvent
 * delivers it to DownloadError handlers under a lock, then logs the enum name together with the
 * port.
 */
using System;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    public class FWLoadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Each member name reaches the log verbatim through ToString, so renaming a member changes
        /// the log text.
        /// </summary>
        public enum ErrorType
        {
            UnknownError,
            SerialPortOpenError,
            LostCommunicationError,
            AuthenticationError,
            FirmwareTransferError,
            ResetError
        }

        private ErrorType m_error;
        private string m_portName = string.Empty;

        public FWLoadErrorEventArgs(string portName, ErrorType error)
        {
            m_portName = portName;
            m_error = error;
        }

        public string PortName
        {
            get
            {
                return m_portName;
            }
        }

        public ErrorType Error
        {
            get
            {
                return m_error;
            }
        }
    }
}
