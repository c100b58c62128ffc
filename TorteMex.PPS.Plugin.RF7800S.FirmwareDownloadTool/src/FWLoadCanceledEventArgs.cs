/*
 * Names the port whose download was canceled. RaiseCanceledEvent hands it to DownloadCanceled
 * handlers, then logs that port.
 */
namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    public class FWLoadCanceledEventArgs
    {
        private string m_portName = string.Empty;

        public FWLoadCanceledEventArgs(string portName)
        {
            m_portName = portName;
        }

        public string PortName
        {
            get
            {
                return m_portName;
            }
        }
    }
}
