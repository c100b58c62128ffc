using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Jalvelin.Utility.Config;

namespace GarleNex
{
    /// <summary>
    /// The <see cref="ThirdPartyPrefsManager"/> class is used in order to read from and write to the appConfig.xml file.
    /// This class is meant to simplify the transition of information over XML format to a ThirdPartyConfigsItem object and visa versa.
    /// All of the XML opertions have been abstracted to usable ThirdPartyConfigsItem and XML elements have been condeensed to 
    /// small tags.
    /// </summary>
    public class ThirdPartyPrefsManager
    {
        protected const string SUPPORTED_APP_TAG = "supportedSAApps";
        protected const string APP_TAG = "application";
        protected const string NAME_ATTR_TAG = "name";
        protected const string LOCAL_INSTALL_ATTR_TAG = "LocalInstall";
        protected const string PATH_ATTR_TAG = "path";
        protected const string IP_ATTR_TAG = "IPAddress";
        protected const string RECEIVE_PORT_ATTR_TAG = "UDPReceivePort";
        protected const string TRANSMIT_PORT_ATTR_TAG = "UDPTransmitPort";
        protected const string INTERFACE_TAG = "Interface";
        protected const string TRUE_STRING = "True";

        /// <summary>
        /// The m_dictConfigItems data member is used as a table that pairs the config item's name with the config item itself.
        /// </summary>
        protected Dictionary<string, ThirdPartyConfigItem> m_dictConfigItems;

        /// <summary>
        /// Constructor for the <see cref="ThirdPartyPrefsManager"/> class. It Initializes the config items dictionary and 
        /// populates it from the XML document.
        /// </summary>
        public ThirdPartyPrefsManager()
        {
            AppConfig.Initialize();
            m_dictConfigItems = new Dictionary<string, ThirdPartyConfigItem>();

            LoadConfigDictionary();
        }

        /// <summary>
        /// This method loads in the dictionary with application preferences pertaining to 3rd party apps.
        /// It sets the desired application Name, Install Location (Local or Remote), path, send port, receive port, and destination IP
        /// into a ThirdPartyConfigsItem member of the Dictionary.
        /// </summary>
        public void LoadConfigDictionary()
        {
            // This default block is handed to GetXmlNode as a template holding one application
            // element with empty attributes.
            XmlNode supportedNode = AppConfig.XmlDoc.CreateNode(XmlNodeType.Element, SUPPORTED_APP_TAG, string.Empty);
            XmlNode appNode = AppConfig.XmlDoc.CreateNode(XmlNodeType.Element, APP_TAG, string.Empty);
            XmlAttribute nameAttrib = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
            XmlAttribute localInstallAttrib = AppConfig.XmlDoc.CreateAttribute(LOCAL_INSTALL_ATTR_TAG);
            XmlAttribute pathAttrib = AppConfig.XmlDoc.CreateAttribute(PATH_ATTR_TAG);
            // The variable names are crossed with the tags: sendPortAttrib holds UDPReceivePort
            // and receivePortAttrib holds UDPTransmitPort.
            XmlAttribute sendPortAttrib = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);
            XmlAttribute receivePortAttrib = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
            XmlAttribute IPAddressAttrib = AppConfig.XmlDoc.CreateAttribute(IP_ATTR_TAG);
            XmlAttribute intInstallAttrib = AppConfig.XmlDoc.CreateAttribute(INTERFACE_TAG);

            appNode.Attributes.SetNamedItem(nameAttrib);
            appNode.Attributes.SetNamedItem(localInstallAttrib);
            appNode.Attributes.SetNamedItem(pathAttrib);
            appNode.Attributes.SetNamedItem(IPAddressAttrib);
            appNode.Attributes.SetNamedItem(sendPortAttrib);
            appNode.Attributes.SetNamedItem(receivePortAttrib);
            // IPAddressAttrib is set a second time; SetNamedItem replaces an attribute of the same
            // name, so the element still has one IPAddress attribute.
            appNode.Attributes.SetNamedItem(IPAddressAttrib);
            appNode.Attributes.SetNamedItem(intInstallAttrib);
            supportedNode.AppendChild(appNode);

            // root's children are read as application elements; a child with no attributes, such
            // as a comment or text node, has null Attributes and would throw at the name lookup
            // below.
            XmlNode root = AppConfig.GetXmlNode(SUPPORTED_APP_TAG, supportedNode);
            XmlNodeList nodeList = root.ChildNodes;

            foreach (XmlNode node in nodeList)
            {
                XmlAttribute attrib = node.Attributes[NAME_ATTR_TAG];

                // Entries with a missing or empty name are skipped, so the template's empty
                // application element is never added.
                if (attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    ThirdPartyConfigItem configItem = new ThirdPartyConfigItem();
                    configItem.Name = attrib.Value;

                    attrib = node.Attributes[LOCAL_INSTALL_ATTR_TAG];

                    if (attrib != null)
                    {
                        // Only the exact, case-sensitive string "True" counts as local; "true" or
                        // any other value gives false.
                        configItem.LocallyInstalled = attrib.Value.Equals(TRUE_STRING, StringComparison.Ordinal);
                    }

                    attrib = node.Attributes[PATH_ATTR_TAG];

                    if (attrib != null)
                    {
                        configItem.Path = attrib.Value;
                    }

                    attrib = node.Attributes[RECEIVE_PORT_ATTR_TAG];

                    if (attrib != null)
                    {
                        configItem.RecievePort = attrib.Value;
                    }

                    attrib = node.Attributes[TRANSMIT_PORT_ATTR_TAG];

                    if (attrib != null)
                    {
                        configItem.TransmitPort = attrib.Value;
                    }

                    attrib = node.Attributes[IP_ATTR_TAG];

                    if (attrib != null)
                    {
                        configItem.DestinationIP = attrib.Value;
                    }

                    attrib = node.Attributes[INTERFACE_TAG];

                    // Enum.Parse ignores case here but throws on an unknown name, which stops the
                    // whole load.
                    if (attrib != null && !string.IsNullOrEmpty(attrib.Value))
                    {
                        configItem.Interface = (ThirdPartyConfigItem.InterfaceType)Enum.Parse(typeof(ThirdPartyConfigItem.InterfaceType), attrib.Value, true);
                    }

                    // Add throws on a duplicate name, so two application elements with the same
                    // name end the load partway through.
                    m_dictConfigItems.Add(configItem.Name, configItem);
                }
            }
        }

