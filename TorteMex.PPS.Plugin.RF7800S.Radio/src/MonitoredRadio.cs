/*
 * Holds the port name, serial port and credentials for one monitored radio. It only stores values
 * and checks none of them; the four-argument constructor fills every field at once.
 */
using System.IO.Ports;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    public class MonitoredRadio
    {
        private string m_portName;
        private SerialPort m_port;
        private string m_username;
        private string m_password;

        public MonitoredRadio(string portName, SerialPort port, string username, string password)
        {
            m_portName = portName;
            m_port = port;
            m_username = username;
            m_password = password;
        }

        /// <summary>
        /// Every field stays null until its property is set.
        /// </summary>
        public MonitoredRadio()
        {
        }

        public string PortName
        {
            get {return m_portName; }
            set { m_portName = value; }
        }

        public SerialPort Port
        {
            get { return m_port; }
            set { m_port = value; }
        }

        public string Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }
    }
}
