using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalvelin.Utility.Config
{
    /// <summary>
    /// The settings of an application in one XML document, in the layout of a .config file:
    /// values are &lt;add key value&gt; elements under configuration/appSettings, and whole
    /// sections are elements under configuration, found by their tag.
    /// </summary>
    public static class AppConfig
    {
        private const string ROOT_TAG = "configuration";
        private const string SETTINGS_TAG = "appSettings";
        private const string EMPTY_CONFIG = "<configuration><appSettings /></configuration>";

        private static XmlDocument xmlDoc;
        private static bool initialized;

        /// <summary>
        /// The document in use; until Initialize is called it is an empty configuration.
        /// </summary>
        public static XmlDocument XmlDoc
        {
            get
            {
                if (xmlDoc == null)
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(EMPTY_CONFIG);
                }
                return xmlDoc;
            }
        }

        /// <summary>
        /// Loads the calling assembly's own config file (its path plus ".config"), or an empty
        /// configuration where there is none. Only the first call loads; later ones keep the
        /// values set since.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize()
        {
            if (!initialized)
            {
                string configFile = Assembly.GetCallingAssembly().Location + ".config";
                Initialize(File.Exists(configFile) ? File.ReadAllText(configFile) : EMPTY_CONFIG);
            }
        }

        /// <summary>
        /// Replaces the whole configuration with the given XML, in the same document, so that
        /// nodes its users made from XmlDoc can still be stored.
        /// </summary>
        public static void Initialize(string xml)
        {
            XmlDoc.LoadXml(xml);
            initialized = true;
        }

        public static string GetStringVal(string key, string defaultValue)
        {
            XmlElement setting = FindSetting(key);
            return setting == null ? defaultValue : setting.GetAttribute("value");
        }

        public static void SetStringVal(string key, string value)
        {
            XmlElement setting = FindSetting(key);
            if (setting == null)
            {
                setting = XmlDoc.CreateElement("add");
                setting.SetAttribute("key", key);
                Section(SETTINGS_TAG).AppendChild(setting);
            }
            setting.SetAttribute("value", value);
        }

        public static int GetIntegerVal(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetStringVal(key, null), out value) ? value : defaultValue;
        }

        public static void SetIntegerVal(string key, int value)
        {
            SetStringVal(key, value.ToString());
        }

        public static bool GetBoolVal(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetStringVal(key, null), out value) ? value : defaultValue;
        }

        public static void SetBoolVal(string key, bool value)
        {
            SetStringVal(key, value.ToString());
        }

        /// <summary>
        /// Returns the section with the given tag, or defaultNode where there is none.
        /// </summary>
        public static XmlNode GetXmlNode(string tag, XmlNode defaultNode)
        {
            return XmlDoc.DocumentElement[tag] ?? defaultNode;
        }

        /// <summary>
        /// Stores node as the section with the given tag, in place of any section there was.
        /// </summary>
        public static void SetXmlNode(string tag, XmlNode node)
        {
            XmlNode newNode = XmlDoc.ImportNode(node, true);
            XmlNode oldNode = XmlDoc.DocumentElement[tag];
            if (oldNode == null)
            {
                XmlDoc.DocumentElement.AppendChild(newNode);
            }
            else
            {
                XmlDoc.DocumentElement.ReplaceChild(newNode, oldNode);
            }
        }

        private static XmlElement FindSetting(string key)
        {
            foreach (XmlNode node in Section(SETTINGS_TAG).ChildNodes)
            {
                XmlElement setting = node as XmlElement;
                if (setting != null && setting.GetAttribute("key") == key)
                {
                    return setting;
                }
            }
            return null;
        }

        private static XmlNode Section(string tag)
        {
            XmlNode section = XmlDoc.DocumentElement[tag];
            if (section == null)
            {
                section = XmlDoc.DocumentElement.AppendChild(XmlDoc.CreateElement(tag));
            }
            return section;
        }
    }
}