        /// <summary>
        /// This method saves the dictionary of third party applications into the appconfig.xml.
        /// </summary>
        public void SaveConfigDictionary()
        {
            // The saved block is rebuilt from the dictionary alone, so applications removed with
            // RemoveConfigItem are dropped from the file.
            XmlNode supportedNode = AppConfig.XmlDoc.CreateNode(XmlNodeType.Element, SUPPORTED_APP_TAG, string.Empty);

            foreach (ThirdPartyConfigItem thirdPartyConfig in m_dictConfigItems.Values)
            {
                XmlNode thirdPartyAppNode = AppConfig.XmlDoc.CreateElement(APP_TAG);
                XmlAttribute nameAttrib = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
                XmlAttribute localInstallAttrib = AppConfig.XmlDoc.CreateAttribute(LOCAL_INSTALL_ATTR_TAG);
                XmlAttribute pathAttrib = AppConfig.XmlDoc.CreateAttribute(PATH_ATTR_TAG);
                XmlAttribute receivePortAttrib = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);
                XmlAttribute transmitPortAttrib = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
                XmlAttribute IPAddressAttrib = AppConfig.XmlDoc.CreateAttribute(IP_ATTR_TAG);
                XmlAttribute interfaceAttrib = AppConfig.XmlDoc.CreateAttribute(INTERFACE_TAG);

                nameAttrib.Value = thirdPartyConfig.Name;
                // bool.ToString writes "True" or "False", which matches the case-sensitive
                // TRUE_STRING test on load.
                localInstallAttrib.Value = thirdPartyConfig.LocallyInstalled.ToString();
                pathAttrib.Value = thirdPartyConfig.Path;
                receivePortAttrib.Value = thirdPartyConfig.RecievePort;
                transmitPortAttrib.Value = thirdPartyConfig.TransmitPort;
                IPAddressAttrib.Value = thirdPartyConfig.DestinationIP;
                interfaceAttrib.Value = thirdPartyConfig.Interface.ToString();

                thirdPartyAppNode.Attributes.SetNamedItem(nameAttrib);
                thirdPartyAppNode.Attributes.SetNamedItem(localInstallAttrib);
                thirdPartyAppNode.Attributes.SetNamedItem(pathAttrib);
                thirdPartyAppNode.Attributes.SetNamedItem(receivePortAttrib);
                thirdPartyAppNode.Attributes.SetNamedItem(transmitPortAttrib);
                thirdPartyAppNode.Attributes.SetNamedItem(IPAddressAttrib);
                thirdPartyAppNode.Attributes.SetNamedItem(interfaceAttrib);

                supportedNode.AppendChild(thirdPartyAppNode);
            }

            // The dictionary is only persisted through this call; SetConfigItem and
            // RemoveConfigItem change memory only.
            AppConfig.SetXmlNode(SUPPORTED_APP_TAG, supportedNode);
        }

        /// <summary>
        /// This method allows a value to be changed in the appconfig dictionary. The argument is
        /// the configItem being modified/added, keyed by its name.
        /// This method returns true if a configItem was modified. It returns false if a new configItem was created.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool SetConfigItem(ThirdPartyConfigItem item)
        {
            bool wasModified = false;

            // Names are matched with the dictionary's default case-sensitive comparison, and a
            // null item.Name throws.
            if (m_dictConfigItems.ContainsKey(item.Name))
            {
                wasModified = true;
                m_dictConfigItems[item.Name] = item;
            }
            else
            {
                wasModified = false;
                m_dictConfigItems.Add(item.Name, item);
            }

            return wasModified;
        }

        /// <summary>
        /// This method removes a given config item from the application config dictionary.
        /// </summary>
        /// <param name="name"></param>
        public void RemoveConfigItem(string name)
        {
            if (m_dictConfigItems.ContainsKey(name))
            {
                m_dictConfigItems.Remove(name);
            }
        }

        /// <summary>
        /// This method returns a ThirdPartyConfigItem tied to the name passed as an argument.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ThirdPartyConfigItem GetConfigItem(string name)
        {
            // An unknown name returns a fresh default item rather than null, so callers cannot
            // tell "not found" from the returned value alone.
            ThirdPartyConfigItem configItem = new ThirdPartyConfigItem();

            if (m_dictConfigItems.ContainsKey(name))
            {
                configItem = m_dictConfigItems[name];
            }

            return configItem;
        }

        /// <summary>
        /// This method returns a dynamic array of strings containing the names of the applications contained in the
        /// config dictionary.
        /// </summary>
        /// <returns></returns>
        public string[] GetAppNames()
        {
            // The order follows the dictionary's enumeration and is not sorted.
            string[] appNames = new string[m_dictConfigItems.Keys.Count];
            m_dictConfigItems.Keys.CopyTo(appNames, 0);

            return appNames;
        }
    }
}
