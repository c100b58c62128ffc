using System.Windows.Forms;
using Jalvelin.Utility.Config;

namespace GarleNex
{
    public class ThirdPartyConfigItem
    {
        #region Member Variables
        /// <summary>
        /// The member order matters: the preferences panel uses each member's numeric value as the
        /// format combo box index, and the file stores the member name.
        /// </summary>
        public enum InterfaceType
        {
            /// <summary>
            /// Numeric value 0, so a new item defaults to this interface.
            /// </summary>
            FALCON_II,
            COT
        }
	    
        /// <summary>
        /// Display name of this SA consuming application
        /// </summary>
        protected string m_sName = string.Empty;

        /// <summary>
        /// True if this SA consuming application is hosted locally within this PC
        /// False if this SA consuming application is remotely hosted
        /// </summary>
        protected bool m_bLocallyInstalled;

        /// <summary>
        /// Specifies the path of the third party application. If the application is not
        /// locally installed this parameter will be ignored.
        /// </summary>
        protected string m_sPath = string.Empty;

        /// <summary>
        /// Destination IP Address for packets. If the application is hosted
        /// locally the address will be set to 127.0.0.1 (the loop back address)
        /// </summary>
        protected string m_sDestinationIP = string.Empty;

        /// <summary>
        /// The port from which UDP messages are received from the SA consuming application.
        /// Given the future expansion capabilities of this system, this feature is preserved.
        /// Currently, 0 is specified to indicate that we do not listen for messages from these
        /// applications
        /// </summary>
        protected string m_sReceivePort = string.Empty;

        /// <summary>
        /// The port to which UDP messages are sent to the SA consuming application.
        /// </summary>
        protected string m_sTransmitPort = string.Empty;

        /// <summary>
        /// Interface type
        /// </summary>
        protected InterfaceType m_sInterface;

        #endregion

        #region Public Properties

        /// <summary>
        /// Application Name
        /// </summary>
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        /// <summary>
        /// True if application is local, false if remote
        /// </summary>
        public bool LocallyInstalled
        {
            get { return m_bLocallyInstalled; }
            set { m_bLocallyInstalled = value; }
        }

        /// <summary>
        /// Path of third party application if locally installed
        /// </summary>
        public string Path
        {
            get { return m_sPath; }
            set { m_sPath = value; }
        }

        /// <summary>
        /// IP Address of remotely hosted application
        /// </summary>
        public string DestinationIP
        {
            get { return m_sDestinationIP; }
            set { m_sDestinationIP = value; }
        }

        /// <summary>
        /// Return port of third party application, which will be looped
        /// back to SOLBENIA at the TransmitPort.
        /// </summary>
        public string RecievePort
        {
            // Kept as a string because the config file stores it as text; the preferences panel
            // converts it with Convert.ToInt32, so the text must be a whole number.
            get { return m_sReceivePort; }
            set { m_sReceivePort = value; }
        }

        /// <summary>
        /// Port of third party application from which it receives SA Reports
        /// </summary>
        public string TransmitPort
        {
            // Also stored as text; the preferences panel writes it from a 0 to 65535 spinner.
            get { return m_sTransmitPort; }
            set { m_sTransmitPort = value; }
        }


        /// <summary>
        /// Interface type
        /// </summary>
        public InterfaceType Interface
        {
            get { return m_sInterface; }
            set { m_sInterface = value; }
        }

        #endregion

    }
}
