/*
 * Loads and saves the list of third-party application entries kept in the shared AppConfig XML.
 * Each entry is held in a dictionary keyed by application name. The constructor initializes
 * AppConfig and loads at once, so the dictionary is filled before any other call. Callers add,
 * replace, remove or look up entries in memory. Nothing reaches the configuration until
 * SaveConfigDictionary writes the whole set back under the supportedSAApps element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Jalvelin.Utility.Config;

namespace GarleNex
{
    /// <summary>
    /// ThirdPartyPrefsManager reads the contents of the global configuration file for SOLBENIA
    /// to load all of the necessary XML that is required for sending data to the third party
    /// applications.  This is done by using Jalvelin.Utility.Config.AppConfig.cs
    /// </summary>
    public class ThirdPartyPrefsManager
    {
        #region Constants

        protected const string SUPPORTED_APP_TAG = "supportedSAApps";
        protected const string APP_TAG = "application";
        protected const string NAME_ATTR_TAG = "name";
        protected const string LOCAL_INSTALL_ATTR_TAG = "LocalInstall";
        protected const string PATH_ATTR_TAG = "path";
        protected const string IP_ATTR_TAG = "IPAddress";
        protected const string RECEIVE_PORT_ATTR_TAG = "UDPReceivePort";
        protected const string TRANSMIT_PORT_ATTR_TAG = "UDPTransmitPort";
        protected const string INTERFACE_TAG = "Interface";

        // Used for the yes no node only otherwise just straight up show the string
        protected const string TRUE_STRING = "True";

        #endregion

        #region Member Variables

        /// <summary>
        /// Keys are always the item's Name, so two entries can never share a name.
        /// </summary>
        protected Dictionary<string, ThirdPartyConfigItem> m_dictConfigItems;

        #endregion

        #region Constructor
        public ThirdPartyPrefsManager()
        {
            AppConfig.Initialize();
            m_dictConfigItems = new Dictionary<string, ThirdPartyConfigItem>();
            LoadConfigDictionary();
        }
        #endregion

        #region Public Interfaces

        /// <summary>
        /// The template built here is passed to AppConfig.GetXmlNode together with the tag. Its
        /// single application element has only empty attributes, and the loop below skips any
        /// element whose name is missing or empty, so that element adds no entry. The dictionary is
        /// not cleared first: calling this again on the same instance re-adds names already
        /// present, and Dictionary.Add then throws.
        /// </summary>
        public void LoadConfigDictionary()
        {
            XmlNode parentNode = AppConfig.XmlDoc.CreateNode(XmlNodeType.Element, SUPPORTED_APP_TAG, String.Empty);
            XmlNode childNode = AppConfig.XmlDoc.CreateNode(XmlNodeType.Element, APP_TAG, String.Empty);
            XmlAttribute name = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
            XmlAttribute localInst = AppConfig.XmlDoc.CreateAttribute(LOCAL_INSTALL_ATTR_TAG);
            XmlAttribute path = AppConfig.XmlDoc.CreateAttribute(PATH_ATTR_TAG);
            XmlAttribute ip = AppConfig.XmlDoc.CreateAttribute(IP_ATTR_TAG);
            XmlAttribute rxport = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);
            XmlAttribute txport = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
            XmlAttribute dest = AppConfig.XmlDoc.CreateAttribute(IP_ATTR_TAG);
            XmlAttribute format = AppConfig.XmlDoc.CreateAttribute(INTERFACE_TAG);
            childNode.Attributes.SetNamedItem(name);
            childNode.Attributes.SetNamedItem(localInst);
            childNode.Attributes.SetNamedItem(path);
            childNode.Attributes.SetNamedItem(ip);
            childNode.Attributes.SetNamedItem(rxport);
            childNode.Attributes.SetNamedItem(txport);
            childNode.Attributes.SetNamedItem(dest);
            childNode.Attributes.SetNamedItem(format);
            parentNode.AppendChild(childNode);
            XmlNode appNode = AppConfig.GetXmlNode(SUPPORTED_APP_TAG, parentNode);

            // Ok, read the app nodes, if there aren't any, return an empty list
            XmlNodeList nodeList = appNode.ChildNodes;
            foreach (XmlNode node in nodeList)
            {
                XmlAttribute nameItem = node.Attributes[NAME_ATTR_TAG];
                // The name is the only required attribute. An element without one is skipped.
                if ((nameItem != null) && (!String.IsNullOrEmpty(nameItem.Value)))
                {
                    ThirdPartyConfigItem config = new ThirdPartyConfigItem();

                    config.Name = nameItem.Value;
                    // All other items are optional
                    nameItem = node.Attributes[LOCAL_INSTALL_ATTR_TAG];
                    if (nameItem != null)
                    {
                        config.LocallyInstalled = nameItem.Value.Equals(TRUE_STRING, StringComparison.Ordinal);
                    }
                    nameItem = node.Attributes[PATH_ATTR_TAG];
                    if (nameItem != null)
                    {
                        config.Path = nameItem.Value;
                    }
                    nameItem = node.Attributes[RECEIVE_PORT_ATTR_TAG];
                    if (nameItem != null)
                    {
                        config.RecievePort = nameItem.Value;
                    }
                    nameItem = node.Attributes[TRANSMIT_PORT_ATTR_TAG];
                    if (nameItem != null)
                    {
                        config.TransmitPort = nameItem.Value;
                    }
                    nameItem = node.Attributes[IP_ATTR_TAG];
                    if (nameItem != null)
                    {
                        config.DestinationIP = nameItem.Value;
                    }
                    nameItem = node.Attributes[INTERFACE_TAG];
                    // Parsing ignores case, so "cot" becomes COT. A value that names no member
                    // makes Enum.Parse throw ArgumentException.
                    if ((nameItem != null) && (!string.IsNullOrEmpty(nameItem.Value)))
                    {
                        config.Interface = (ThirdPartyConfigItem.InterfaceType)Enum.Parse(typeof(ThirdPartyConfigItem.InterfaceType),
                            nameItem.Value, true);
                    }

                    // Two elements with the same name make Add throw ArgumentException.
                    m_dictConfigItems.Add(config.Name, config);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole element from the dictionary, so entries removed in memory disappear
        /// from the saved configuration. The interface is written as the enum member name, for
        /// example "FALCON_II", which LoadConfigDictionary parses back.
        /// </summary>
        public void SaveConfigDictionary()
        {
            XmlNode parentNode = AppConfig.XmlDoc.CreateNode(XmlNodeType.Element, SUPPORTED_APP_TAG, String.Empty);
            XmlNodeList nodeList = parentNode.ChildNodes;

            // Add everything in our dictionary to the child nodes
            foreach (ThirdPartyConfigItem item in m_dictConfigItems.Values)
            {
                XmlNode childNode = AppConfig.XmlDoc.CreateElement(APP_TAG);
                XmlAttribute name = AppConfig.XmlDoc.CreateAttribute(NAME_ATTR_TAG);
                XmlAttribute localInst = AppConfig.XmlDoc.CreateAttribute(LOCAL_INSTALL_ATTR_TAG);
                XmlAttribute path = AppConfig.XmlDoc.CreateAttribute(PATH_ATTR_TAG);
                XmlAttribute rxport = AppConfig.XmlDoc.CreateAttribute(RECEIVE_PORT_ATTR_TAG);
                XmlAttribute txport = AppConfig.XmlDoc.CreateAttribute(TRANSMIT_PORT_ATTR_TAG);
                XmlAttribute ip = AppConfig.XmlDoc.CreateAttribute(IP_ATTR_TAG);
                XmlAttribute format = AppConfig.XmlDoc.CreateAttribute(INTERFACE_TAG);

                name.Value = item.Name;
                localInst.Value = item.LocallyInstalled.ToString();
                path.Value = item.Path;
                rxport.Value = item.RecievePort;
                txport.Value = item.TransmitPort;
                ip.Value = item.DestinationIP;
                format.Value = item.Interface.ToString();

                childNode.Attributes.SetNamedItem(name);
                childNode.Attributes.SetNamedItem(localInst);
                childNode.Attributes.SetNamedItem(path);
                childNode.Attributes.SetNamedItem(rxport);
                childNode.Attributes.SetNamedItem(txport);
                childNode.Attributes.SetNamedItem(ip);
                childNode.Attributes.SetNamedItem(format);

                parentNode.AppendChild(childNode);
            }

            AppConfig.SetXmlNode(SUPPORTED_APP_TAG, parentNode);

        }

        /// <summary>
        /// Returns true when an entry with that name was replaced and false when a new entry was
        /// added. If an item is renamed, its old entry stays until RemoveConfigItem is called with
        /// the old name.
        /// </summary>
        public bool SetConfigItem(ThirdPartyConfigItem item)
        {
            bool bUpdated = false;

            if (m_dictConfigItems.ContainsKey(item.Name))
            {
                bUpdated = true;
                m_dictConfigItems[item.Name] = item;
            }
            else
            {
                bUpdated = false;
                m_dictConfigItems.Add(item.Name, item);
            }

            return bUpdated;
        }

        /// <summary>
        /// Does nothing when the name is absent.
        /// </summary>
        public void RemoveConfigItem(string name)
        {
            if (m_dictConfigItems.ContainsKey(name))
            {
                m_dictConfigItems.Remove(name);
            }
        }

        /// <summary>
        /// Never returns null. An unknown name gives a fresh default item with empty strings,
        /// LocallyInstalled false and Interface FALCON_II. A known name gives the stored instance
        /// itself, so changes to it also change the dictionary entry.
        /// </summary>
        public ThirdPartyConfigItem GetConfigItem(string name)
        {
            ThirdPartyConfigItem item = new ThirdPartyConfigItem();

            if (m_dictConfigItems.ContainsKey(name))
            {
                item = m_dictConfigItems[name];
            }
            return item;
        }

        /// <summary>
        /// Returns a copy of the keys, so editing the array does not change the dictionary. The
        /// order is the dictionary's enumeration order.
        /// </summary>
        public string[] GetAppNames()
        {
            string[] names = new string[m_dictConfigItems.Keys.Count];
            m_dictConfigItems.Keys.CopyTo(names, 0);
            return names;
        }
        #endregion
    }
}
