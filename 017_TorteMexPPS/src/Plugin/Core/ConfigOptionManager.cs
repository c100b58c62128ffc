namespace TorteMex.PPS.Plugin.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using TorteMex.PPS.Core;
    using TorteMex.PPS.Core.Contracts;
    using TorteMex.PPS.CPA.Contracts;
    using TorteMex.PPS.Utility;

    /// <summary>
    /// This is an <c>AbstractPlugin</c> that is designed to work with a <c>SmartPropertyGrid</c> but this would be associated with an 
    /// <c>AbstractStation</c> object.  The point of this class is to be a container for other 
    /// <see cref="TorteMex.PPS.Core.Contracts'IConfigurationOption">IConfigurationOption</see> objects as such.  A
    /// <see cref="TorteMex.PPS.Plugin.SPG.SmartPropertyGrid">SmartPropertyGrid</see> will recognize this object as simply a container.  
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SimpleConverter))]
    public class ConfigOptionManager : AbstractPlugin
    {
        /// <summary>
        /// Serialization identifier.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "ConfigOptionManagerSerializationVersion";
        
        /// <summary>
        /// Serialization version.
        /// </summary>
        private const int SERIALIZATION_VERSION = 2;

        /// <summary>
        /// This is the plugin that the <c>ConfigOptionManager</c> is associated with.
        /// </summary>
        private AbstractPlugin m_plugin;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigOptionManager"/> class.
        /// </summary>
        public ConfigOptionManager()
            : base()
        {
            // Set the working directory.
            this.SetWorkingDirectory();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigOptionManager"/> class.
        /// </summary>
        /// <param name="optionManager">The config option manager.</param>
        public ConfigOptionManager(ConfigOptionManager optionManager)
            : base(optionManager)
        {
            // The copy points at the same associated plugin as the source, and this constructor
            // does not recompute the working directory.
            this.m_plugin = optionManager.AssociatedPlugin;
        }

        /// <summary>
        /// This clones that which implements it.
        /// </summary>
        /// <returns>This returns a new instance of the implementing object.</returns>
        public override object Clone()
        {
            // This always builds a plain ConfigOptionManager, so each subclass overrides Clone to
            // keep its own type and fields.
            return new ConfigOptionManager(this);
        }

        /// <summary>
        /// This is a reference to the plugin that owns the collection of configuration options.
        /// </summary>
        [Browsable(false)]
        public AbstractPlugin AssociatedPlugin
        {
            get
            {
                return this.m_plugin;
            }
            set
            {
                // The working directory is derived from the plugin's assembly location, so it is
                // recomputed on every assignment; assigning null falls back to the base directory.
                this.m_plugin = value;
                this.SetWorkingDirectory();
            }
        }

        /// <summary>
        /// Discover the configuration options in the working directory.
        /// </summary>
        protected override void DiscoverPlugins()
        {
            // Only types implementing IConfigurationOption are discovered as children of this
            // manager.
            this.DiscoverPlugins(typeof(IConfigurationOption));
        }

        /// <summary>
        /// Returns the discovered plugins lookup id.
        /// </summary>
        /// <returns>The discovered plugins lookup id.</returns>
        protected override string GetDiscoveredPluginsLookupId()
        {
            // The associated plugin's type is appended to the id so that managers owned by
            // different plugin types keep separate discovered sets, e.g.
            // "baseId|AsmName,Ns.TypeName".
            if (this.AssociatedPlugin != null)
            {
                // Determine the AssemblyQualifiedName of the AssociatedPlugin's Type, so that
                // it can be used to do another lookup.
                string lookUpId = base.GetDiscoveredPluginsLookupId();
                Type associatedPluginType = this.AssociatedPlugin.GetType();
                return lookUpId + "|" + associatedPluginType.Assembly.GetName().Name + "," +
                    associatedPluginType.FullName;
            }

            // Without an associated plugin, the base id is used unchanged.
            return base.GetDiscoveredPluginsLookupId();
        }

        /// <summary>
        /// Set the working directory.
        /// </summary>
        protected override void SetWorkingDirectory()
        {
            // Check the associated plugin.
            if (this.AssociatedPlugin != null)
            {
                // Set the base working directory.
                this.m_workingDirectory = this.AssociatedPlugin.GetType().Assembly.Location;

                // Tack on a plugin files directory.
                this.m_workingDirectory = Path.Combine(Path.GetDirectoryName(this.m_workingDirectory), Path.GetFileNameWithoutExtension(this.m_workingDirectory));
            }
            else
            {
                // Call the base method.
                base.SetWorkingDirectory();
            }
        }

        /// <summary>
        /// This method will call the <c>NameValuePairs</c> method on every <c>IReportable</c> object in the 
        /// <c>ConfigOptionManager</c>.
        /// </summary>
        /// <returns>A <c>List</c> of <c>KeyValuePair</c>s where the key is the report tag and the value is the 
        /// value.</returns>
        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            // The list is never null; with no reportable features it is returned empty.
            List<KeyValuePair<string, string>> nameValuePairs = new List<KeyValuePair<string, string>>();

            // Iterate over the configuration options.
            foreach (IPlugin option in this.Features)
            {
                // Check whether the configuration option is reportable.
                IReportable reportableOption = option as IReportable;

                if (reportableOption != null)
                {
                    // Pairs are appended in Features order, and duplicate keys from different
                    // options are all kept.
                    nameValuePairs.AddRange(reportableOption.NameValuePairs);
                }
            }

            return nameValuePairs;
        }

        /// <summary>
        /// This handles the initialization of a <c>ConfigOptionManager</c> from deserialization.
        /// </summary>
        /// <param name="info">This is the serialization info instance.</param>
        /// <param name="context">This is the streaming context.</param>
        protected ConfigOptionManager(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Versions 1 and 2 are handled the same way, since this class stores nothing but its
            // version number and only the working directory needs recomputing.
            try
            {
                // Retrieve the serialization identifier.
                int serilizationVersion = info.GetInt32(ConfigOptionManager.SERIALIZATION_IDENTIFIER);
                if (serilizationVersion == SERIALIZATION_VERSION)
                {
                    this.SetWorkingDirectory();
                }

                // For backward compatibility, certain members of the 
                // old version need to be handled.
                else if (serilizationVersion == 1)
                {
                    // Set the working directory.
                    this.SetWorkingDirectory();
                }  
                else
                {
                    // Any version other than 1 or 2 is rejected.
                    throw new UnsupportedObjectVersionException(this.GetType(), serilizationVersion);
                }
            }
            catch (SerializationException e)
            {
                // Do nothing here - just write something out to the standard output.
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// This handles the work involved in serializing a <c>ConfigOptionManager</c>.
        /// </summary>
        /// <param name="info">This is the serialization info that will hold our info.</param>
        /// <param name="context">This is the streaming context for our context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialize the state of the base.
            base.GetObjectData(info, context);
            
            // Add pertinent data items.
            info.AddValue(ConfigOptionManager.SERIALIZATION_IDENTIFIER, ConfigOptionManager.SERIALIZATION_VERSION);
        }

        /// <summary>
        /// Serialize to XML.
        /// </summary>
        /// <param name="parentNode">The XML node.</param>
        public override void ToXml(XmlNode parentNode)
        {
            // Call the base class.
            base.ToXml(parentNode);

            // Iterate over the configuration options.
            foreach (IPlugin plugin in this.Features)
            {
                // Check whether the configuration option is XML exportable.
                IExportableToXml exportableToXmlPlugin = plugin as IExportableToXml;

                // If the configuration option can be exported to XML, it should be.
                if (exportableToXmlPlugin != null)
                {
                    // Each exportable option writes into the same parent node the base wrote to,
                    // not into a child node of its own.
                    exportableToXmlPlugin.ToXml(parentNode);
                }
            }
        }
    }
}
