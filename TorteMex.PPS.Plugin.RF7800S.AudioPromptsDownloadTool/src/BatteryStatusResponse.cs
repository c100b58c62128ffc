using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// A battery status response: a li_ion element with the lithium battery's capacities, or an
    /// aa_pack element with the alkaline pack's status (ok, low or critical).
    /// </summary>
    public class BatteryStatusResponse : StatusResponse
    {
        private const string LI_ION_NODENAME = "li_ion";
        private const string AA_PACK_NODENAME = "aa_pack";
        private const string COMPENSATED_CAPACITY_NODENAME = "compensated_available_capacity";
        private const string DESIGN_CAPACITY_NODENAME = "design_capacity";

        private BatteryType type = BatteryType.UNKNOWN;
        private BatteryStatus status = BatteryStatus.UNKNOWN;
        private int compensatedCapacity;
        private int designCapacity;
        private bool responseValid;

        public BatteryStatusResponse(XmlNode responseNode)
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

        /// <summary>
        /// Charge in percent: compensated over design capacity for a lithium battery, capped at
        /// 100; 85, 35 or 0 for an alkaline pack that is ok, low or critical.
        /// </summary>
        public int GetBatteryLevel()
        {
            if (type == BatteryType.LITHIUMION)
            {
                return System.Math.Min((compensatedCapacity * 100) / designCapacity, 100);
            }
            return (status == BatteryStatus.OK) ? 85 : (status == BatteryStatus.LOW) ? 35 : 0;
        }

        private void ParseXml()
        {
            try
            {
                XmlElement statusNode = responseDocument.SelectSingleNode(STATUS_NODENAME) as XmlElement;
                XmlElement liIonNode = statusNode.SelectSingleNode(LI_ION_NODENAME) as XmlElement;
                if (liIonNode != null)
                {
                    type = BatteryType.LITHIUMION;
                    compensatedCapacity = int.Parse(liIonNode.SelectSingleNode(COMPENSATED_CAPACITY_NODENAME).InnerText);
                    designCapacity = int.Parse(liIonNode.SelectSingleNode(DESIGN_CAPACITY_NODENAME).InnerText);
                    // A design capacity of zero gives no charge level.
                    responseValid = designCapacity != 0;
                }
                else
                {
                    type = BatteryType.ALKALINE;
                    string statusText = statusNode.SelectSingleNode(AA_PACK_NODENAME + FSMPortReader.SLASH + STATUS_NODENAME).InnerText;
                    status = (BatteryStatus)System.Enum.Parse(typeof(BatteryStatus), statusText, true);
                }
            }
            catch (System.Exception)
            {
                responseValid = false;
            }
        }
    }
}
