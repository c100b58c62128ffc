using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Plugin.RF7800S.ImportExport.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// This class represents the outward face of the RF7800S import exporter. This is the workhorse of the RF7800S import exporter.
    /// </summary>
    public class RF7800SExport : IPlanDataExporter, IPlugin, ICloneable
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public RF7800SExport()
        {
            // An empty constructor
        }
        #endregion

        #region Constants

        /// <summary>
        /// Stations are selected by this substring of their friendly name, so any station whose
        /// name contains it is exported, whatever else the name holds.
        /// </summary>
        private const string RF7800S = "RF-7800S";

        /// <summary>
        /// Preset property holding the name of the key a network uses; it is matched against
        /// ITEK.Name when checking expiry.
        /// </summary>
        private const string KEYNAME_NODE = "KeyName";

        /// <summary>
        /// Only the version is given to the declaration; encoding and standalone are left unset.
        /// </summary>
        private const string XML_VERSION = "1.0";

        /// <summary>
        /// Standard key file extension.
        /// </summary>
        private const string KEYFILE_EXTENSION = ".skf";
        #endregion
        #region IExporter Implementation

        /// <summary>
        /// Export network/station/key data to RF7800S technical interface file.
        /// </summary>
        /// <param name="fileName">The fully qualified file name to export the RF7800S data to.</param>
        public void Export(string fileName, XmlDocument data)
        {
            // Stays false when no matching station belongs to a network, which leads to the
            // nothing-to-export notification.
            bool foundRF7800S = false;
            // Without platform services nothing is written and no notification is raised; the call
            // simply returns.
            if (this.m_services != null)
            {
                //Write the SPR file - do altering of XML on in-memory data structure

                //First, go through all the RF7800S stations and tally the keys they use
                //  Also verify there is at least 1 network in plan with these stations
                List<string> KeyReferences = new List<string>();
                foreach (IStation station in this.m_services.DataManager.PlanStations)
                {
                    // A station that matches by name but belongs to no network is skipped and does
                    // not count toward foundRF7800S.
                    if (station.FriendlyName.Contains(RF7800S) && station.ContainingNetworks.Count() > 0)
                    {
                        foundRF7800S = true;
                        foreach (INetwork network in station.ContainingNetworks)
                        {
                            // A network shared by several stations yields the same key name more
                            // than once, so duplicates are dropped to keep one entry per key.
                            string KeyName = network.Preset.GetPropertyValue(KEYNAME_NODE);
                            if (!KeyReferences.Contains(KeyName))
                                KeyReferences.Add(KeyName);
                        }
                    }
                }

                if (foundRF7800S)
                {
                    //Second, check if all keys used are defined and do not have expired dates.  
                    //  This release doesn't support the idea of non-existant keys.  You are either
                    //  using them or you aren't.
                    bool foundExpiredKeys = false;
                    // Each referenced key is removed once it is found, so the loop can stop early
                    // when all are accounted for. Names never found among the defined keys stay in
                    // the list and do not block export.
                    foreach (ITEK key in this.m_services.KeyManager.Keys)
                    {
                        if (KeyReferences.Contains(key.Name))
                        {
                            // Compared against local time, so a key whose expiration has passed by
                            // even a moment blocks the whole export.
                            if (key.ExpirationDate < DateTime.Now)
                                foundExpiredKeys = true;
                            KeyReferences.Remove(key.Name);
                            if (KeyReferences.Count == 0)
                                break;
                        }
                    }
                    if (foundExpiredKeys)
                    {
                        this.m_services.UserNotificationService.AddNotification(this, Resources.ExpiredKeys, UserNotificationMessageType.Error);
                        // Nothing is written, and no prompt is shown, when any used key has
                        // expired.
                        return;
                    }

                    //Third, export the file 
                    string keyfileName = System.IO.Path.GetDirectoryName(fileName) + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(fileName) + KEYFILE_EXTENSION;

                    // Defaults to Yes so that when no key file exists the export goes ahead
                    // without asking.
                    DialogResult Allowoverwrite = DialogResult.Yes;
                    // Only the key file is checked here; the fill file at fileName is overwritten
                    // without a prompt.
                    if (File.Exists(keyfileName))
                        Allowoverwrite = MessageBox.Show(string.Format(Resources.FileExists, keyfileName), Resources.FileExistsTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (Allowoverwrite == DialogResult.Yes)
                    {
                        string KEK = string.Empty;
                        KEKForm kekForm = new KEKForm(false, false, false);
                        if (kekForm.ShowDialog() == DialogResult.OK)
                        {
                            KEK = kekForm.Value;

                            // The setter rejects keys that are not 32 or 64 hex digits by throwing
                            // InvalidCipherKeyException, which is not caught in this method.
                            RijndaelAlgorithm ra = new RijndaelAlgorithm(KEK);
                            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                            doc.LoadXml(Resources.SPRFillTransform);

                            System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
                            xslt.Load(doc);

                            // The transform is written to memory and reparsed so that an XML
                            // declaration can be added before the file is saved.
                            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(new System.IO.MemoryStream(), null);
                            TextWriter.Formatting = System.Xml.Formatting.Indented;
                            xslt.Transform(data, null, TextWriter);
                            TextWriter.Flush();
                            // Rewind so Load reads the transformed output from the start.
                            TextWriter.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                            System.Xml.XmlDocument docTranformedData = new System.Xml.XmlDocument();                            
                            docTranformedData.Load(TextWriter.BaseStream);

                            System.Xml.XmlDeclaration xmldecl = docTranformedData.CreateXmlDeclaration(XML_VERSION, null, null);
                            docTranformedData.InsertBefore(xmldecl, docTranformedData.DocumentElement);
                            
                            // The fill file is saved before the key file is built, so a failure
                            // after this point leaves a fill file with no matching key file.
                            docTranformedData.Save(fileName);

                            System.Xml.XmlDocument docKeys = new System.Xml.XmlDocument();
                            docKeys.LoadXml(Resources.SPRKeysTransform);

                            System.Xml.Xsl.XslCompiledTransform xsltKeys = new System.Xml.Xsl.XslCompiledTransform();
                            xsltKeys.Load(docKeys);

                            XmlTextWriter TextWriter1 = new System.Xml.XmlTextWriter(new System.IO.MemoryStream(), null);
                            TextWriter1.Formatting = System.Xml.Formatting.Indented;
                            // The key transform runs on the same input data as the fill transform,
                            // not on the fill output.
                            xsltKeys.Transform(data, null, TextWriter1);
                            TextWriter1.Flush();
                            TextWriter1.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                            XmlDocument doc1 = new XmlDocument();
                            doc1.Load(TextWriter1.BaseStream);

                            string strxpathorg = "//";
                            string xpath1 = "keys";
                            // Only the first "keys" element anywhere in the document is encrypted;
                            // if none exists the key file is saved in plain form.
                            XmlNode xnlRenamableNode = doc1.SelectSingleNode(strxpathorg + xpath1);
                            if (ra != null && xnlRenamableNode != null)
                            {
                                // The whole inner XML becomes one Base64 string, so the key
                                // entries are no longer visible as elements in the saved file.
                                string strEncryptedXml = ra.Encrypt(xnlRenamableNode.InnerXml);
                                xnlRenamableNode.InnerXml = strEncryptedXml;
                            }

                            System.Xml.XmlDeclaration xmldecl1 = doc1.CreateXmlDeclaration(XML_VERSION, null, null);
                            doc1.InsertBefore(xmldecl1, doc1.DocumentElement);

                            doc1.Save(keyfileName);

                            this.m_services.UserNotificationService.AddNotification(this, Resources.ExportSuccess, UserNotificationMessageType.None);
                        }                       
                        else
                            this.m_services.UserNotificationService.AddNotification(this, Resources.ExportCanceled, UserNotificationMessageType.None);
                    }
                }
                else
                {
                    this.m_services.UserNotificationService.AddNotification(this, Resources.NothingToExport, UserNotificationMessageType.Error);
                }
            }
        }

        /// <summary>
        /// This method gets the file filters of files that the plugin is designed to export.
        /// </summary>
        /// <returns>Returns a collection of strings that define the 
        /// file filters for opening exported files. 
        /// 
        /// All entries should be of the form: 
        /// 
        /// (*.filteredExportExtensions)|*.filteredExportExtensions
        /// 
        /// NOTE: ',' is the separator between file mask entries for multiple extensions.
        /// </returns>
        public IEnumerable<string> GetFileFilters()
        {
            // A single filter entry; the key file extension is not offered here.
            return new string[] { Resources.RF7800SFileFilter };
        }
        #endregion IPluginDataExporter Implementation;

        #region IPlugin Implementation

        /// <summary>
        /// This method gets all the plugins that were discovered by 
        /// this plugin.
        /// </summary>
        public IEnumerable<IPlugin> DiscoveredPlugins
        {
            get { return new IPlugin[] { }; }
        }

        /// <summary>
        /// Retrieve the plugins that this plugin claims to own.
        /// </summary>
        public IEnumerable<IPlugin> Features
        {
            get { return new IPlugin[] { }; }
        }

        /// <summary>
        /// Get the friendly name.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return Resources.RF7800SExportName;
            }
        }

        /// <summary>
        /// IPlugin initialization hook - perform post
        /// construction initialization.
        /// </summary>
        public void InitializePlugin()
        {
        }

        /// <summary>
        /// Specify whether control of export of this plugin 
        /// is controlled by the export control mechanism.
        /// </summary>
        public bool IsExportControlled
        {
            // Marks this exporter as subject to the platform's export control mechanism.
            get { return true; }
        }

        /// <summary>
        /// All plugins provide callbacks for initialization/handling events 
        /// providing services.
        /// 
        /// <P> For instance, if a plugin provides a service that another plugin wants to use...
        /// the plugin gets a callback on the method OnDeserializationComplete().  
        /// The implementor of this method should call any Attach methods they might need 
        /// on callers of their services.
        /// </summary>
        public void OnDeserializationComplete()
        {
        }

        /// <summary>
        /// This method relays the IPlatformServices to an IPlugin.
        /// </summary>
        public IPlatformServiceResolver PlatformServices
        {
            set
            {
                // Must be set before Export is called, otherwise Export does nothing.
                this.m_services = value;
            }
        }

        /// <summary>
        /// This event signals that the state of this plugin has changed.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// The platform version that this plugin is targeting.
        /// </summary>
        public string TargetPlatformVersion
        {
            get { return Resources.TargetPlatformVersion; }
        }

        /// <summary>
        /// Get the plugin version.
        /// </summary>
        public string Version
        {
            get
            {
                string NewVersion = string.Empty;
                Assembly a = System.Reflection.Assembly.GetAssembly(this.GetType());
                NewVersion = a.GetName().Version.ToString();
                return NewVersion;
            }
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Protected member that houses the platform service locator so any deriving classes can utilize the services.
        /// </summary>
        protected IPlatformServiceResolver m_services;

        #endregion
        #region ICloneable Members

        public object Clone()
        {
            // Returns a fresh instance without copying m_services, so the clone needs
            // PlatformServices set again before it can export.
            return new RF7800SExport();
        }

        #endregion
    }
}
