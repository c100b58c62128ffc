/*
 * Turns a mission status reply into six strings. The base constructor takes the XML node. This
 * constructor then sets responseValid and checks IsValid, and runs ParseXml only when the base
 * accepts the reply. ParseXml reads role, echelon, fill file, key file and role file details, and
 * the power-on BIT result code, from the status element. A failure at any step clears
 * responseValid, so IsValid returns false from then on. Any properties filled before the failure
 * keep their values.
 */
using System;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class MissionStatusResponse : StatusResponse
    {
        private const string ROLEID_NODENAME = "role_id";
        private const string ECHELONID_NODENAME = "echelon_id";
        private const string FILLFILEDETAILS_NODENAME = "fill_file_details";
        private const string KEYFILEDETAILS_NODENAME = "key_file_details";
        private const string ROLEFILEDETAILS_NODENAME = "role_file_details";
        private const string BITRESULTS_NODENAME = "power_on_bit_results";
        private const string BITRESULTCODE_NODENAME = "result";

        private bool responseValid;

        public string RoleID
        {
            get;
            private set;
        }

        public string EchelonID
        {
            get;
            private set;
        }

        public string FillFileDetails
        {
            get;
            private set;
        }

        public string KeyFileDetails
        {
            get;
            private set;
        }

        public string RoleFileDetails
        {
            get;
            private set;
        }

        public string BitResult
        {
            get;
            private set;
        }

        public MissionStatusResponse(XmlNode responseNode)
            : base(responseNode)
        {
            // The flag must be true before IsValid runs, since IsValid includes it and parsing
            // would otherwise be skipped.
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
                // responseDocument belongs to the base class. A missing status element leaves
                // statusNode null, and the first child lookup throws into the catch.
                XmlElement statusNode = responseDocument.SelectSingleNode(StatusResponse.STATUS_NODENAME) as XmlElement;

                XmlElement roleIDNode = statusNode.SelectSingleNode(MissionStatusResponse.ROLEID_NODENAME) as XmlElement;
                // InnerText is taken as it stands: an empty element yields an empty string and
                // still counts as valid. Only a missing element, which gives a null node, fails.
                this.RoleID= roleIDNode.InnerText;
                
                XmlElement echelonIDNode = statusNode.SelectSingleNode(MissionStatusResponse.ECHELONID_NODENAME) as XmlElement;
                this.EchelonID = echelonIDNode.InnerText;

                XmlElement fillFileDetailsNode = statusNode.SelectSingleNode(MissionStatusResponse.FILLFILEDETAILS_NODENAME) as XmlElement;
                this.FillFileDetails = fillFileDetailsNode.InnerText;
                
                XmlElement keyFileDetailsNode = statusNode.SelectSingleNode(MissionStatusResponse.KEYFILEDETAILS_NODENAME) as XmlElement;
                this.KeyFileDetails = keyFileDetailsNode.InnerText;
                
                XmlElement roleFileDetailsNode = statusNode.SelectSingleNode(MissionStatusResponse.ROLEFILEDETAILS_NODENAME) as XmlElement;
                this.RoleFileDetails = roleFileDetailsNode.InnerText;
                
                // The result code sits one level deeper, inside power_on_bit_results, so the two
                // names are joined with FSMPortReader.SLASH into a relative path for
                // SelectSingleNode.
                XmlElement bitResultNode = statusNode.SelectSingleNode(MissionStatusResponse.BITRESULTS_NODENAME + FSMPortReader.SLASH + MissionStatusResponse.BITRESULTCODE_NODENAME) as XmlElement;
                this.BitResult = bitResultNode.InnerText;
            }
            catch (Exception)
            {
                // something happened while trying to extract the data
                responseValid = false;
            }
        }
    }
}
