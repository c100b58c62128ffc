/*
 * Keeps a routing table of named sources, each with a list of destinations, and stores it as a
 * routerWiring element in the application config. RouterConfigItem holds the name, ident, IP
 * address and two ports of one endpoint. RouterManager keeps the table in two dictionaries keyed
 * by source name: one for each source's own settings and one for its destinations. The add and
 * remove methods keep their keys in step. The constructor loads the table from the config and,
 * when the element has no sources, writes and loads one default source with one destination;
 * SaveRouterSettings rebuilds the element from the dictionaries and stores it back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Net;

using Jalvelin.Utility.Config;

namespace GarleNex
{
    /// <summary>
    /// Holder with no validation; the parameterless form leaves the strings null and the ports 0
    /// until they are set.
    /// </summary>
    public class RouterConfigItem
    {
        public RouterConfigItem()
        { }

        /// <summary>
        /// Copies the name and destination IP and converts both ports with Convert.ToInt32. The
        /// ident is "COT" for the COT interface type and "FII" for any other type.
        /// </summary>
        public RouterConfigItem(ThirdPartyConfigItem thirdPartyItem)
        {
            m_sName = thirdPartyItem.Name;
            m_sIpAddress = thirdPartyItem.DestinationIP;
            m_iReceivePort = Convert.ToInt32(thirdPartyItem.RecievePort);
            m_iTransmitPort = Convert.ToInt32(thirdPartyItem.TransmitPort);
            if (thirdPartyItem.Interface == ThirdPartyConfigItem.InterfaceType.COT)
                m_sIdent = "COT";
            else
                m_sIdent = "FII";

        }

        public string Ident
        {
            get
            {
                return m_sIdent;
            }
            set
            {
                m_sIdent = value;
            }
        }

        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }
        /// <summary>
        /// Kept as text and never parsed or checked in this file.
        /// </summary>
        public string IpAddress
        {
            get
            {
                return m_sIpAddress;
            }
            set
            {
                m_sIpAddress = value;
            }
        }
        /// <summary>
        /// Both ports are saved as decimal text attributes and read back with Convert.ToInt32.
        /// </summary>
        public int ReceivePort
        {
            get
            {
                return m_iReceivePort;

            }
            set
            {
                m_iReceivePort = value;
            }
        }
        public int TransmitPort
        {
            get
            {
                return m_iTransmitPort;
            }
            set
            {
                m_iTransmitPort = value;
            }
        }

        private string m_sName;
        private string m_sIpAddress;
        private int m_iReceivePort;
        private int m_iTransmitPort;
        private string m_sIdent;
    }     

    /// <summary>
    /// Each source name is registered once, but its destination list can hold several items with
    /// the same name, since nothing checks destinations for duplicates.
    /// </summary>
    public class RouterManager
    {
        #region Constants
        protected const string ROUTER_WIRING_TAG = "routerWiring";
        protected const string SOURCE_TAG = "source";
        protected const string DESTINATION_TAG = "destination";
        protected const string IDENT_ATTR_TAG = "ident";
        protected const string NAME_ATTR_TAG = "name";
        protected const string TRANSMIT_PORT_ATTR_TAG = "transmitPort";
        protected const string RECEIVE_PORT_ATTR_TAG = "receivePort";
        protected const string IP_ADDR_ATTR_TAG = "IPAddress";

        /// <summary>
        /// Text of the IPv4 loopback address, used as the default destination's IP.
        /// </summary>
        public static readonly string LOOP_BACK_IP_ADDRESS_STRING = IPAddress.Loopback.ToString();
        #endregion

        #region Variables
        /// <summary>
        /// Keyed by the same source names as m_dictSources; each list keeps insertion order, which
        /// SaveRouterSettings writes out.
        /// </summary>
        private Dictionary<string, List<RouterConfigItem>> m_dictDestinations;
        private Dictionary<string, RouterConfigItem> m_dictSources;

        /// <summary>
        /// In-memory routerWiring element: passed to AppConfig.GetXmlNode when loading, filled by
        /// LoadDefaults, and cleared and refilled by SaveRouterSettings before being stored.
        /// </summary>
        private XmlNode m_nRouterWiringNode;
        /// <summary>
        /// Scratch references reused while building XML. Each element and attribute is created
        /// fresh before use, so reassigning these does not change elements built earlier.
        /// </summary>
        private XmlNode m_eSourceElement;
        private XmlNode m_eDestinationElement;
        private XmlAttribute m_aIdentAttr;
        private XmlAttribute m_aNameAttr;
        private XmlAttribute m_aTransmitPortAttr;
        private XmlAttribute m_aReceivePortAttr;
        private XmlAttribute m_aIPAddrAttr;
        #endregion

        #region Constructors
        public RouterManager()
        {
            m_dictDestinations = new Dictionary<string, List<RouterConfigItem>>();
            m_dictSources = new Dictionary<string, RouterConfigItem>();
            // This element must exist before LoadRouterSettings runs, because that method hands it
            // to AppConfig.GetXmlNode and LoadDefaults appends to it.
            m_nRouterWiringNode = AppConfig.XmlDoc.CreateNode(XmlNodeType.Element, ROUTER_WIRING_TAG, string.Empty);
            LoadRouterSettings();
        }
        #endregion

        #region Public  Methods
        /// <summary>
        /// A name that is already registered is ignored, leaving its config and destinations
        /// untouched. A new name gets an empty destination list unless one already exists under it.
        /// </summary>
        public void AddSource(string source, RouterConfigItem sourceConfig)
        {
            if (!m_dictSources.ContainsKey(source))
            {
                m_dictSources.Add(source, sourceConfig);
                if (!m_dictDestinations.ContainsKey(source))
                {
                    m_dictDestinations.Add(source, new List<RouterConfigItem>());
                }
            }
        }
        /// <summary>
        /// The source is keyed by sourceConfig.Name and registered if absent, but an existing entry
        /// is not replaced by sourceConfig. The destination is appended without any duplicate
        /// check.
        /// </summary>
        public void AddDestination(RouterConfigItem sourceConfig, RouterConfigItem destinationConfig)
        {
            if (!m_dictSources.ContainsKey(sourceConfig.Name))
            {
                m_dictSources.Add(sourceConfig.Name, sourceConfig);
            }
            if (m_dictDestinations.ContainsKey(sourceConfig.Name))
            {
                m_dictDestinations[sourceConfig.Name].Add(destinationConfig);
            }
            else
            {
                m_dictDestinations.Add(sourceConfig.Name, new List<RouterConfigItem>());
                m_dictDestinations[sourceConfig.Name].Add(destinationConfig);
            }
        }

        /// <summary>
        /// Returns the stored object, so edits to it change the manager's source. An unknown name
        /// yields a new item with only Name set, and that item is not added.
        /// </summary>
        public RouterConfigItem GetSourceConfig(string source)
        {
            RouterConfigItem routerConfig;
            if (m_dictSources.ContainsKey(source))
            {
                routerConfig = m_dictSources[source];
            }
            else
            {
                routerConfig = new RouterConfigItem();
                routerConfig.Name = source;
            }
            return routerConfig;
        }

        /// <summary>
        /// Removes the source together with its whole destination list; an unregistered name
        /// changes nothing.
        /// </summary>
        public void RemoveDestinations(string source)
        {
            if (m_dictSources.ContainsKey(source))
            {
                m_dictSources.Remove(source);
                m_dictDestinations.Remove(source);
            }
        }

        /// <summary>
        /// Removes only the first destination whose Name matches exactly, with case counting. The
        /// index is found inside the loop, but removal waits until after it, because changing a
        /// List while a foreach runs over it throws. The source stays registered even if its list
        /// becomes empty.
        /// </summary>
        public void RemoveDestination(string source, string destinationName)
        {
            if (m_dictDestinations.ContainsKey(source))
            {
                int removeIndex = -1;
                foreach (RouterConfigItem item in m_dictDestinations[source])
                {
                    if (item.Name.Equals(destinationName))
                    {
                        removeIndex = m_dictDestinations[source].IndexOf(item);
                        break;
                    }
                }
                if (removeIndex >= 0)
                {
                    m_dictDestinations[source].RemoveAt(removeIndex);
                }
            }
        }

        /// <summary>
        /// The array is new, but its items are the stored objects; an unknown source gives an empty
        /// array.
        /// </summary>
        public RouterConfigItem[] GetDestinations(string source)
        {
            RouterConfigItem[] destinations;
            if (m_dictDestinations.ContainsKey(source))
            {
                destinations = m_dictDestinations[source].ToArray();
            }
            else
            {
                destinations = new RouterConfigItem[0];
            }
            return destinations;
        }
 
        /// <summary>
        /// Names come in list order, and an unknown source gives an empty array.
        /// </summary>
        public string[] GetDestinationNames(string source)
        {
            string[] DestNames;
            if (m_dictDestinations.ContainsKey(source))
            {
                DestNames = new string[m_dictDestinations[source].Count];
                for (int i = 0; i < DestNames.Length; i++)
                {
                    DestNames[i] = m_dictDestinations[source][i].Name;
                }
            }
            else
            {
                DestNames = new string[0];
            }
            return DestNames;

        }

        /// <summary>
        /// Order follows the dictionary's key enumeration.
        /// </summary>
        public string[] GetSourceNamess()
        {
            string[] SourceNames = new string[m_dictSources.Keys.Count];
            m_dictSources.Keys.CopyTo(SourceNames, 0);
            return SourceNames;
        }

        public RouterConfigItem[] GetSources()
        {
            RouterConfigItem[] SourceList = new RouterConfigItem[m_dictSources.Values.Count];
            m_dictSources.Values.CopyTo(SourceList, 0);
            return SourceList;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Builds one source element with one destination child and stores it under routerWiring.
        /// Ports come from AppConfig.GetIntegerVal, with fallbacks of 0 for the source and 11100
        /// receive and 11000 send for the destination. LoadRouterSettings calls this when it finds
        /// no source elements.
        /// </summary>
        private void LoadDefaults()
        {
            RouterConfigItem defaultSource = new RouterConfigItem();
            defaultSource.Name = "SPR";
            defaultSource.Ident = "SPR";
            // An empty IP is written as an empty attribute, which the loader skips, so the
            // reloaded source's IpAddress stays null.
            defaultSource.IpAddress = string.Empty;
            defaultSource.ReceivePort = AppConfig.GetIntegerVal("SPR_RECEIVE_PORT", 0);
            defaultSource.TransmitPort = AppConfig.GetIntegerVal("SPR_SEND_PORT", 0);

            RouterConfigItem defaultDestination = new RouterConfigItem();
            defaultDestination.Name = "Ground Force Tracker";
            defaultDestination.Ident = "SOLBENIA";
            defaultDestination.IpAddress = LOOP_BACK_IP_ADDRESS_STRING;
            defaultDestination.ReceivePort = AppConfig.GetIntegerVal("SOLBENIA_RECEIVE_PORT", 11100);
            defaultDestination.TransmitPort = AppConfig.GetIntegerVal("SOLBENIA_SEND_PORT", 11000);


            m_eSourceElement = AppConfig.XmlDoc.CreateElement(SOURCE_TAG);
            m_aIdentAttr = AppConfig.XmlDoc.CreateAttribute(IDENT_ATTR_TAG);
            m_aIPAddrAttr = AppConfig.XmlDoc.CreateAttribute(IP_ADDR_ATTR_TAG);
            m_aNameAttr = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
            m_aTransmitPortAttr = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
            m_aReceivePortAttr = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);

            m_aIdentAttr.Value = defaultSource.Ident;
            m_aIPAddrAttr.Value = defaultSource.IpAddress;
            m_aNameAttr.Value = defaultSource.Name;
            m_aTransmitPortAttr.Value = defaultSource.TransmitPort.ToString();
            m_aReceivePortAttr.Value = defaultSource.ReceivePort.ToString();

            m_eSourceElement.Attributes.SetNamedItem(m_aIdentAttr);
            m_eSourceElement.Attributes.SetNamedItem(m_aIPAddrAttr);
            m_eSourceElement.Attributes.SetNamedItem(m_aNameAttr);
            m_eSourceElement.Attributes.SetNamedItem(m_aTransmitPortAttr);
            m_eSourceElement.Attributes.SetNamedItem(m_aReceivePortAttr);

            m_eDestinationElement = AppConfig.XmlDoc.CreateElement(DESTINATION_TAG);
            // Fresh attributes for the destination element; the variables are reassigned, but the
            // source element keeps the ones already attached to it.
            m_aIdentAttr = AppConfig.XmlDoc.CreateAttribute(IDENT_ATTR_TAG);
            m_aIPAddrAttr = AppConfig.XmlDoc.CreateAttribute(IP_ADDR_ATTR_TAG);
            m_aNameAttr = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
            m_aTransmitPortAttr = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
            m_aReceivePortAttr = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);

            m_aIdentAttr.Value = defaultDestination.Ident;
            m_aIPAddrAttr.Value = defaultDestination.IpAddress;
            m_aNameAttr.Value = defaultDestination.Name;
            m_aTransmitPortAttr.Value = defaultDestination.TransmitPort.ToString();
            m_aReceivePortAttr.Value = defaultDestination.ReceivePort.ToString();

            m_eDestinationElement.Attributes.SetNamedItem(m_aIdentAttr);
            m_eDestinationElement.Attributes.SetNamedItem(m_aIPAddrAttr);
            m_eDestinationElement.Attributes.SetNamedItem(m_aNameAttr);
            m_eDestinationElement.Attributes.SetNamedItem(m_aTransmitPortAttr);
            m_eDestinationElement.Attributes.SetNamedItem(m_aReceivePortAttr);

            m_eSourceElement.AppendChild(m_eDestinationElement);
            m_nRouterWiringNode.AppendChild(m_eSourceElement);

            AppConfig.SetXmlNode(ROUTER_WIRING_TAG, m_nRouterWiringNode);
            // Reloading fills the dictionaries from the stored element rather than from the two
            // items built above.
            LoadRouterSettings();
        }

        /// <summary>
        /// Each child of the routerWiring node is read as a source, and each child of a source as a
        /// destination; element names are not checked. An absent or empty attribute leaves the
        /// item's value at its default, null or 0. Port text goes through Convert.ToInt32, so
        /// non-numeric text throws FormatException.
        /// </summary>
        public void LoadRouterSettings()
        {
            XmlNode routerWiringNode = AppConfig.GetXmlNode(ROUTER_WIRING_TAG, m_nRouterWiringNode);
            XmlNodeList aSourceList = routerWiringNode.ChildNodes;
            // The dictionaries are not cleared first. A source name already present keeps its
            // config, and the destinations parsed here are appended to its existing list; repeated
            // source elements with one name merge the same way.
            foreach (XmlNode xmlSourceNode in aSourceList)
            {
                RouterConfigItem sourceConfig = new RouterConfigItem();

                XmlAttribute srcNameAttr = xmlSourceNode.Attributes[NAME_ATTR_TAG];
                if (srcNameAttr != null && !string.IsNullOrEmpty(srcNameAttr.Value))
                {
                    sourceConfig.Name = srcNameAttr.Value;
                }
                XmlAttribute identAttr = xmlSourceNode.Attributes[IDENT_ATTR_TAG];
                if (identAttr != null && !string.IsNullOrEmpty(identAttr.Value))
                {
                    sourceConfig.Ident = identAttr.Value;
                }
                XmlAttribute IpAddrAttr = xmlSourceNode.Attributes[IP_ADDR_ATTR_TAG];
                if (IpAddrAttr != null && !string.IsNullOrEmpty(IpAddrAttr.Value))
                {
                    sourceConfig.IpAddress = IpAddrAttr.Value;
                }
                XmlAttribute transmitPort = xmlSourceNode.Attributes[TRANSMIT_PORT_ATTR_TAG];
                if (transmitPort != null && !string.IsNullOrEmpty(transmitPort.Value))
                {
                    sourceConfig.TransmitPort = Convert.ToInt32(transmitPort.Value);
                }
                XmlAttribute receivePort = xmlSourceNode.Attributes[RECEIVE_PORT_ATTR_TAG];
                if (receivePort != null && !string.IsNullOrEmpty(receivePort.Value))
                {
                    sourceConfig.ReceivePort = Convert.ToInt32(receivePort.Value);
                }
                if (!m_dictSources.ContainsKey(sourceConfig.Name))
                {
                    m_dictSources.Add(sourceConfig.Name, sourceConfig);
                    m_dictDestinations.Add(sourceConfig.Name, new List<RouterConfigItem>());
                }

                XmlNodeList aDestList = xmlSourceNode.ChildNodes;
                foreach (XmlNode xmlDestNode in aDestList)
                {
                    RouterConfigItem destConfig = new RouterConfigItem();
                    XmlAttribute identAttr2 = xmlDestNode.Attributes[IDENT_ATTR_TAG];
                    if (identAttr2 != null && !string.IsNullOrEmpty(identAttr2.Value))
                    {
                        destConfig.Ident = identAttr2.Value;
                    }
                    XmlAttribute IpAddrAttr2 = xmlDestNode.Attributes[IP_ADDR_ATTR_TAG];
                    if (IpAddrAttr2 != null && !string.IsNullOrEmpty(IpAddrAttr2.Value))
                    {
                        destConfig.IpAddress = IpAddrAttr2.Value;
                    }
                    XmlAttribute nameAttr = xmlDestNode.Attributes[NAME_ATTR_TAG];
                    if (nameAttr != null && !string.IsNullOrEmpty(nameAttr.Value))
                    {
                        destConfig.Name = nameAttr.Value;
                    }
                    XmlAttribute transmitPort3 = xmlDestNode.Attributes[TRANSMIT_PORT_ATTR_TAG];
                    if (transmitPort3 != null && !string.IsNullOrEmpty(transmitPort3.Value))
                    {
                        destConfig.TransmitPort = Convert.ToInt32(transmitPort3.Value);
                    }
                    XmlAttribute receivePort3 = xmlDestNode.Attributes[RECEIVE_PORT_ATTR_TAG];
                    if (receivePort3 != null && !string.IsNullOrEmpty(receivePort3.Value))
                    {
                        destConfig.ReceivePort = Convert.ToInt32(receivePort3.Value);
                    }
                    m_dictDestinations[sourceConfig.Name].Add(destConfig);
                }
            }
            // With no source elements, LoadDefaults writes the default wiring and then runs this
            // method again.
            if (aSourceList.Count == 0)
            {
                this.LoadDefaults();
            }
        }

        /// <summary>
        /// RemoveAll clears the element's children and attributes. Then one source element is
        /// written per registered source, with one destination child per list item in list order;
        /// sources with empty lists are written too. The rebuilt element is passed to
        /// AppConfig.SetXmlNode.
        /// </summary>
        public void SaveRouterSettings()
        {
            m_nRouterWiringNode.RemoveAll();
            foreach (string source in m_dictSources.Keys)
            {
                m_eSourceElement = AppConfig.XmlDoc.CreateElement(SOURCE_TAG);
                m_aIdentAttr = AppConfig.XmlDoc.CreateAttribute(IDENT_ATTR_TAG);
                m_aIPAddrAttr = AppConfig.XmlDoc.CreateAttribute(IP_ADDR_ATTR_TAG);
                m_aNameAttr = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
                m_aTransmitPortAttr = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
                m_aReceivePortAttr = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);


                m_aIdentAttr.Value = m_dictSources[source].Ident;
                m_aIPAddrAttr.Value = m_dictSources[source].IpAddress;
                m_aNameAttr.Value = m_dictSources[source].Name;
                m_aTransmitPortAttr.Value = m_dictSources[source].TransmitPort.ToString();
                m_aReceivePortAttr.Value = m_dictSources[source].ReceivePort.ToString();

                m_eSourceElement.Attributes.SetNamedItem(m_aIdentAttr);
                m_eSourceElement.Attributes.SetNamedItem(m_aIPAddrAttr);
                m_eSourceElement.Attributes.SetNamedItem(m_aNameAttr);
                m_eSourceElement.Attributes.SetNamedItem(m_aTransmitPortAttr);
                m_eSourceElement.Attributes.SetNamedItem(m_aReceivePortAttr);


                // Every method that registers a source also creates its destination list, so this
                // lookup finds the key.
                foreach (RouterConfigItem destConfig in m_dictDestinations[source])
                {
                    m_eDestinationElement = AppConfig.XmlDoc.CreateElement(DESTINATION_TAG);
                    m_aIdentAttr = AppConfig.XmlDoc.CreateAttribute(IDENT_ATTR_TAG);
                    m_aIPAddrAttr = AppConfig.XmlDoc.CreateAttribute(IP_ADDR_ATTR_TAG);
                    m_aNameAttr = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
                    m_aTransmitPortAttr = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
                    m_aReceivePortAttr = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);

                    m_aIdentAttr.Value = destConfig.Ident;
                    m_aIPAddrAttr.Value = destConfig.IpAddress;
                    m_aNameAttr.Value = destConfig.Name;
                    m_aTransmitPortAttr.Value = destConfig.TransmitPort.ToString();
                    m_aReceivePortAttr.Value = destConfig.ReceivePort.ToString();

                    m_eDestinationElement.Attributes.SetNamedItem(m_aIdentAttr);
                    m_eDestinationElement.Attributes.SetNamedItem(m_aIPAddrAttr);
                    m_eDestinationElement.Attributes.SetNamedItem(m_aNameAttr);
                    m_eDestinationElement.Attributes.SetNamedItem(m_aTransmitPortAttr);
                    m_eDestinationElement.Attributes.SetNamedItem(m_aReceivePortAttr);

                    m_eSourceElement.AppendChild(m_eDestinationElement);
                }
                m_nRouterWiringNode.AppendChild(m_eSourceElement);
            }
            AppConfig.SetXmlNode(ROUTER_WIRING_TAG, m_nRouterWiringNode);
        }
        #endregion
    }
}
