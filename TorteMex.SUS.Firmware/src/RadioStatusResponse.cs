using System.Xml;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Firmware
{
    /// <summary>
    /// The radio (hardware and software) status: the radio's serial number and the version of its
    /// control software.
    /// </summary>
    public class RadioStatusResponse : StatusResponse
    {
        private const string SerialNumberNodeName = "serial_num";
        private const string SoftwareVersionNodeName = "control_software_version";

        private bool responseValid;

        public string SerialNumber { get; private set; }

        public string SoftwareVersion { get; private set; }

        public RadioStatusResponse(XmlNode responseNode)
            : base(responseNode)
        {
            responseValid = true;
            if (IsValid())
            {
                ParseXml();
            }
        }

        public override bool IsValid()
        {
            return base.IsValid() && responseValid;
        }

        private void ParseXml()
        {
            try
            {
                // A missing node gives null and a NullReferenceException, which marks the response
                // invalid.
                XmlElement statusNode = responseDocument.SelectSingleNode(StatusNodeName) as XmlElement;
                SerialNumber = statusNode.SelectSingleNode(SerialNumberNodeName).InnerText;
                SoftwareVersion = statusNode.SelectSingleNode(SoftwareVersionNodeName).InnerText;
            }
            catch
            {
                responseValid = false;
            }
        }
    }
}
