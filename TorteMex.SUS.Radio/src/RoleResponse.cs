using System.Collections.Generic;
using System.Xml;

namespace TorteMex.SUS.Radio
{
    /// <summary>
    /// The role information a radio returns for an upload of type "role": role, echelon and
    /// configuration ids, and on a leader radio the networking node with its addresses and routes.
    /// </summary>
    public class RoleResponse
    {
        private const string RoleNodeName = "role";
        private const string RoleIdNodeName = "id";
        private const string RoleIdNameAttribute = "name";
        private const string EchelonIdNodeName = "echelon";
        private const string EchelonIdNameAttribute = "id";
        private const string ConfigIdNodeName = "config-id";
        private const string ConfigIdNameAttribute = "name";
        private const string LeaderNetworkingNodeName = "leader-networking";
        private const string SprNdisNodeName = "spr-ndis";
        private const string EthernetNodeName = "ethernet";
        private const string PppNodeName = "ppp";
        private const string RouteNodeName = "route";

        private XmlElement roleNode;

        public string RoleId { get; private set; }
        public string EchelonId { get; private set; }
        public string ConfigId { get; private set; }

        public bool LeaderNetworkingNodeExists { get; private set; }
        public LeaderRadioNetworkElement SprNdisAddress { get; private set; }
        public LeaderRadioNetworkElement EthernetAddress { get; private set; }
        public LeaderRadioNetworkElement PppAddress { get; private set; }
        public List<LeaderRadioRouteElement> Routes { get; private set; }

        /// <param name="responseNode">The role document (or its root element) sent by the radio.</param>
        public RoleResponse(XmlNode responseNode)
        {
            Routes = new List<LeaderRadioRouteElement>();
            XmlDocument document = responseNode as XmlDocument;
            roleNode = (document != null) ? document.DocumentElement : responseNode as XmlElement;

            if (IsValid())
            {
                RoleId = GetAttribute(RoleIdNodeName, RoleIdNameAttribute);
                EchelonId = GetAttribute(EchelonIdNodeName, EchelonIdNameAttribute);
                ConfigId = GetAttribute(ConfigIdNodeName, ConfigIdNameAttribute);

                XmlElement networkingNode = roleNode.SelectSingleNode(LeaderNetworkingNodeName) as XmlElement;
                LeaderNetworkingNodeExists = (networkingNode != null);
                if (LeaderNetworkingNodeExists)
                {
                    SprNdisAddress = new LeaderRadioNetworkElement(networkingNode.SelectSingleNode(SprNdisNodeName) as XmlElement);
                    EthernetAddress = new LeaderRadioNetworkElement(networkingNode.SelectSingleNode(EthernetNodeName) as XmlElement);
                    PppAddress = new LeaderRadioNetworkElement(networkingNode.SelectSingleNode(PppNodeName) as XmlElement);
                    foreach (XmlElement routeNode in networkingNode.SelectNodes(RouteNodeName))
                    {
                        Routes.Add(new LeaderRadioRouteElement(routeNode));
                    }
                }
            }
        }

        /// <summary>
        /// A response is valid when its root element is a role.
        /// </summary>
        public virtual bool IsValid()
        {
            return (roleNode != null) && (roleNode.Name == RoleNodeName);
        }

        private string GetAttribute(string nodeName, string attributeName)
        {
            XmlElement element = roleNode.SelectSingleNode(nodeName) as XmlElement;
            return (element != null) ? element.GetAttribute(attributeName) : string.Empty;
        }
    }

    /// <summary>
    /// One network interface (SPR NDIS, Ethernet or PPP) of a leader radio's networking node.
    /// </summary>
    public class LeaderRadioNetworkElement
    {
        public LeaderRadioNetworkElement(XmlElement element)
        {
            Element = element;
        }

        /// <summary>
        /// The interface's node from the role; null when the role has none.
        /// </summary>
        public XmlElement Element { get; private set; }
    }

    /// <summary>
    /// One route of a leader radio's networking node.
    /// </summary>
    public class LeaderRadioRouteElement
    {
        public LeaderRadioRouteElement(XmlElement element)
        {
            Element = element;
        }

        /// <summary>
        /// The route's node from the role.
        /// </summary>
        public XmlElement Element { get; private set; }
    }
}
