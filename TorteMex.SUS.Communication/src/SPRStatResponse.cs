using System;
using System.Xml;
using TorteMex.SUS.Interfaces.Status;

namespace TorteMex.SUS.Communication
{
    #region Stat Response

    /// <summary>
    /// Defines SPR status response.
    /// </summary>
    public class SPRStatResponse : SPRNodeResponse
    {
        #region Class Members

        //Constants for paths to status request data in the XML
        private const string StatusRequestPath    = "status/request";
        /// <summary>
        /// Attribute read from the status/request element; a missing attribute yields an empty
        /// string, which maps to Unknown.
        /// </summary>
        private const string RequestAttributeName = "type";

        //Values for the 'type' attribute
        private const string RadioStatusRequestName    = "radio";
        /// <summary>
        /// Matching below is ordinal and case-sensitive, so "Radio" or "NET_CHANGE" fall through to
        /// Unknown.
        /// </summary>
        private const string MissionStatusRequestName  = "mission";
        private const string KeylineStatusRequestName  = "keyline";
        private const string BatteryStatusRequestName  = "battery";
        private const string NetChangeStatusRequestName   = "net_change";
        private const string InfoStatusRequestName     = "info";
        private StatusRequestType requestType;

        /// <summary>
        /// Gets type of status request.
        /// </summary>
        /// <value>Type of status request.</value>
        public StatusRequestType RequestType
        {
            get { return this.requestType; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRStatResponse"/> class.
        /// </summary>
        public SPRStatResponse()
        {
            requestType = StatusRequestType.Unknown;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRStatResponse"/> class.
        /// </summary>
        /// <param name="otherResponse">The other status response.</param>
        public SPRStatResponse(SPRStatResponse otherResponse)
            : base(otherResponse.Data.InnerXml)
        {
            // Only the request type is copied directly; the XML data is rebuilt by the base class
            // from the other response's InnerXml, so Data must not be null there.
            this.requestType = otherResponse.RequestType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRStatResponse"/> class.
        /// </summary>
        /// <param name="newData">The response data.</param>
        public SPRStatResponse(byte[] newData)
            : base(newData)
        {
            // When the base could not produce XML from the bytes, data is not an XmlNode and the
            // request type stays Unknown.
            XmlNode node = data as XmlNode;
            if (node == null)
            {
                requestType = StatusRequestType.Unknown;
                return;
            }

            // Path is relative to the data node, so the status element must be a direct child of
            // it; only the first match is used.
            XmlElement statNode = node.SelectSingleNode(StatusRequestPath) as XmlElement;

            if (statNode != null)
            {
                string requestTypeName = statNode.GetAttribute(RequestAttributeName);

                if (requestTypeName.Equals(RadioStatusRequestName))
                {
                    requestType = StatusRequestType.Radio;

                }
                else if (requestTypeName.Equals(MissionStatusRequestName))
                {
                    requestType = StatusRequestType.Mission;

                }
                else if (requestTypeName.Equals(KeylineStatusRequestName))
                {
                    requestType = StatusRequestType.Keyline;

                }
                else if (requestTypeName.Equals(BatteryStatusRequestName))
                {
                    requestType = StatusRequestType.Battery;

                }
                else if (requestTypeName.Equals(NetChangeStatusRequestName))
                {
                    requestType = StatusRequestType.NetChange;

                }
                else if (requestTypeName.Equals(InfoStatusRequestName))
                {
                    requestType = StatusRequestType.Info;
                }
                else
                {
                    // Any unrecognised type name, including an empty one, is treated as Unknown
                    // rather than rejected.
                    requestType = StatusRequestType.Unknown;
                }
            }
            else
            {
                requestType = StatusRequestType.Unknown;
            }
        }
        #endregion

    }
    #endregion

}
