using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Configuration
{
    /// <summary>
    /// Defines common XML configuration accessing methods.
    /// Most common usage is to create a new instance Configuration() and then do the following...
    /// IF exists: config.SetConfigItemString("xPath", "MyNewConfigurationString");
    /// ELSE: config.GetConfigItemString("xPath", "DefaultValue");
    /// </summary>
    public class Configuration
    {
        // Startup config filename
        private readonly string BaseConfigName = "SUS.config";

        // Will contain the DOM model of the config file
        private XmlDocument configDoc;

        /// <summary>
        /// Current file path
        /// </summary>
        public string CurrentFilePath
        {
            get
            {
                return curFilePath;
            }
        }

        // Full path and filename for the XML config file
        private string curFilePath;

        private object configFileWriteLock = new object();

        #region Methods
        /// <summary>
        /// We will attach to base configuration file
        /// </summary>
        public Configuration(string filePath)
        {
            //Determine if the file exists and create if not
            Switch(filePath);
        }

        /// <summary>
        /// Used to reset the current instance of this class with the specified configuration file path.
        /// </summary>
        /// <param name="filePath"></param>
        public void Switch(string filePath)
        {
            // filePath is a folder; the config file name is always appended, whereas SaveAs takes
            // a full file path.
            curFilePath = filePath + System.IO.Path.DirectorySeparatorChar + BaseConfigName;

            //Check to see if the file exists, create new one if not
            if (!File.Exists(curFilePath))
            {
                //Create the directory if it doesn't exist
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                // The default file is only copied when the target is absent, so existing user
                // settings are never overwritten.
                string startupFile = ApplicationHelper.ApplicationPath
                + System.IO.Path.DirectorySeparatorChar + BaseConfigName;
                if (File.Exists(startupFile))
                {
                    // If no default exists in the install folder, nothing is copied and the load
                    // below fails, which the catch tolerates.
                    File.Copy(startupFile, curFilePath);
                }
            }

            // A missing or unreadable file leaves configDoc empty rather than failing; later reads
            // then create nodes with defaults and saves write a fresh file.
            try
            {
                ReadConfig();
            }
            catch (ApplicationException)
            {
                // If the base configuration file isn't found, then we should be able to proceed with default values...
            }
        }

        /// <summary>
        /// Returns the values of the specified attribute of all child items with the given name under the specified node
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public List<string> GetConfigItems(string path, string itemName, string attrName)
        {
            List<string> keys = new List<string>();

            bool created;
            // A read-only lookup that never creates nodes, so a missing path yields an empty list
            // without touching the file.
            XmlNode rootItem = GetNode(path, false, out created);
            if (rootItem != null)
            {
                foreach (XmlNode childItem in rootItem.ChildNodes)
                {
                    // Only direct children with this exact element name count; nested ones are not
                    // searched.
                    if (childItem.Name != itemName)
                    {
                        continue;
                    }

                    // Children lacking the attribute are skipped rather than yielding null
                    // entries.
                    XmlNode elementItem = childItem.Attributes.GetNamedItem(attrName);
                    if (elementItem != null)
                    {
                        keys.Add(elementItem.Value);
                    }
                }
            }

            return keys;
        }

        /// <summary>
        /// Retrieves the specified configuration item. Default value overrides null configuration item (and is written to the XML)
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetConfigItemString(string path, string defaultValue)
        {
            bool needsSet;
            XmlNode testNode = GetNode(path, true, out needsSet);
            // A default is stored and saved only when the node was just created; an existing but
            // empty node returns an empty string.
            if (needsSet)
            {
                //Write the default value and afterward save...
                testNode.InnerText = defaultValue;
                SaveConfig();
            }

            return testNode.InnerText;
        }

        /// <summary>
        /// Retrieves the specified configuration item. Default value overrides null configuration item (and is written to the XML)
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defaultValue">Used and written back when the stored value is not a valid boolean string (true/false).</param>
        /// <returns></returns>
        public bool GetConfigItemBool(string path, bool defaultValue)
        {
            // Stays at the default when parsing fails, so the caller gets the default even though
            // the stored text was invalid.
            bool i = defaultValue;
            string defaultValueStr = defaultValue.ToString();
            // Parsing is case-insensitive and tolerates surrounding whitespace; any other stored
            // text is replaced by the default on disk.
            try
            {
                i = bool.Parse(GetConfigItemString(path, defaultValueStr));
            }
            catch (Exception)
            {
                // Writes the default as "True" or "False", the form bool.ToString() produces.
                SetConfigItemString(path, defaultValueStr);
            }

            return i;
        }

        /// <summary>
        /// Sets the item and saves the configuration. a new item is created if not existing
        /// </summary>
        /// <param name="path"></param>
        /// <param name="val"></param>
        public void SetConfigItemString(string path, string val)
        {
            bool needsSet;
            XmlNode testNode = GetNode(path, true, out needsSet);
            testNode.InnerText = val;
            SaveConfig();

            return;
        }

        /// <summary>
        /// Sets the specified configuration item to a boolean value (stored as string) and saves the configuration
        /// </summary>
        /// <param name="path"></param>
        /// <param name="val"></param>
        public void SetConfigItemBool(string path, bool val)
        {
            SetConfigItemString(path, val.ToString());
            return;
        }

        /// <summary>
        /// Remove the specified node and attached value
        /// </summary>
        /// <param name="path"></param>
        public void RemoveConfigItem(string path)
        {
            bool created;
            // A missing path is not created, and nothing is saved when there is nothing to remove.
            XmlNode node = GetNode(path, false, out created);
            if (node != null)
            {
                node.ParentNode.RemoveChild(node);
                SaveConfig();
            }
        }

        public void SaveAs(string filePath)
        {
            // Later saves also go to the new path, but the document is not reloaded from it.
            curFilePath = filePath;
            SaveConfig();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the XML config doc from disk at the cached full path and filename
        /// </summary>
        private void ReadConfig()
        {
            configDoc = new XmlDocument();
            // Stops the loader from fetching external DTDs or entities referenced by the file.
            configDoc.XmlResolver = null;
            try
            {
                configDoc.Load(curFilePath);
            }
            catch (Exception ex)
            {
                // Callers see an ApplicationException whatever went wrong during load; the
                // original error is kept as InnerException.
                throw new ApplicationException(
                    Properties.Resources.ConfigurationNoConfigFile,
                    ex);
            }
        }

        /// <summary>
        /// Writes the XML config doc to disk at the cached full path and filename
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                // Only Save calls are serialised; changes to the in-memory document are not
                // covered by this lock.
                lock (configFileWriteLock)
                {
                    configDoc.Save(curFilePath);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(
                    Properties.Resources.ConfigurationSaveFailed,
                    ex);
            }
        }
        #region Recursive Methods...

        /// <summary>
        /// Returns the config xmlelement specified by the key path. 
        /// NOTE: This method does NOT set any value; missing nodes are only created when createOnFail is set
        /// </summary>
        /// <param name="path"></param>
        private XmlNode GetNode(string path, bool createOnFail, out bool nodeCreated)
        {
            //First decide if this is the root node...  Then if it is, just return that shit...
            XmlNode rootNode = GetRootNode(createOnFail, out nodeCreated);
            
            //Assuming that shit exists...  We need an object for rootNode
            if (rootNode != null)
            {
                //Check to see if node specified is root..  ex: path="appSettings"
                string[] nodes = path.Split(new char[] { '/' });

                //Now walk down the path to get the embedded node
                foreach (string node in nodes)
                {
                    // Empty segments from leading, trailing or doubled slashes are skipped, so
                    // "/a//b/" walks the same as "a/b".
                    if (node != string.Empty)
                    {
                        //Parse the node description and att attributes...
                        string[] subNodes = node.Split(new char[] { ':' });

                        if (subNodes.Length > 0)
                        {
                            // Path segments take the form "name" or "name:attr1:val1:attr2:val2";
                            // the element is built first and only attached to the document if no
                            // matching child exists.
                            XmlElement element = configDoc.CreateElement(subNodes[0]);

                            if (subNodes.Length > 1)
                            {
                                int i = 1;

                                // Reads name/value pairs after the element name; a trailing name
                                // with no value is dropped, so "item:key:a:extra" yields element
                                // "item" with only key="a".
                                while (subNodes.Length - i >= 2)
                                {
                                    XmlAttribute attribute = configDoc.CreateAttribute(subNodes[i]);
                                    attribute.Value = subNodes[i + 1];
                                    element.Attributes.Append(attribute);
                                    i = i + 2;
                                }
                            }

                            bool created;
                            // Each step descends into the matched or newly created child; with
                            // createOnFail false a missing step yields null and the walk stops, so
                            // the caller gets null.
                            rootNode = GetNodeFromParent(rootNode, element, createOnFail, out created);
                            // nodeCreated is set if any node along the path, including the root,
                            // had to be created, so callers know the leaf has no stored value yet.
                            if (created) nodeCreated = true;

                            if (rootNode == null) break;
                        }
                    }
                }
            }

            return rootNode;
        }

        /// <summary>
        /// Returns the root node or creates a new root node if it doesn't exist...
        /// </summary>
        /// <returns></returns>
        private XmlNode GetRootNode(bool createOnFail, out bool nodeCreated)
        {
            nodeCreated = false;
            // Searches the whole document, not only the top level, for the first SUSConfig
            // element.
            XmlNode rootNode = configDoc.SelectSingleNode("//SUSConfig");
            if (rootNode == null && createOnFail)
            {
                // Appending a second top-level element would make the document invalid, so this
                // only works while the document has no root element, as when loading failed and
                // left it empty.
                rootNode = configDoc.CreateElement("SUSConfig");
                configDoc.AppendChild(rootNode);
                nodeCreated = true;
            }

            return rootNode;
        }

        private XmlNode GetNodeFromParent(XmlNode parentNode, XmlNode testNode, bool createOnFail, out bool nodeCreated)
        {
            nodeCreated = false;

            foreach (XmlNode childNode in parentNode.ChildNodes)
            {
                if (childNode.Name == testNode.Name)
                {
                    // A child matches only if it has the same name and exactly the same attribute
                    // set with equal values, so a stored node carrying one extra attribute will
                    // not match and a duplicate sibling gets appended.
                    if (childNode.Attributes.Count == testNode.Attributes.Count)
                    {
                        bool found = true;

                        foreach (XmlAttribute a in childNode.Attributes)
                        {
                            string firstAttrVal = a.Value;
                            XmlNode nextAttr = testNode.Attributes.GetNamedItem(a.Name);
                            string nextAttrVal = nextAttr != null ? nextAttr.Value : null;
                            if (firstAttrVal != nextAttrVal)
                            {
                                found = false;
                                break;
                            }
                        }

                        if (found) return childNode;
                    }
                }
            }

            if (createOnFail)
            {
                parentNode.AppendChild(testNode);
                nodeCreated = true;
            }
            else
            {
                testNode = null;
            }

            return testNode;
        }
        #endregion
        #endregion
    }
}
