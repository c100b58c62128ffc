/*
 * Carries a port name and a flag saying whether that port's download may be canceled.
 * RaiseCanBeCanceledEvent in FirmwareDownloadManager passes it to DownloadCanBeCanceled handlers
 * under a lock, then logs "can" or "cannot" from the flag.
 */
using System;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    public class FWLoadCanBeCanceledEventArgs : EventArgs
    {
        private string m_portName = string.Empty;
        private Boolean m_canBeCanceled;
            
        public FWLoadCanBeCanceledEventArgs(string portName, Boolean canBeCanceled)
        {
            m_portName = portName;
            m_canBeCanceled = canBeCanceled;
        }

        public string PortName
        {
            get
            {
                return m_portName;
            }
        }

        public Boolean CanBeCanceled
        {
            get
            {
                return m_canBeCanceled;
            }
        }

    }
}
