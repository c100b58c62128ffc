using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.ImportExport.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// The import half of the RF7800S import exporter: reads back a fill file and its key file (.skf) that
    /// RF7800SExport wrote, and hands the host the plan data they hold.
    /// </summary>
    public class RF7800SImport : IPlanDataImporter, IPlugin, ICloneable
    {
        #region Constants

        /// <summary>
        /// Standard key file extension.
        /// </summary>
        private const string KEYFILE_EXTENSION = ".skf";

        /// <summary>
        /// The element of the key file whose content RF7800SExport encrypted.
        /// </summary>
        private const string KEYS_NODE = "keys";

        #endregion

        #region IPlanDataImporter Implementation

        /// <summary>
        /// Import the RF7800S fill file and its key file: the keys are decrypted with the KEK the user gives and added
        /// to the plan's keys, and the fill's stations and networks are returned as plan data.
        /// </summary>
        /// <param name="fileName">The fully qualified name of the fill file.</param>
        /// <returns>The plan data, or null when nothing was imported.</returns>
        public XmlDocument Import(string fileName)
        {
            if (this.m_services == null)
            {
                return null;
            }
            try
            {
                XmlDocument fill = Load(fileName, Resources.xmlfillschema);
                if (!NamesAreFree(fill))
                {
                    return null;
                }

                string keyfileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + KEYFILE_EXTENSION);
                if (!File.Exists(keyfileName))
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Title = Resources.ImportKeyFileTitle;
                    dialog.Filter = Resources.ImportKeyFileFilter;
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        throw new OperationCanceledException(Resources.CancelMessage);
                    }
                    keyfileName = dialog.FileName;
                }
                XmlDocument keyFile = new XmlDocument();
                keyFile.Load(keyfileName);
                XmlNode keysNode = keyFile.SelectSingleNode("//" + KEYS_NODE);
                KEKForm.KEKState kekState = new KEKForm.KEKState();
                string keys = "<" + KEYS_NODE + ">" + KEKForm.DecryptAndGetKEK(keysNode.InnerText, ref kekState) + "</" + KEYS_NODE + ">";
                AddKeys(LoadXml(keys, Resources.xmlkeyschema));

                if (!SelectMissingKeys(fill))
                {
                    throw new OperationCanceledException(Resources.CancelMessage);
                }

                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(LoadXml(Resources.SPRFillToVpd, null));
                XmlDocument plan = new XmlDocument();
                using (XmlWriter writer = plan.CreateNavigator().AppendChild())
                {
                    xslt.Transform(fill, null, writer);
                }
                this.m_services.UserNotificationService.AddNotification(this, string.Format(Resources.ImportCompletedSuccessfully, fileName), UserNotificationMessageType.None);
                return plan;
            }
            catch (Exception e)
            {
                // a cancelled KEK entry, a KEK that failed each try, or a file that is not an RF7800S fill or key file
                this.m_services.UserNotificationService.AddNotification(this, string.Format(Resources.ImportFailed, fileName, e.Message), UserNotificationMessageType.Error);
                return null;
            }
        }

        /// <summary>
        /// This method gets the file filters of files that the plugin is designed to import.
        /// </summary>
        public IEnumerable<string> GetFileFilters()
        {
            return new string[] { Resources.RF7800SFileFilter };
        }

        #endregion

        #region Private Methods

        private static XmlDocument Load(string fileName, string schema)
        {
            return LoadXml(File.ReadAllText(fileName), schema);
        }

        /// <summary>
        /// Reads the XML, checked against the schema (with the RF7800S data types) when one is given.
        /// </summary>
        private static XmlDocument LoadXml(string xml, string schema)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            if (schema != null)
            {
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(XmlSchema.Read(new StringReader(Resources.sprdatatypes), null));
                settings.Schemas.Add(XmlSchema.Read(new StringReader(schema), null));
            }
            XmlDocument document = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                document.Load(reader);
            }
            return document;
        }

        /// <summary>
        /// The fill's stations and networks must not stand in the plan already.
        /// </summary>
        private bool NamesAreFree(XmlDocument fill)
        {
            bool free = true;
            foreach (XmlElement station in fill.SelectNodes("/radio-fill/station"))
            {
                if (this.m_services.DataManager.PlanStations.Any(other => other.Name == station.GetAttribute("name")))
                {
                    this.m_services.UserNotificationService.AddNotification(this, string.Format(Resources.StationsExist, station.GetAttribute("name")), UserNotificationMessageType.Error);
                    free = false;
                }
            }
            foreach (XmlElement net in fill.SelectNodes("/radio-fill/net"))
            {
                if (this.m_services.DataManager.PlanNetworks.Any(other => other.Name == net.GetAttribute("name")))
                {
                    this.m_services.UserNotificationService.AddNotification(this, string.Format(Resources.NetworksExist, net.GetAttribute("name")), UserNotificationMessageType.Error);
                    free = false;
                }
            }
            return free;
        }

        /// <summary>
        /// Adds the key file's keys to the plan; a key whose name the plan holds already is left out.
        /// </summary>
        private void AddKeys(XmlDocument keys)
        {
            foreach (XmlElement key in keys.SelectNodes("/keys/key"))
            {
                string name = key.GetAttribute("name");
                if (this.m_services.KeyManager.Keys.Any(other => other.Name == name))
                {
                    this.m_services.UserNotificationService.AddNotification(this, string.Format(Resources.KeyNameDuplicates, name), UserNotificationMessageType.Warning);
                    continue;
                }
                this.m_services.KeyManager.AddKey(name, (TEKType)Enum.Parse(typeof(TEKType), key.GetAttribute("type")), FriendlyName, key.InnerText,
                    XmlConvert.ToDateTime(key.GetAttribute("effective"), XmlDateTimeSerializationMode.Unspecified),
                    XmlConvert.ToDateTime(key.GetAttribute("expiration"), XmlDateTimeSerializationMode.Unspecified));
            }
        }

        /// <summary>
        /// A network whose key is neither in the key file nor in the plan gets the key the user selects or generates.
        /// </summary>
        /// <returns>False when the user cancelled.</returns>
        private bool SelectMissingKeys(XmlDocument fill)
        {
            List<XmlElement> nets = fill.SelectNodes("/radio-fill/net").Cast<XmlElement>()
                .Where(net => net.GetAttribute("key").Length > 0 && !this.m_services.KeyManager.Keys.Any(key => key.Name == net.GetAttribute("key")))
                .ToList();
            if (nets.Count == 0)
            {
                return true;
            }
            MissingKeyDialog dialog = new MissingKeyDialog(this.m_services, nets.Select(net => net.GetAttribute("name")).ToList());
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            foreach (XmlElement net in nets)
            {
                net.SetAttribute("key", dialog.SelectedKey.Name);
                foreach (XmlNode keyName in net.SelectNodes("Preset/KeyName"))
                {
                    keyName.InnerText = dialog.SelectedKey.Name;
                }
            }
            return true;
        }

        #endregion

        #region IPlugin Implementation

        public IEnumerable<IPlugin> DiscoveredPlugins
        {
            get { return new IPlugin[] { }; }
        }

        public IEnumerable<IPlugin> Features
        {
            get { return new IPlugin[] { }; }
        }

        public string FriendlyName
        {
            get { return Resources.RF7800SImportName; }
        }

        public void InitializePlugin()
        {
        }

        public bool IsExportControlled
        {
            get { return true; }
        }

        public void OnDeserializationComplete()
        {
        }

        public IPlatformServiceResolver PlatformServices
        {
            set { this.m_services = value; }
        }

        public event EventHandler StateChanged;

        public string TargetPlatformVersion
        {
            get { return Resources.TargetPlatformVersion; }
        }

        public string Version
        {
            get { return Assembly.GetAssembly(this.GetType()).GetName().Version.ToString(); }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// The platform service locator.
        /// </summary>
        protected IPlatformServiceResolver m_services;

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new RF7800SImport();
        }

        #endregion
    }
}
