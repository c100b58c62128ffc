/*
 * Turns a status reply into a signal strength and three flags. The base constructor takes the XML
 * node. This constructor then sets responseValid and checks IsValid, and runs ParseXml only when
 * the base accepts the reply. ParseXml reads the children of the status element. Any failure while
 * parsing clears responseValid, so IsValid returns false from then on, and callers should check it
 * before trusting the properties.
 */
using System;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class InfoStatusResponse : StatusResponse
    {
        private const string SIGNAL_STRENGTH_NODENAME = "signal_strength";
        private const string TX_STATUS_NODENAME = "tx_status";
        private const string RX_STATUS_NODENAME = "rx_status";
        private const string VOX_TRIGGERED_NODENAME = "vox_triggered";

        private bool responseValid;

        public int SignalStrength
        {
            get;
            private set;
        }

        public bool TxStatus
        {
            get;
            private set;
        }

        public bool RxStatus
        {
            get;
            private set;
        }

        public bool VoxTriggered
        {
            get;
            private set;
        }


        public InfoStatusResponse(XmlNode responseNode)
            : base(responseNode)
        {
            // The flag must be true before IsValid runs, because IsValid includes it and ParseXml
            // would otherwise never run.
            responseValid = true;
            if (IsValid())
            {
                ParseXml();
            }
        }

        // verify validity of all response content
        public override bool IsValid()
        {
            return (base.IsValid() && responseValid);
        }

        private void ParseXml()
        {
            try
            {
                // responseDocument belongs to the base class. If the status element is missing,
                // statusNode is null and the next lookup throws into the catch. Properties set
                // before a failure keep their values.
                XmlElement statusNode = responseDocument.SelectSingleNode(StatusResponse.STATUS_NODENAME) as XmlElement;

                XmlElement signalStrengthNode = statusNode.SelectSingleNode(InfoStatusResponse.SIGNAL_STRENGTH_NODENAME) as XmlElement;
                // A missing element gives a null node, and text that is empty or not numeric makes
                // Int32.Parse throw; both cases end in the catch.
                this.SignalStrength = Int32.Parse(signalStrengthNode.InnerText);

                XmlElement txStatusNode = statusNode.SelectSingleNode(InfoStatusResponse.TX_STATUS_NODENAME) as XmlElement;
                // Boolean.Parse accepts only "true" or "false"; text such as "1" throws and marks
                // the response invalid.
                this.TxStatus = Boolean.Parse(txStatusNode.InnerText.ToLower());

                XmlElement rxStatusNode = statusNode.SelectSingleNode(InfoStatusResponse.RX_STATUS_NODENAME) as XmlElement;
                this.RxStatus = Boolean.Parse(rxStatusNode.InnerText.ToLower());

                XmlElement voxTriggeredNode = statusNode.SelectSingleNode(InfoStatusResponse.VOX_TRIGGERED_NODENAME) as XmlElement;
                this.VoxTriggered = Boolean.Parse(voxTriggeredNode.InnerText.ToLower());
            }
            catch (Exception)
            {
                // something happened while trying to extract the data
                responseValid = false;
            }
        }
    }
}
