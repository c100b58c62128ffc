/*
 * Status response that also classifies the request by the type attribute of a status/request
 * element. The byte constructor lets the base class parse the data, then maps the attribute value
 * to a StatusRequestType. The copy constructor re-parses the other response's XML text and copies
 * its type rather than deriving it again.
 */
using System;
using System.Xml;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class SPRStatResponse : SPRNodeResponse
    {

		#region Consts
        /// <summary>
        /// Relative path to a request child of a status child of the node returned by Data.
        /// </summary>
        private const String STATUS_REQUEST_PATH = "status/request";

        private const String REQUEST_ATTR_NAME = "type";

        private const String RADIO_STATUS_REQUEST_NAME = "radio";
        private const String MISSION_STATUS_REQUEST_NAME = "mission";
        private const String KEYLINE_STATUS_REQUEST_NAME = "keyline";
        private const String BATTERY_STATUS_REQUEST_NAME = "battery";
        private const String NETCHANGE_STATUS_REQUEST_NAME = "net_change";
        private const String INFO_STATUS_REQUEST_NAME = "info";
		#endregion


		public StatusRequestType RequestType
        {
            get;
            private set;
        }

        public SPRStatResponse()
            : base()
        {
            RequestType = StatusRequestType.UNKNOWN;
        }

        /// <summary>
        /// otherResponse.Data must not be null, because its InnerXml is read before this body runs.
        /// </summary>
        public SPRStatResponse(SPRStatResponse otherResponse)
            : base(otherResponse.Data.InnerXml)
        {
            RequestType = otherResponse.RequestType;
        }



        public SPRStatResponse(byte[] newData)
            : base(newData)
        {
            XmlNode doc = this.Data;
            if (doc == null)
            {
                RequestType = StatusRequestType.UNKNOWN;
                return;
            }

            // Missing Data, a missing element, an absent attribute (GetAttribute returns an empty
            // string) or an unlisted value all give UNKNOWN. Matching is exact and case-sensitive:
            // type="battery" gives BATTERY, but type="Battery" gives UNKNOWN.
            XmlElement requestNode = doc.SelectSingleNode(STATUS_REQUEST_PATH) as XmlElement;
            if (requestNode != null)
            {
                String att = requestNode.GetAttribute(REQUEST_ATTR_NAME);
                if (att.Equals(RADIO_STATUS_REQUEST_NAME))
                {
                    RequestType = StatusRequestType.RADIO;
                }
                else if (att.Equals(MISSION_STATUS_REQUEST_NAME))
                {
                    RequestType = StatusRequestType.MISSION;
                }
                else if (att.Equals(KEYLINE_STATUS_REQUEST_NAME))
                {
                    RequestType = StatusRequestType.KEYLINE;
                }
                else if (att.Equals(BATTERY_STATUS_REQUEST_NAME))
                {
                    RequestType = StatusRequestType.BATTERY;
                }
                else if (att.Equals(NETCHANGE_STATUS_REQUEST_NAME))
                {
                    RequestType = StatusRequestType.NET_CHANGE;
                }
                else if (att.Equals(INFO_STATUS_REQUEST_NAME))
                {
                    RequestType = StatusRequestType.INFO;
                }
                else
                {
                    RequestType = StatusRequestType.UNKNOWN;
                }
            }
            else
            {
                RequestType = StatusRequestType.UNKNOWN;
            }
        }
    }
}
