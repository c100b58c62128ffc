using System.Xml;
using TorteMex.PPS.Plugin.RF7800S.Radio;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    #region RadioStatusResponse
    /// <summary>
    /// Class that defines the radio response.
    /// </summary>
    public class RadioStatusResponse : StatusResponse
    {
        #region Fields
        /// <summary>
        /// Node name for the serial number xml node
        /// </summary>
        private const string SerialNumberNodeName = "serial_num";

        /// <summary>
        /// Node name for the software version xml node
        /// </summary>
        private const string SoftwareVersionNodeName = "control_software_version";

        /// <summary>
        /// Node name for the LEM software version xml node
        /// </summary>
        private const string LemSoftwareVersionNodeName = "lem_software_version";
        
        /// <summary>
        /// Valid status flag
        /// </summary>
        private bool responseValid;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the serial number of the radio
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the software version of the radio
        /// </summary>
        public string SoftwareVersion { get; private set; }

        /// <summary>
        /// Holds firmware version data structure for Radios.
        /// </summary>
        private RadioFirmwareVersion parsedFirmwareVersion;
        #endregion Properties

        #region Constructor

        /// <summary>
        /// RadioStatusResponse constructor for radios
        /// </summary>
        /// <param name="responseNode">Response node from the radio</param>
        public RadioStatusResponse(XmlNode responseNode)
            : base(responseNode)
        {
            // Validate the xml sent back to this device
            this.responseValid = true;
            // Only the base check runs here, since responseValid was just set true.
            if (this.IsValid())
            {
                this.ParseXml();
            }
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Checks if the response is valid or not
        /// </summary>
        /// <returns>true if the response is valid</returns>
        public override bool IsValid()
        {
            // False when the base check fails or any expected node is missing during parsing.
            return base.IsValid() && this.responseValid;
        }

        /// <summary>
        /// Parse the response data
        /// </summary>
        private void ParseXml()
        {
            try
            { 
                // A missing status, serial or version node gives null and a
                // NullReferenceException, caught below to mark the response invalid.
                XmlElement statusNode = this.responseDocument.SelectSingleNode(STATUS_NODENAME) as XmlElement;
                XmlElement serialNode = statusNode.SelectSingleNode(SerialNumberNodeName) as XmlElement;
                this.SerialNumber = serialNode.InnerText;

                XmlElement softwareNode = statusNode.SelectSingleNode(SoftwareVersionNodeName) as XmlElement;
                this.SoftwareVersion = softwareNode.InnerText;

                // Read but not used; a missing LEM node does not invalidate the response.
                XmlElement lemSoftwareNode = statusNode.SelectSingleNode(RadioStatusResponse.LemSoftwareVersionNodeName) as XmlElement;

                //parse software version to enum
                this.parsedFirmwareVersion = new RadioFirmwareVersion();
                // A version that does not parse leaves no error; the response stays valid.
                RadioFirmwareVersion.TryParse(this.SoftwareVersion, out this.parsedFirmwareVersion);
            }
            catch
            {
                this.responseValid = false;
            }
        }
        #endregion Methods
    }
    #endregion RadioStatusResponse
}
