/*
 * Reports a finished download on one port, with the time it took. RaiseDownloadCompletedEvent
 * passes it to DownloadCompleted handlers under a lock, and its log line uses only the port name.
 */
using System;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    public class FWLoadCompletedEventArgs : EventArgs
    {
        private string m_portName = string.Empty;
        private TimeSpan m_elapsedTime;

        public FWLoadCompletedEventArgs(string portName, TimeSpan elapsedTime)
        {
            m_portName = portName;
            m_elapsedTime = elapsedTime;
        }

        public string PortName
        {
            get
            {
                return m_portName;
            }
        }

        public TimeSpan ElapsedTime
        {
            get
            {
                return m_elapsedTime;
            }
        }
    }
}
