using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    [Serializable()]
    [System.Diagnostics.DebuggerDisplay("Name = {Name} Type = {FriendlyName}")]
     public abstract class AbstractStation
         : AbstractPlugin, IAbstractStation2, IStation
    {
        protected const string USER_CONTROL_SUFFIX = "UserControl";
        protected const string STATION_NAME_REGISTRY_LOOKUP = "StationName";
        protected const string DEFAULT_STATION_NAME_PREFIX_RESOURCE_KEY = "DefaultStationNamePrefix";
        protected const string DESCRIPTION_RESOURCE_KEY = "Description";
        protected const string NOTES_RESOURCE_KEY = "Notes";
        protected const string ICON_RESOURCE_KEY = "Icon";
        protected const string LARGE_ICON_RESOURCE_KEY = "LargeIcon";
        protected const string SMALL_IMAGE_RESOURCE_KEY = "SmallImage";
        protected const string LARGE_IMAGE_RESOURCE_KEY = "LargeImage";

        private const string TYPE_NAME = "AbstractStation";
        private const string SERIALIZATION_IDENTIFIER = "AbstractStationSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_CONTAINING_NETWORKS = "ContainingNetworks";
        private const string SERIALIZATION_DESCRIPTION = "Description";
        private const string SERIALIZATION_DEFAULT_STATION_NAME_PREFIX = "DefaultStationNamePrefix";
        private const string SERIALIZATION_LINK_TYPES = "LinkTypes";
        private const string SERIALIZATION_NAME = "Name";
        private const string SERIALIZATION_NOTES = "Notes";
        private const string SERIALIZATION_RADIO_INDEX = "RadioIndex";
        private const string SERIALIZATION_STATION_FEATURES = "StationFeatures";
        private const string SERIALIZATION_WAVEFORM_STATION_FEATURE_SOURCES = "WaveformStationFeatureSoruces";

        private static Dictionary<Type, Image> s_smallImages = new Dictionary<Type, Image>();
        private static Dictionary<Type, Image> s_largeImages = new Dictionary<Type, Image>();

        /// <summary>
        /// Networks containing this station.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        protected List<INetwork> m_containingNetworks;

        /// <summary>
        /// Description of this station.
        /// </summary>
        protected string m_description;

        /// <summary>
        /// Default prefix used for generated station names.
        /// </summary>
        protected string m_defaultStationNamePrefix;

        /// <summary>
        /// Name of this station.
        /// </summary>
        protected string m_name;

        /// <summary>
        /// Notes of this station.
        /// </summary>
        protected string m_notes;

        /// <summary>
        /// Index used for generated station names.
        /// </summary>
        protected int m_radioIndex;

        /// <summary>
        /// Registry of station names in use.
        /// </summary>
        protected IUniqueEntryRegistry m_stationNameRegistry;

        /// <summary>
        /// Waveforms providing the waveform station features.
        /// </summary>
        private Dictionary<IWaveformStationFeature, IWaveform> m_waveformStationFeatureSources;

        /// <summary>
        /// Event for listeners to subscribe for changes to the Station's name.
        /// </summary>
        public event StationNameChangedEventHandler NameChanged;

        /// <summary>
        /// List of User Controls associated with this station.
        /// </summary>
        private List<UserControl> m_userControls =
            new List<UserControl>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public AbstractStation()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other">The other AbstractStation.</param>
        public AbstractStation(AbstractStation other)
            : base(other)
        {
            this.m_defaultStationNamePrefix = other.m_defaultStationNamePrefix;
            this.m_name = other.m_name;
            this.m_description = other.m_description;
            this.m_notes = other.m_notes;
            // When the new instance's index is still zero it becomes 1. Otherwise the index is
            // copied from the source station.
            if (this.m_radioIndex == 0)
            {
                this.m_radioIndex++;
            }
            else
            {
                this.m_radioIndex = other.m_radioIndex;
            }

            // Features carried over by the base copy still point at the source station. They are
            // redirected to this copy.
            foreach (IPlugin feature in this.Features)
            {
                if (feature is IStationFeature)
                {
                    ((IStationFeature)feature).ExtendedStation = this;
                }
            }
            // The copy gets its own list holding the same network references, so adding or
            // removing networks on one station does not affect the other.
            this.m_containingNetworks =
                new List<INetwork>();
            foreach (INetwork network in other.m_containingNetworks)
            {
                this.m_containingNetworks.Add(network);
            }
            // Waveform feature sources are not copied. The copy starts with an empty map.
            this.m_waveformStationFeatureSources =
                new Dictionary<IWaveformStationFeature, IWaveform>();
        }

        /// <summary>
        /// Initializes the Station with default values.
        /// </summary>
        private void Initialize()
        {
            try
            {
                // Default Name
                this.m_defaultStationNamePrefix = this.ResourceManager.GetString(
                    DEFAULT_STATION_NAME_PREFIX_RESOURCE_KEY);

                // Description
                this.m_description = this.ResourceManager.GetString(
                    DESCRIPTION_RESOURCE_KEY);

                // Notes
                this.m_notes = this.ResourceManager.GetString(
                    NOTES_RESOURCE_KEY);

                // Images are cached per concrete station type in static dictionaries. Only the
                // first instance of each type loads them from resources.
                Type thisType = this.GetType();

                // Graphics
                if (!AbstractStation.s_smallImages.ContainsKey(thisType))
                {
                    Image tmpSmall = null;
                    // An icon resource takes precedence and is scaled to 16x16. Without one, the
                    // "SmallImage" resource is used. The cached value may be null when neither
                    // resource exists.
                    Icon tmpSmallIcon = (Icon)this.ResourceManager.GetObject(AbstractStation.ICON_RESOURCE_KEY);
                    if (tmpSmallIcon != null)
                    {
                        tmpSmall = new Icon(tmpSmallIcon, 16, 16).ToBitmap();
                    }
                    else
                    {
                        tmpSmall = (Image)this.ResourceManager.GetObject(AbstractStation.SMALL_IMAGE_RESOURCE_KEY);
                    }
                    Bitmap tmpBitmap = tmpSmall as Bitmap;
                    if (tmpBitmap != null)
                    {
                        // Fuchsia pixels are treated as the transparent colour. Only bitmaps can
                        // be made transparent, so other image kinds are cached as they are.
                        tmpBitmap.MakeTransparent(Color.Fuchsia);
                    }
                    AbstractStation.s_smallImages.Add(thisType, tmpSmall);
                }

                if (!AbstractStation.s_largeImages.ContainsKey(thisType))
                {
                    // "LargeIcon" takes precedence, and "LargeImage" is the fallback. This
                    // resource is cast to Image, not Icon.
                    Image tmpLarge = (Image)this.ResourceManager.GetObject(AbstractStation.LARGE_ICON_RESOURCE_KEY);
                    if (tmpLarge == null)
                    {
                        tmpLarge = (Image)this.ResourceManager.GetObject(AbstractStation.LARGE_IMAGE_RESOURCE_KEY);
                    }
                    Bitmap tmpBitmap = tmpLarge as Bitmap;
                    if (tmpBitmap != null)
                    {
                        tmpBitmap.MakeTransparent(Color.Fuchsia);
                    }
                    AbstractStation.s_largeImages.Add(thisType, tmpLarge);
                }
            }
            catch (Exception ex)
            {
                // The message is traced and the exception is rethrown unchanged, so construction
                // still fails.
                System.Diagnostics.Trace.WriteLine(ex.Message);
                throw;
            }

            // A derived type that has already chosen a configuration type keeps it. Otherwise the
            // default station configuration option is used.
            if (this.m_configurationObjectType == null)
            {
                this.m_configurationObjectType = typeof(DefaultStationConfigurationOption);
            }

            // initial the station networks and station feature sources
            this.m_containingNetworks = new List<INetwork>();
            this.m_waveformStationFeatureSources = new Dictionary<IWaveformStationFeature, IWaveform>();
        }

        /// <summary>
        /// Performs updates needed for the station to be a template within
        /// Team Studio.
        /// </summary>
        private void TemplateUpdates()
        {
            this.CheckForDisposedObject();

            //
            // Disable Name
            //
            if (this.IsTemplate)
            {
                this.SetDisplayVisible(SERIALIZATION_NAME, false);
                this.m_name = "TEMPLATE"; // this is so it doesn't generate an ArgumentNullException below
            }
        }

        /// <summary>
        /// Accesses whether or not this object represents a design-time
        /// template.
        /// </summary>
        /// <returns>Whether or not this object represents a design-time
        /// template.</returns>
        [System.ComponentModel.Browsable(false)]
        public bool IsTemplate
        {
            get
            {
                this.CheckForDisposedObject();

                // Any instance that is not a clone counts as a template.
                return !this.IsClone;
            }
        }
        #region IStation

        /// <summary>
        /// Identifies the feature added event.
        /// </summary>
        public event StationFeatureAddedEventHandler FeatureAdded;

        /// <summary>
        /// Identifies the feature removed event.
        /// </summary>
        public event StationFeatureRemovedEventHandler FeatureRemoved;

        /// <summary>
        /// Identifies the containing network added event.
        /// </summary>
        public event ContainingNetworkAddedEventHandler ContainingNetworkAdded;

        /// <summary>
        /// Identifies the containing network removed event.
        /// </summary>
        public event ContainingNetworkRemovedEventHandler ContainingNetworkRemoved;

        /// <summary>
        /// Specifies any initialization necessary for this plugin.
        /// </summary>
        public override void InitializePlugin()
        {
            this.DiscoverPlugins();
            if ((this.m_configurationObjectType != null))
            {
                if (!AbstractPlugin.m_configurationObjectMap.ContainsKey(this.GetType()))
                {
                    this.InitializeConfigurationObject();
                }
            }

            // 
            // Station Name Restrictions Validation
            //
            SetNameRestrictions();

            //Grab the configuration object so it's seeded with factory default values
            object obj = GetConfigurationObject();

            // add the prefix that comes from the configuration option
            // in the current structure, this is done to allow the name prefix to be
            // stored in a global place
            if (((DefaultStationConfigurationOption)obj).NamePrefix == null)
            {
                ((DefaultStationConfigurationOption)obj).NamePrefix = this.m_defaultStationNamePrefix;
            }

            // Look up the station name registry
            IUniqueEntryRegistry stationNameRegistry =
                this.m_platformServiceResolver.UniqueEntryRegistryServer.GetRegistry(
                    STATION_NAME_REGISTRY_LOOKUP);

            // Query the base class to see if this radio has already been named
            if ((this.m_radioIndex == 0))
            {
                this.m_name = this.m_defaultStationNamePrefix;
            }
            else
            {
                // Generated names are the configured prefix followed by the running index. For
                // example, with prefix "RAD", index 1, and "RAD1" and "RAD2" already registered,
                // the loop settles on "RAD3" and the index ends at 4.
                String name = ((DefaultStationConfigurationOption)obj).NamePrefix + this.m_radioIndex;

                // Each probe only reads the registry. The name is claimed later, when the Name
                // setter adds it.
                while (stationNameRegistry.Contains(name))
                {
                    this.m_radioIndex++;
                    name = ((DefaultStationConfigurationOption)obj).NamePrefix + this.m_radioIndex;
                }

                // The index is advanced past the name just taken, so the next name generated from
                // this object starts one higher.
                this.m_radioIndex++;
                // Assigning through the property, not the field, validates the name, registers it
                // and raises NameChanged.
                this.Name = name;
            }

            // The base initialization runs after the name is set, and the template adjustments run
            // last so that they can override the generated name.
            base.InitializePlugin();

            //
            // Station is a template within Team Studio.
            //
            TemplateUpdates();
        }

        /// <summary>
        /// Invokes when post deserialization modifications would like
        /// to be performed on the object, but after all sub-objects
        /// in the object graph have been completely deserialized, via
        /// the implementation of the IDeserializationCompleteCallback 
        /// interface.
        /// </summary>
        protected override void
            OnObjectDeserializationComplete()
        {
            base.OnObjectDeserializationComplete();
           
            //
            // Station Name Restrictions Validation
            //
            SetNameRestrictions();

            //
            // Station is a template within Team Studio.
            //
            TemplateUpdates();
        }

        /// <summary>
        /// Restore Factory Defaults Overridden
        /// </summary>
        public override void RestoreFactoryDefaults()
        {
            base.RestoreFactoryDefaults();

            // add the default prefix from the plugin
            ((DefaultStationConfigurationOption)this.GetConfigurationObject()).NamePrefix = this.m_defaultStationNamePrefix;
        }

        /// <summary>
        /// Invoked when the Platform Services have been initialized or changed.
        /// </summary>
        protected override void
            OnPlatformServicesChanged()
        {
            base.OnPlatformServicesChanged();

            // The name registry is fetched again whenever platform services change. Name changes
            // and Dispose use this field.
            m_stationNameRegistry =
                m_platformServiceResolver.UniqueEntryRegistryServer.GetRegistry(
                    STATION_NAME_REGISTRY_LOOKUP);
        }

        /// <summary>
        /// Provides initialization as a feature is discovered.
        /// </summary>
        /// <param name="feature">The discovered feature.</param>
        protected override void
            InitializeFeature(IPlugin feature)
        {
            base.InitializeFeature(feature);

            // Set Extended Station
            IStationFeature stationFeature = feature as IStationFeature;
            if ((stationFeature != null))
            {
                stationFeature.ExtendedStation = this;
            }

            // configure feature deserialization callback information
            IAbstractStationFeature2 tmpFeature = feature as IAbstractStationFeature2;
            if ((tmpFeature != null))
            {
                // A feature learns whether it was added after deserialization finished, which
                // tells it whether it is new to a loaded station.
                tmpFeature.IsNewFeatureAddedOnDeserialization = this.IsObjectDeserializationComplete;
            }
        }

        /// <summary>
        /// Creates the features for this station.
        /// </summary>
        protected override void
            CreateFeatures()
        {
            //requery because the available station plugins have already
            //been loaded at this point. Ensure it is the same type of 
            //station as the "this" instance
            IStation template = null;
            // The features found during discovery are pointed at the registered plugin instance of
            // this same station type, not at this object. The loop stops at the first feature that
            // already has an extended station.
            foreach (IPlugin readFeature in this.DiscoveredPlugins)
            {
                //Only do it once. Local var will determine if found in previous iteration
                IStationFeature stationFeature = readFeature as IStationFeature;
                if (stationFeature != null)
                {
                    if (stationFeature.ExtendedStation != null)
                    {
                        //Stop assigning station                            
                        break;
                    }
                    else if (template == null)
                    {
                        //Find the station of the same type as "this" object
                        template = PlatformServices.PluginStore.StationPlugins.FirstOrDefault(
                            delegate(IStation station) { return station.GetType() == this.GetType(); });
                    }

                    // Set Extended Station
                    stationFeature.ExtendedStation = template; //don't pass ourselves, we may be a template
                }
            }
            base.CreateFeatures();
        }


        /// <summary>
        /// Disposes this IStation.
        /// </summary>
        public override void Dispose()
        {
            if (!this.IsDisposed)
            {
                //
                // Clean up template maps
                //
                if (this.IsTemplate)
                {
                    // Find the template of this type.
                    Type myType = this.GetType();
                    // The registered plugin of this exact type is the template. When another
                    // template instance is disposed, its features are handed back to that plugin
                    // so they do not refer to a disposed station.
                    IStation template =
                        PlatformServices.PluginStore.StationPlugins.FirstOrDefault(
                            delegate(IStation station) { return station.GetType() == myType; });

                    if (!object.ReferenceEquals(this, template))
                    {
                        foreach (IPlugin feature in this.DiscoveredPlugins)
                        {
                            IStationFeature sf = feature as IStationFeature;
                            if ((sf != null)
                                && (object.ReferenceEquals(sf.ExtendedStation, this)))
                            {
                                sf.ExtendedStation = template;
                            }
                        }
                    }
                }

                // Releases this station's name so another station can take it.
                if (m_stationNameRegistry.Contains(this.Name))
                {
                    m_stationNameRegistry.Remove(this.Name);
                }

                // Each control is unhooked before it is disposed, so userControl_Disposed does not
                // remove items from the list while ForEach is walking it.
                m_userControls.ForEach(delegate(UserControl control)
                {
                    // Remove event associations
                    control.Disposed -= new EventHandler(userControl_Disposed);

                    // Dispose
                    control.Dispose();
                });
                m_userControls.Clear();
            }
            // The base dispose runs even when the object was already disposed.
            base.Dispose();
        }

        /// <summary>
        /// Creates the station's UserControl.
        /// </summary>
        /// <returns>UserControl for this station.</returns>
        private UserControl
            CreateUserControl()
        {
            this.CheckForDisposedObject();

            // A station type can supply its own control by declaring a type named after its full
            // name plus "UserControl" in the same assembly. That type needs a constructor that
            // takes the station.
            System.Type userControlType =
                this.GetType().Assembly.GetType(this.GetType().FullName + USER_CONTROL_SUFFIX);

            if (userControlType == null)
            {
                userControlType = typeof(DefaultStationUserControl);
            }

            UserControl control =
                (UserControl)System.Activator.CreateInstance(
                    userControlType,
                    new object[] { this });

            // The station tracks every control it creates and disposes any that are still alive
            // when the station is disposed. A control disposed earlier removes itself through this
            // handler.
            control.Disposed += new EventHandler(userControl_Disposed);
            m_userControls.Add(control);

            return control;
        }

        /// <summary>
        /// Invokes when a UserControl this object manages has been disposed.
        /// </summary>
        /// <param name="sender">The control disposed.</param>
        /// <param name="e">EventArgs describing the event circumstances.</param>
        private void
            userControl_Disposed(object sender, EventArgs e)
        {
            UserControl control = sender as UserControl;
            if ((control != null))
            {
                control.Disposed -= new System.EventHandler(userControl_Disposed);
                if (m_userControls.Contains(control))
                {
                    m_userControls.Remove(control);
                }
            }
        }

        /// <summary>
        /// Adds a containing network for this IStation.
        /// </summary>
        /// <param name="network">The INetwork containing this IStation.</param>
        public virtual void
            AddContainingNetwork(INetwork network)
        {
            this.CheckForDisposedObject();

            // Adding a network that is already present does nothing and raises no event.
            if (!this.m_containingNetworks.Contains(network))
            {
                this.m_containingNetworks.Add(network);
                this.OnContainingNetworkAdded(network);
            }
        }

        /// <summary>
        /// Invokes when a new containing network has been added to this
        /// IStation.
        /// </summary>
        /// <param name="network">INetwork being associated with this
        /// IStation.</param>
        protected virtual void
            OnContainingNetworkAdded(INetwork network)
        {
            this.CheckForDisposedObject();

            if (this.ContainingNetworkAdded != null)
            {
                this.ContainingNetworkAdded(network);
            }

            // if the network is of radio type and this is the first time
            // the waveform is associated to the radio then display a warning:
            // optional network is not installed

            if ((this.GetContainingNetworkCount(network) == 1) && (this.IsOptionalNetwork(network)))
            {
                this.DisplayOptionalNetworkWarning(network);
            }
        }

        /// <summary>
        /// Invokes when a radio has been added to a network to return the number
        /// of networks of the same type that currently contain this radio.
        /// </summary>
        /// <param name="network">INetwork being associated with this radio.</param>
        /// <returns>Number of networks containing this radio of the same type as
        /// the one being added.</returns>
        protected virtual int GetContainingNetworkCount(INetwork network)
        {
            if (network == null)
            {
                throw new ArgumentNullException("network");
            }

            // Every containing network must have a preset. Networks already in the list are
            // compared by the runtime type of their preset.
            if (network.Preset == null)
            {
                throw new ArgumentNullException("network.Preset");
            }

            int count = 0;

            // loop through the waveform and increment a counter if the waveform has the same type as the one being added
            Type networkType = network.Preset.GetType();

            foreach (INetwork containingNetwork in this.ContainingNetworks)
            {
                if (containingNetwork.Preset.GetType() == networkType)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Indicates if the waveform is optional for this radio.
        /// </summary>
        /// <param name="network">INetwork being associated with this radio.</param>
        /// <returns>true if the waveform is optional, else false.</returns>
        protected virtual bool IsOptionalNetwork(INetwork network)
        {
            return false;
        }

        /// <summary>
        /// Displays a warning indicating the optional waveform is not installed
        /// for this radio.
        /// </summary>
        /// <param name="network">INetwork being associated with to this radio.</param>
        protected virtual void DisplayOptionalNetworkWarning(INetwork network)
        {
            if (network == null)
            {
                throw new ArgumentNullException("network");
            }

            if (network.Preset == null)
            {
                throw new ArgumentNullException("network.Preset");
            }

            PlatformServices.UserNotificationService.AddNotification(this,
                string.Format("Configuration setup only applicable to radios installed with the optional {0} waveform.", network.Preset.FriendlyName),
                UserNotificationMessageType.Warning);
        }

        /// <summary>
        /// Provides an extension point for directly
        /// adding IStationFeature instances to an IStation.
        /// </summary>
        /// <param name="feature">The IPlugin to add.</param>
        public virtual void
            AddFeature(IStationFeature feature)
        {
            this.CheckForDisposedObject();

            // The feature is attached to this station after the base add, and listeners are
            // notified last.
            base.AddFeature(feature);
            feature.ExtendedStation = this;

            if (this.FeatureAdded != null)
            {
                this.FeatureAdded(this, feature);
            }
        }

        /// <summary>
        /// Assoicates a waveform as the source of the specified feature
        /// </summary>
        /// <param name="feature">The feature provided by the waveform</param>
        /// <param name="source">The providing waveform</param>
        public virtual void SetFeatureSource(IWaveformStationFeature feature, IWaveform source)
        {
            this.CheckForDisposedObject();
            // The source is stored on the station and also on the feature itself. Setting a
            // feature again replaces its source.
            if (!this.m_waveformStationFeatureSources.ContainsKey(feature))
            {
                this.m_waveformStationFeatureSources.Add(
                    feature, source);
            }
            else
            {
                this.m_waveformStationFeatureSources[feature] = source;
            }
            feature.SourceWaveform = source;
        }

        /// <summary>
        /// Indicates whether the station may be instantiated directly.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool
            AllowsDirectInstantiation
        {
            get
            {
                this.CheckForDisposedObject();

                return true;
            }
        }

        /// <summary>
        /// Allows for specific restrictions on the network description by
        /// waveform.
        /// </summary>
        /// <param name="preset">IWaveform being added to this station.</param>
        /// <param name="allowedCharacters">Characters that are allowed.</param>
        /// <param name="casing">Value indicating the expected character casing.</param>
        /// <param name="minLength">Value indicating the minimum legal length.</param>
        /// <param name="maxLength">Value indicating the maximum legal length.</param>
        public virtual void
            GetNetworkDescriptionRestrictions(
            IWaveform preset,
            out string allowedCharacters,
            out CharacterCasing casing,
            out int minLength,
            out int maxLength)
        {
            this.CheckForDisposedObject();

            // If a value is not set for an out parameter, a compiler error
            // will be generated so the values must be set.

            // This indicates that no restrictions are to be applied during
            // attempts to set the network description.
            allowedCharacters = null;
            // Returning null for allowed characters means any character is accepted. The length
            // range 0 to int.MaxValue means no limit.
            casing = CharacterCasing.Normal;
            minLength = 0;
            maxLength = int.MaxValue;
        }

        /// <summary>
        /// Allows for specific restrictions on the network name by waveform.
        /// </summary>
        /// <param name="preset">IWaveform being added to this station.</param>
        /// <param name="allowedCharacters">Characters that are allowed.</param>
        /// <param name="casing">Value indicating the expected character casing.</param>
        /// <param name="minLength">Value indicating the minimum legal length.</param>
        /// <param name="maxLength">Value indicating the maximum legal length.</param>
        public virtual void
            GetNetworkNameRestrictions(
            IWaveform preset,
            out string allowedCharacters,
            out CharacterCasing casing,
            out int minLength,
            out int maxLength)
        {
            this.CheckForDisposedObject();

            // If a value is not set for an out parameter, a compiler error
            // will be generated so the values must be set.

            // Only letters and digits are allowed in the network name.
            allowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            casing = CharacterCasing.Normal;
            minLength = 0;
            maxLength = int.MaxValue;
        }

        /// <summary>
        /// Allows for specific restrictions on the network name by waveform.
        /// </summary>
        /// <param name="preset">IWaveform being added to this station.</param>
        /// <param name="allowedCharacters">Characters that are allowed.</param>
        /// <param name="casing">Value indicating the expected character casing.</param>
        /// <param name="minLength">Value indicating the minimum legal length.</param>
        /// <param name="maxLength">Value indicating the maximum legal length.</param>
        /// <param name="reservedNames">Reserved names</param>
        public virtual void
            GetNetworkNameRestrictions(
            IWaveform preset,
            out string allowedCharacters,
            out CharacterCasing casing,
            out int minLength,
            out int maxLength,
            out List<string> reservedNames)
        {
            this.CheckForDisposedObject();

            // If a value is not set for an out parameter, a compiler error
            // will be generated so the values must be set.

            // Use the basic network name restrictions with no reserved names.
            GetNetworkNameRestrictions(preset, out allowedCharacters, out casing, out minLength, out maxLength);
            reservedNames = new List<string>();
        }

        /// <summary>
        /// Determines whether or not a network is allowed to be added to
        /// the given ITopology.
        /// </summary>
        /// <param name="network">INetwork to add to the ITopology.</param>
        /// <param name="context">The ITopology to which the network is to be
        /// added.</param>
        /// <param name="reason">The output containing the explanation for any false return.</param>
        /// <returns>Whether or not the network is to be allowed to be added to
        /// the given ITopology.</returns>
        public virtual bool CanAddNetworkToTopology(INetwork network, ITopology context, ref string reason)
        {
            this.CheckForDisposedObject();

            return true;
        }

        /// <summary>
        /// Determines whether or not a station is allowed to be added (placed on)
        /// the given ITopology.
        /// </summary>
        /// <param name="network">INetwork which this IStation belongs.</param>
        /// <param name="context">The ITopology to which this station is to be
        /// added.</param>
        /// <param name="reason">The output containing the explanation for any false return.</param>
        /// <returns>Whether or not this station is to be allowed to be added to
        /// the given ITopology.</returns>
        public virtual bool CanAddStationToTopology(INetwork network, ITopology context, ref string reason)
        {
            this.CheckForDisposedObject();

            return true;
        }

        /// <summary>
        /// Determines whether or not a station is allowed to be added (as
        /// a member) to the given INetwork within the given ITopology.
        /// </summary>
        /// <param name="network">INetwork which this IStation belongs.</param>
        /// <param name="context">The ITopology to which this station is to be
        /// added.</param>
        /// <param name="reason">The output containing the explanation for any false return.</param>
        /// <returns>Whether or not this station is to be allowed to be added to
        /// the given ITopology.</returns>
        public virtual bool CanAddStationToNetwork(INetwork network, ITopology context, ref string reason)
        {
            this.CheckForDisposedObject();
            bool returnVal = true;

            //
            // Name is valid?
            //
            string allowedCharacters;
            CharacterCasing casing;
            int minLength;
            int maxLength;
            List<string> reservedNames;

            // Checks run in order: characters, length, reserved names, then the description. The
            // first failure sets the reason and skips the remaining checks. The network name and
            // description must not be null.
            this.GetNetworkNameRestrictions(network.Preset, out allowedCharacters, out casing, out minLength, out maxLength, out reservedNames);
            if (allowedCharacters != null)
            {
                // check and make sure all characters are allowed
                foreach (char cur in network.Name)
                {
                    if (allowedCharacters.IndexOf(cur) < 0)
                    {
                        returnVal = false;
                        reason = "The Network Name is not allowed to contain the character '" + cur + "'";
                        break;
                    }
                }
            }

            if (returnVal)
            {
                // For example, with a minimum of 1 and a maximum of 8, the reason reads "Network
                // Name must be 1 to 8 characters in length."
                if ((network.Name.Length < minLength) || network.Name.Length > maxLength)
                {
                    returnVal = false;
                    reason = "Network Name must be " + minLength + " to " + maxLength + " characters in length.";
                }
            }

            // check reserved names

            if ((returnVal && (reservedNames != null)))
            {
                foreach (string resName in reservedNames)
                {
                    // Reserved names are compared with exact, case-sensitive string equality.
                    if (network.Name == resName)
                    {
                        returnVal = false;
                        reason = "The Network Name " + network.Name + " is reserved.";
                        break;
                    }
                }
            }

            //
            // Description is valid?
            //
            if (returnVal)
            {
                this.GetNetworkDescriptionRestrictions(network.Preset, out allowedCharacters, out casing, out minLength, out maxLength);
                if (allowedCharacters != null)
                {
                    // check and make sure all characters are allowed
                    foreach (char cur in network.Description)
                    {
                        if (allowedCharacters.IndexOf(cur) < 0)
                        {
                            returnVal = false;
                            reason = "The Network Description is not allowed to contain the character '" + cur + "'";
                            break;
                        }
                    }
                }

                if (returnVal)
                {
                    if ((network.Description.Length < minLength) || network.Description.Length > maxLength)
                    {
                        returnVal = false;
                        reason = "Network Description must be " + minLength + " to " + maxLength + " characters in length.";
                    }
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Invokes when a member station of a network will be validated with
        /// respect to its membership in a given network.
        /// </summary>
        /// <param name="network">The network for which the member is being validated.</param>
        /// <param name="context">The topology containing the network.</param>
        public virtual bool CanBeMemberOfNetwork(INetwork network, ITopology context, ref string reason)
        {
            this.CheckForDisposedObject();

            //  must return true or else the feature check afterwards will
            //  not be done.
            bool returnVal = true;

            // Network members, topology networks and topology stations are copied into lists so
            // that membership can be tested with Contains.
            List<IStation> memberStations = new List<IStation>(network.MemberStations);

            //  If we are in connectivity
            if ((context != null) && context.IsConnectivity)
            {
                List<INetwork> networks = new List<INetwork>(context.Networks);
                List<IStation> stations = new List<IStation>(context.Stations);

                //  If this network has not been added to the topology yet, do it now
                if (!networks.Contains(network))
                {
                    returnVal = this.CanAddNetworkToTopology(network, context, ref reason);
                }
                //  If this station has not been added to the topology, do it now
                else if (!stations.Contains(this))
                {
                    returnVal = this.CanAddStationToTopology(network, context, ref reason);
                }
                //  Validate this station
                else if (!memberStations.Contains(this))
                {
                    returnVal = this.CanAddStationToNetwork(network, context, ref reason);
                }
            }
            //  If we are in the plan, validate this station
            else if ((context != null) && !context.IsConnectivity)
            {
                List<INetwork> networks = new List<INetwork>(context.Networks);
                List<IStation> stations = new List<IStation>(context.Stations);

                // In the plan, membership is validated only when the network is already in the
                // plan and this station is not yet a member.
                if (!memberStations.Contains(this) && networks.Contains(network))
                {
                    returnVal = this.CanAddStationToNetwork(network, context, ref reason);
                }
                
            }
            //  It's neither in connectivity or plan (not sure what this is)
            else
            {
                // Reached only when the context is null.
                returnVal = this.CanAddStationToNetwork(network, context, ref reason);
            }

            // Feature Checks
            if (returnVal)
            {
                // Every station feature must accept the membership. The first refusal stops the
                // loop, and its reason is kept.
                foreach (IPlugin plugin in this.Features)
                {
                    IAbstractStationFeature stationFeature = plugin as IAbstractStationFeature;

                    if (stationFeature != null)
                    {
                        returnVal = stationFeature.CanBeMemberOfNetwork(network, context, ref reason);
                    }

                    if (!returnVal)
                    {
                        break;
                    }
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Removal is allowed unless a station feature refuses it. The first refusal stops the
        /// check, and its reason is returned.
        /// </summary>
        public virtual bool CanBeRemovedFromNetwork(INetwork network, ITopology context, ref string reason)
        {
            this.CheckForDisposedObject();

            //  must return true or else the feature check afterwards will
            //  not be done.
            bool returnVal = true;

            //  Feature Checks
            if (returnVal)
            {
                foreach (IPlugin plugin in this.Features)
                {
                    IAbstractStationFeature stationFeature = plugin as IAbstractStationFeature;

                    if (stationFeature != null)
                    {
                        returnVal = stationFeature.CanBeRemovedFromNetwork(network, context, ref reason);
                    }
                    if (!returnVal)
                    {
                        break;
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Exposes the networks in which this IStation is a containing network.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IEnumerable<INetwork>
            ContainingNetworks
        {
            get
            {
                this.CheckForDisposedObject();

                return this.m_containingNetworks;
            }
        }

        /// <summary>
        /// Accesses a value associated with a description or notes for the IStation.
        /// </summary>
        /// <returns>String associated with a description or notes for
        /// the IStation.</returns>
        [global::TorteMex.PPS.Core.DisplayOrder(2)]
        [VisualHint.SmartPropertyGrid.SortedCategoryAttribute("Station Information", (int)CategoryOrder.StationInformation)]
        [global::System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public virtual string
            Description
        {
            get
            {
                this.CheckForDisposedObject();

                return m_description;
            }
            set
            {
                this.CheckForDisposedObject();

                // OnDescriptionChanged, and through it OnStateChanged, is raised only when the
                // value actually differs.
                if (m_description != value)
                {
                    m_description = value;
                    this.OnDescriptionChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Invokes when changes to this station's description are
        /// received.
        /// </summary>
        /// <param name="e">EventArgs containing the event data.</param>
        public virtual void
            OnDescriptionChanged(EventArgs e)
        {
            this.CheckForDisposedObject();

            this.OnStateChanged(e);
        }

        /// <summary>
        /// Informs whether or not this instance of an IStation is associated
        /// with a Jalvelin radio.
        /// </summary>
        /// <returns>true if this IStation is associated with a Jalvelin radio,
        /// else false.</returns>
        [System.ComponentModel.Browsable(false)]
        public virtual bool
            IsJalvelinStation
        {
            get
            {
                this.CheckForDisposedObject();

                return true;
            }
        }

        /// <summary>
        /// Allows for modification of the name restrictions by derived stations.
        /// </summary>
        protected virtual void
            SetNameRestrictions()
        {
            this.CheckForDisposedObject();
            string allowedCharacters;
            global::System.Windows.Forms.CharacterCasing casing;
            int minLength;
            int maxLength;

            //
            // NOTE: We don't need to unregister minLength/maxLength validators.
            //       The way that PropertyValidator works is that it looks up
            //       all derived PropertyValidatorAttribute instances and will
            //       perform the validation on all instances that are registered
            //       for the given property name (example: "Name").
            //
            //       Having said that, the GetNameRestrictions() method should
            //       always return valid values for all output parameters...
            this.GetNameRestrictions(out allowedCharacters, out casing, out minLength, out maxLength);

            global::TorteMex.PPS.Plugin.SPG.Validation.StringPropertyValidatorAttribute tempValidator = null;
            // When no allowed characters are given, the validator accepts letters, digits, spaces
            // and symbols. Casing and length limits still apply.
            if (allowedCharacters == null)
            {
                tempValidator = new global::TorteMex.PPS.Plugin.SPG.Validation.StringPropertyValidatorAttribute(
                        true, true, true, // alphanumeric, spaces, and symbols
                        casing, minLength, maxLength);
            }
            else
            {
                tempValidator = new global::TorteMex.PPS.Plugin.SPG.Validation.StringPropertyValidatorAttribute(
                    allowedCharacters, casing, minLength, maxLength);
            }

            // The validator is attached to the "Name" property. PropertyValidator runs it when the
            // Name setter validates a new value.
            base.SetAttribute(AbstractStation.SERIALIZATION_NAME, tempValidator);
        }

        /// <summary>
        /// Allows for specific restrictions on the station name.
        /// </summary>
        /// <param name="allowedCharacters">Characters that are allowed.</param>
        /// <param name="casing">Value indicating the expected character casing.</param>
        /// <param name="minLength">Value indicating the minimum legal length.</param>
        /// <param name="maxLength">Value indicating the maximum legal length.</param>
        public virtual void
            GetNameRestrictions(
                out string allowedCharacters,
                out global::System.Windows.Forms.CharacterCasing casing,
                out int minLength,
                out int maxLength)
        {
            this.CheckForDisposedObject();

            // If a value is not set for an out parameter, a compiler error
            // will be generated so the values must be set.

            // Station names are upper case letters and digits, 1 to 20 characters.
            allowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            casing = CharacterCasing.Upper;
            minLength = 1;
            maxLength = 20;
        }

        /// <summary>
        /// Accesses a string associated with a friendly name for this
        /// instance of an IStation.
        /// </summary>
        /// <returns>A string associated with a friendly name for this
        /// instance of an IStation.</returns>
        /// <remarks>This is an applicable extension point that would allow
        /// custom restrictions to be placed on the Name property.</remarks>
        [global::System.ComponentModel.MergableProperty(false)]
        [global::TorteMex.PPS.Plugin.SPG.Editors.PropertyEditorAttribute("StringPropertyEditor")]
        [global::TorteMex.PPS.Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(global::TorteMex.PPS.Plugin.SPG.Viewers.StringPropertyViewer))]
        [TorteMex.PPS.Core.DisplayOrder(1)]
        [VisualHint.SmartPropertyGrid.SortedCategoryAttribute("Station Information", (int)CategoryOrder.StationInformation)]
        public string
            Name
        {
            get
            {
                this.CheckForDisposedObject();

                return this.m_name;
            }
            set
            {
                this.CheckForDisposedObject();

                if (value != this.m_name)
                {
                    // Runs the validators attached to "Name" by SetNameRestrictions. For the
                    // default restrictions the value must be 1 to 20 upper case letters or digits.
                    // A failure throws before anything is registered.
                    Plugin.SPG.Validation.PropertyValidator.Validate(this, SERIALIZATION_NAME, value);
                    // Station names are unique across the shared "StationName" registry. A name
                    // taken by any other station is rejected with a tooltip exception rather than
                    // silently changed.
                    if (m_stationNameRegistry.Contains(value))
                    {
                        Exception ex = new InvalidOperationException();
                        throw new Plugin.SPG.ToolTipException("Name In Use",
                            (@"The station name " + value + " is already in use."), 
                            ex); //future use to manage internals
                    }
                    // The new name is registered before the old one is released, so the station
                    // always holds a registry entry. Validation and the in-use check both run
                    // before this, so a rejected name leaves the registry and m_name unchanged.
                    m_stationNameRegistry.Add(value);
                    // A station that has never been named has no registry entry to release, so a
                    // null or empty previous name is skipped.
                    if (!String.IsNullOrEmpty(this.m_name))
                    {
                        m_stationNameRegistry.Remove(this.m_name);
                    }
                    
                    // The previous name is captured before assignment so that NameChanged
                    // listeners receive both the old and the new value.
                    string prevName = this.m_name;
                    this.m_name = value;
                    this.NotifyListeners();
                    this.OnNameChanged(new StationNameChangedEventArgs(this, prevName));
                }
            }
        }

        /// <summary>
        /// Invokes when the current IStation's Name is changed.
        /// </summary>
        /// <param name="e">StationNameChangedEventArgs containing information
        /// describing the change.</param>
        protected virtual void
            OnNameChanged(StationNameChangedEventArgs e)
        {
            this.CheckForDisposedObject();
            if (this.NameChanged != null)
            {
                this.NameChanged(this, e);
            }
        }

        /// <summary>
        /// Accesses associated Notes against this instance of an IStation.
        /// </summary>
        /// <returns>Notes associated with this instance of an IStation.</returns>
        [global::System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [VisualHint.SmartPropertyGrid.SortedCategoryAttribute("Station Information", (int)CategoryOrder.StationInformation)]
        [TorteMex.PPS.Core.DisplayOrder(3)]
        public virtual string
            Notes
        {
            get
            {
                this.CheckForDisposedObject();

                return this.m_notes;
            }
            set
            {
                this.CheckForDisposedObject();

                // Unlike Description, every assignment notifies listeners, even when the value is
                // unchanged.
                this.m_notes = value;
                this.NotifyListeners();
            }
        }

        /// <summary>
        /// Removes a containing network for this IStation.
        /// </summary>
        /// <param name="network">The INetwork containing this IStation.</param>
        public virtual void
            RemoveContainingNetwork(INetwork network)
        {
            this.CheckForDisposedObject();

            if (this.m_containingNetworks.Contains(network))
            {
                this.m_containingNetworks.Remove(network);
                this.OnContainingNetworkRemoved(network);
            }
        }

        /// <summary>
        /// Invokes when a new containing network has been removed from this
        /// IStation.
        /// </summary>
        /// <param name="network">INetwork being disassociated with this
        /// IStation.</param>
        protected virtual void
            OnContainingNetworkRemoved(INetwork network)
        {
            this.CheckForDisposedObject();

            if (ContainingNetworkRemoved != null)
            {
                ContainingNetworkRemoved(network);
            }
        }

        /// <summary>
        /// Provides an extension point for directly
        /// removing IStationFeature instances from an IStation.
        /// </summary>
        /// <param name="feature">The IStationFeature to remove.</param>
        public virtual void
            RemoveFeature(IStationFeature feature)
        {
            this.CheckForDisposedObject();

            // Disposal and FeatureRemoved happen only when the feature was actually in the list.
            if (this.m_features.Remove(feature))
            {
                // If the feature is disposable, dispose of it
                IDisposable disposableFeature = feature as IDisposable;
                if (disposableFeature != null)
                {
                    disposableFeature.Dispose();
                }

                if (this.FeatureRemoved != null)
                {
                    this.FeatureRemoved(this, feature);
                }
            }
        }

        /// <summary>
        /// Disassociates the specified waveform as the source of the specified feature
        /// </summary>
        /// <param name="feature">The feature provided by the waveform</param>
        /// <param name="source">The providing waveform</param>
        public virtual void RemoveWaveformStationFeature(IWaveformStationFeature feature, IWaveform source)
        {
            this.CheckForDisposedObject();

            IWaveformStationFeature key = null;
            Type type = feature.GetType();
            // Entries are matched by the feature's runtime type and the same source waveform, not
            // by instance. Only the first match is removed. The matching feature is removed from
            // the map and from the feature list, and is disposed if it is disposable.
            foreach (IWaveformStationFeature feat in this.m_waveformStationFeatureSources.Keys)
            {
                // check to see if the feature type is found in the dictionary and has a matching waveform
                if ((feat.GetType() == type)
                    && (this.m_waveformStationFeatureSources[feat] == source))
                {
                    key = feat;
                    break;
                }
            }
            if (key != null)
            {
                this.m_waveformStationFeatureSources.Remove(key);
                this.RemoveFeature(key);
            }
        }

        /// <summary>
        /// Retrieves the radio's runtime configuration option
        /// </summary>
        public override object Configuration
        {
            get
            {
                object obj = base.Configuration;

                // set the station on the runtime configuration
                if (obj is IDefaultStationConfigurationOption)
                {
                    ((IDefaultStationConfigurationOption)obj).Station = this;
                }

                return obj;
            }
        }

        /// <summary>
        /// Accesses this IStation's user control.
        /// </summary>
        /// <returns>UserControl associated with this IStation.</returns>
        [global::System.ComponentModel.Browsable(false)]
        public System.Windows.Forms.UserControl
            DesignViewObject
        {
            get
            {
                this.CheckForDisposedObject();

                // Each read creates and tracks a new control.
                return this.CreateUserControl();
            }
        }

        /// <summary>
        /// Accesses the full size image for the radio.
        /// </summary>
        /// <returns>The full size image for
        /// the radio.</returns>
        [global::System.ComponentModel.Browsable(false)]
        public global::System.Drawing.Image
            FullSizePicture
        {
            get
            {
                this.CheckForDisposedObject();

                // Returns the shared cached image itself, not a copy. Throws KeyNotFoundException
                // if no instance of this type has run Initialize.
                return (AbstractStation.s_largeImages[this.GetType()]);
            }
        }

        /// <summary>
        /// Accesses a copy of the icon image for the radio.
        /// </summary>
        /// <returns>The icon image for
        /// the radio.</returns>
        [global::System.ComponentModel.Browsable(false)]
        public global::System.Drawing.Image Icon
        {
            get
            {
                this.CheckForDisposedObject();

                Type thisType = this.GetType();
                Bitmap tempBitmap = null;

                if (AbstractStation.s_smallImages.ContainsKey(thisType) && AbstractStation.s_smallImages[thisType] != null)
                {
                    // The cached image is shared by every instance of the type. Copying under a
                    // lock on it serializes concurrent copies of the same image.
                    lock (AbstractStation.s_smallImages[thisType])
                    {
                        // Every call returns a new bitmap, which the caller owns and disposes.
                        // Null is returned when no small image has been cached for this type.
                        tempBitmap = new Bitmap(AbstractStation.s_smallImages[thisType]);
                    }
                    tempBitmap.MakeTransparent(Color.Fuchsia);
                }

                return tempBitmap;
            }
        }

        #endregion

        #region ILinkable Members

        /// <summary>
        /// Provides an extension point for adding ILink instances to an IStation.
        /// </summary>
        /// <param name="link">The ILink to add.</param>
        public virtual
        void AddLink(ILink link)
        {
            this.CheckForDisposedObject();
        }

        /// <summary>
        /// Gets the types supported by the station as an ILink.
        /// </summary>
        /// <returns>
        /// A list containing the types supported by the station as an ILink.
        /// </returns>
        public virtual
        IEnumerable<Type> GetSupportedLinkTypes()
        {
            this.CheckForDisposedObject();

            return (new List<Type>());
        }

        /// <summary>
        /// Determines if an IStation is linkable to an indicated target in a given context
        /// </summary>
        /// <param name="target">Object to link to.</param>
        /// <param name="linkType">Type of link to create.</param>
        /// <param name="topology">Context topology.</param>
        /// <param name="network">Context network.</param>
        /// <returns></returns>
        public virtual
        bool IsLinkable(object target, Type linkType, ITopology topology, INetwork network)
        {
            this.CheckForDisposedObject();

            return false;
        }

        /// <summary>
        /// Provides an extension point for removing ILink instances from an IStation.
        /// </summary>
        /// <param name="link">The ILink to remove.</param>
        public virtual 
        void RemoveLink(ILink link)
        {
            this.CheckForDisposedObject();
        }

        #endregion

        #region IExportableToXml

        public override
        void ToXml(System.Xml.XmlNode parentNode)
        {
            this.CheckForDisposedObject();

            global::System.Xml.XmlDocument doc = parentNode.OwnerDocument;

            global::System.Xml.XmlElement stationTag = doc.CreateElement("Station");
            global::System.Xml.XmlElement radioTypeTag = doc.CreateElement("RadioType");
            global::System.Xml.XmlElement nameTag = doc.CreateElement(SERIALIZATION_NAME);
            global::System.Xml.XmlElement featTag = null;

            radioTypeTag.InnerText = this.FriendlyName;
            nameTag.InnerText = this.Name;

            //Ask the Features to export themselves
            foreach (IPlugin plugin in this.Features)
            {
                IExportableToXml feature = plugin as IExportableToXml;
                AbstractStationFeature castFeature = feature as AbstractStationFeature;
                
                // A feature that is an AbstractStationFeature with a tag name gets its own
                // element, filled by reflection over its properties. Any other exportable feature
                // writes directly under the station element.
                if(castFeature == null || castFeature.TagNodeName == null ) 
                {
                    featTag= null;
                }else{
                    featTag = doc.CreateElement(castFeature.TagNodeName);
                }

                if (feature != null)
                {
                    //If there is a Tag for this Feature, include it as a node
                    if (featTag != null)
                    {
                        stationTag.AppendChild(featTag);
                        castFeature.NativeParentNode = stationTag;
                        ProcessPropertiesForXML(feature, doc, featTag);
                    }
                    else
                    {
                        if (castFeature != null)
                        {
                            castFeature.NativeParentNode = stationTag;
                        }
                        feature.ToXml(stationTag);
                    }
                }
            }

            //Move Radio Type and Name to the beginning of the list
            stationTag.PrependChild(radioTypeTag);
            stationTag.PrependChild(nameTag);

            parentNode.AppendChild(stationTag);

        }

        private void
            ProcessPropertiesForXML(IExportableToXml feature, 
            System.Xml.XmlDocument doc, 
            System.Xml.XmlElement xmlNode)
        {
            this.CheckForDisposedObject();
            
            //Create the Top level node
            global::System.Xml.XmlElement featureTag = null;
            Type type = feature.GetType();

            TypeConverter converter = null;
            // When the feature type declares a TypeConverter that can be loaded and has a
            // parameterless constructor, it decides which properties are exported. Any failure
            // there falls back to ExpandableObjectConverter.
            object[] converterTypeAttritbute = type.GetCustomAttributes(typeof(TypeConverterAttribute), true);
            if (converterTypeAttritbute.Length > 0)
            {
                string typeName = ((TypeConverterAttribute)converterTypeAttritbute[0]).ConverterTypeName;
                try
                {
                    Type convertType = Type.GetType(typeName);
                    converter = (TypeConverter)convertType.GetConstructor(new Type[] { }).Invoke(new object[] { });
                }
                catch { }
            }
            if ( converter == null)
            {
                converter = new ExpandableObjectConverter();
            }

            if (converter.GetPropertiesSupported())
            {
                // For each property
                foreach (PropertyDescriptor pd in converter.GetProperties(feature))
                {

                    //--------Check if the current property is supposed to be shown------
                    bool browsableAttribute = pd.IsBrowsable;

                    //If this property is not browsable, skip to the next one
                    if (browsableAttribute == true)
                    {

                        //--------Check if the property needs custom XML Formatting------

                        //Properties that need to include xml attributes or change the output 
                        //in some other fashion through the  "XMLWriteAttribute"
                        //New XMLWriteAttribute for current property (if any)
                        XMLWriteAttribute xmlModifying = null;

                        //See if there is a XMLWriteAttribute, if found, hold onto it
                        foreach (Attribute curAttr in pd.Attributes)
                        {
                            if (curAttr is XMLWriteAttribute)
                            {
                                xmlModifying = (XMLWriteAttribute)curAttr;
                                break;
                            }
                        }

                        //If there is an XMLWrite attribute
                        //  throw out the node and write the attributes
                        if (xmlModifying != null)
                        {
                            //Create the Top level node
                            featureTag = doc.CreateElement(xmlModifying.Tag);

                            // Sub-type properties are exported recursively into their own element.
                            // A value that is not exportable leaves that element empty.
                            if (xmlModifying.IsSubType)
                            {
                                //If this XML table is nested within the current subtype, recurse
                                IExportableToXml propValue = pd.GetValue(feature) as IExportableToXml;

                                if (propValue != null)
                                {
                                    //Re-run this function
                                    this.ProcessPropertiesForXML(propValue, doc, featureTag);
                                }
                            }
                            else //Just write out the string
                            {
                                //Get the value, convert it to string and write it out 
                                DescriptionAttribute[] attr = null;
                                // Enum values are written using their Description attribute text
                                // when they have one. A property named "StringEnum" writes its
                                // Value instead. Everything else is written through CultureHelper.
                                if (pd.PropertyType.IsEnum)
                                {
                                    // Retrieve the Enum's "toString", then use that toString to access the field definition the toString represents
                                    string val = pd.GetValue(feature).ToString();
                                    System.Reflection.FieldInfo fi = pd.PropertyType.GetField(val);
                                    //Retrieve an array of the Description attribute objects associated with the Enum definition holding the ToString
                                    attr = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                                }
                                if (pd.Name == "StringEnum")
                                {
                                    global::TorteMex.PPS.Core.StringEnum xmlText 
                                        = (global::TorteMex.PPS.Core.StringEnum)pd.GetValue(feature);
                                    featureTag.InnerText = xmlText.Value;
                                }
                                else if (attr != null && attr.Length > 0)
                                {
                                    featureTag.InnerText = attr[0].Description;
                                }
                                else
                                {
                                    featureTag.InnerText = Utility.CultureHelper.ToString(pd.GetValue(feature));
                                }
                            }


                            //--------Append tag to original document, with processed properties---------

                            //Put XML to originally started node
                            xmlNode.AppendChild(featureTag);
                        }
                    }
                }
            }
            // After the reflected properties, the feature still writes its own XML into the same
            // node.
            feature.ToXml(xmlNode);
        }
        #endregion


        #region IReportTextProvider Members
        /// <summary>
        /// Retruns the Station Name/Value
        /// </summary>
        /// <returns></returns>
        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>(base.GenerateReportableNameValuePairs());

            //  add the name value pairs of the features
            foreach (IPlugin plugin in Features)
            {
                // Only station features that implement IReportable contribute name/value pairs.
                // They are appended after the base pairs.
                if (plugin is IStationFeature)
                {
                    IReportable feature = plugin as IReportable;
                    
                    if (feature != null)
                    {
                        list.AddRange(feature.NameValuePairs);
                    }

                }
            }

            return list;
        }

        /// <summary>
        /// Get the Features and stick their tab information out.
        /// </summary>
        /// <returns></returns>
        public override List<string[]> GenerateReportableTabularData()
        {
            List<string[,]> tempListOfTables = new List<string[,]>();

            //  add the tabular data of the features
            foreach (IPlugin plugin in Features)
            {
                if (plugin is IStationFeature)
                {
                    IReportable feature = plugin as IReportable;
                    
                    if (feature != null)
                    {
                        string[,] table = feature.TabularData;

                        if (table != null)
                        {
                            tempListOfTables.Add(table);
                        }
                    }

                }
            }

            //
            // Get the number of rows and columns
            //
            int tableLength = 0;
            int numRows = 0;
            // Rows from all feature tables are stacked. Every row is widened to the widest table,
            // and missing cells are null. For example, tables of 2x3 and 1x5 give three rows, each
            // five cells wide.
            foreach (string[,] table in tempListOfTables)
            {
                numRows += table.GetLength(0);
                tableLength = Math.Max(tableLength, table.GetLength(1));
            }

            //
            // Allow classes derived from this class to append String[] values.
            //
            var list = base.GenerateReportableTabularData();

            for (int i = 0; i < tempListOfTables.Count; ++i)
            {
                var currTable = tempListOfTables[i];
                for (int row = 0; row < currTable.GetLength(0); ++row)
                {
                    string[] currRow = new String[tableLength];
                    for (int col = 0; col < currTable.GetLength(1); ++col)
                    {
                        currRow[col] = currTable[row, col];
                    }

                    list.Add(currRow);
                }
            }
            return list;
        }

        private void
            ProcessPropertiesForReport(
            PropertyInfo[] propInfo,
            object Ob,
            List<KeyValuePair<string, string>> list)
        {
            this.CheckForDisposedObject();
            foreach (PropertyInfo p in propInfo)
            {
                if (p.CanRead)
                {
                    object[] attribute = p.GetCustomAttributes(typeof(ReportDataAttribute), false);
                    foreach (object o in attribute)
                    {
                        ReportDataAttribute rdata = (ReportDataAttribute)o;
                        //Get this members description attribute
                        FieldInfo fi = p.GetValue(Ob, null).GetType().GetField(p.GetValue(Ob, null).ToString());
                        DescriptionAttribute[] attr = null;
                        if (fi != null)
                        {
                            attr = (DescriptionAttribute[])fi.GetCustomAttributes(
                        typeof(DescriptionAttribute), false);
                        }

                        // Pairs built from a StringEnum are keyed by this station's FriendlyName
                        // rather than the attribute's tag.
                        if (p.PropertyType.Name == "StringEnum")
                        {
                            global::TorteMex.PPS.Core.StringEnum se = (global::TorteMex.PPS.Core.StringEnum)p.GetValue(Ob, null);
                            list.Add(new KeyValuePair<string, string>(FriendlyName,
                                se.Value.ToString()));
                        }
                        else if (attr != null && attr.Length > 0)
                        {
                            list.Add(new KeyValuePair<string, string>(
                            rdata.Tag, attr[0].Description));
                        }
                        else
                        {
                            list.Add(new KeyValuePair<string, string>(
                            rdata.Tag, p.GetValue(Ob, null).ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function will iterate through the properties and fields and call
        /// ProcessPropertis on the properties and fields
        /// </summary>
        /// <param name="o"></param>
        /// <param name="list"></param>
        protected void
            AddToReport(object o,
            List<KeyValuePair<string, string>> list)
        {
            this.CheckForDisposedObject();

            // Get the type for the class
            Type objType = o.GetType();

            //Get the fields and properties for this specific class
            FieldInfo[] classFields = o.GetType().GetFields(
                BindingFlags.Instance | BindingFlags.NonPublic);

            PropertyInfo[] classProps = objType.GetProperties();

            //Process this classes Properties
            this.ProcessPropertiesForReport(classProps, o, list);

            //Iterate through the fields..
            foreach (FieldInfo f in classFields)
            {
                object fieldOb = f.GetValue(o);
                if (null != fieldOb)
                {
                    Type fieldType = fieldOb.GetType();
                    //Get the properties and process them
                    PropertyInfo[] fieldProps = fieldType.GetProperties();
                    this.ProcessPropertiesForReport(fieldProps, fieldOb, list);
                }
            }
        }

        #endregion

        #region Serialization

        protected AbstractStation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // A version of -1 means the stream has no station version entry. In that case defaults
            // are rebuilt through Initialize instead of being read.
            int version = -1;
            try
            {
                //  Get this profiles version number
                version = Utility.SerializationHelper.GetValueManaged<int>(info, SERIALIZATION_IDENTIFIER);
            }
            catch (global::System.Runtime.Serialization.SerializationException ex)
            {
                // This was added to get around an issue that was identified
                // for serialization issues with the legacy profiles (A0)
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }

            // Field data is read only for the current version, or when the helper reports that
            // version as supported. Any other version found in the stream throws
            // UnsupportedObjectVersionException.
            if (version == AbstractStation.SERIALIZATION_VERSION
                || Utility.SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                this.m_containingNetworks = Utility.SerializationHelper.GetValueManaged<System.Collections.Generic.List<INetwork>>(info, SERIALIZATION_CONTAINING_NETWORKS);
                this.m_description = Utility.SerializationHelper.GetValueManaged<string>(info, SERIALIZATION_DESCRIPTION);
                this.m_defaultStationNamePrefix = Utility.SerializationHelper.GetValueManaged<string>(info, SERIALIZATION_DEFAULT_STATION_NAME_PREFIX);
                this.m_name = Utility.SerializationHelper.GetValueManaged<string>(info, SERIALIZATION_NAME);
                this.m_notes = Utility.SerializationHelper.GetValueManaged<string>(info, SERIALIZATION_NOTES);
                this.m_radioIndex = Utility.SerializationHelper.GetValueManaged<int>(info, SERIALIZATION_RADIO_INDEX);
                this.m_waveformStationFeatureSources = Utility.SerializationHelper.GetValueManaged<Dictionary<IWaveformStationFeature, IWaveform>>(info, SERIALIZATION_WAVEFORM_STATION_FEATURE_SOURCES);
            }
            else if (version == -1)
            {
                //
                // Restore default values created by the base class initialization as a result
                // of restoring the base class.
                //
                this.Initialize();
            }
            else
            {
                throw new Utility.UnsupportedObjectVersionException(this.GetType(), version);
            }
        }

        /// <summary>
        /// Implementation of ISerializable
        /// Serializes this AbstractStation.
        /// </summary>
        /// <param name="info">SerializationInfo containing information needed to serialize this AbstractStation.</param>
        /// <param name="context">StreamingContext containing the information needed to serialize this AbstractStation.</param>
        public override void
            GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);

            // The keys written here must match the ones read by the deserialization constructor.
            // Renaming a key constant breaks loading of saved stations.
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_IDENTIFIER, AbstractStation.SERIALIZATION_VERSION);
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_CONTAINING_NETWORKS, this.m_containingNetworks);
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_DESCRIPTION, this.m_description);
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_DEFAULT_STATION_NAME_PREFIX, this.m_defaultStationNamePrefix);
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_NAME, this.m_name);
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_NOTES, this.m_notes);
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_RADIO_INDEX, this.m_radioIndex);
            Utility.SerializationHelper.AddValueManaged(info, SERIALIZATION_WAVEFORM_STATION_FEATURE_SOURCES, this.m_waveformStationFeatureSources);

        }

        protected override void PerformPostDeserializationModifications()
        {
            base.PerformPostDeserializationModifications();

            //
            // First remove all bad containing networks. This has the side effect
            // of removing radios from networks that they are not supposed to be on, and
            // bad networks will have the same side effect
            //
            var containingNetworksTemp = new List<INetwork>(this.m_containingNetworks);
            foreach (INetwork containingNetwork in containingNetworksTemp)
            {
                // check to see if the network is actually in the plan
                if (!new List<INetwork>(PlatformServices.DataManager.PlanNetworks).Contains(containingNetwork))
                {
                    this.RemoveContainingNetwork(containingNetwork);
                }
            }
        }
        #endregion

        #region IStation2 Members

        /// <summary>
        /// Indicates if the station object provides all validation logic within
        /// its own type.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool PerformsOwnNetworkConnectivityCheck
        {
            // False means callers also apply the standard connectivity checks.
            get { return false; }
        }

        /// <summary>
        /// Invokes when determining if a specified station can be added to a specified network 
        /// in a connectivity context.
        /// </summary>
        /// <param name="network">The INetwork to which we are checking.</param>
        /// <param name="stationBeingAdded">The IStation being checked to determine if we
        /// should add.</param>
        /// <param name="context">The ITopology in which the network resides.</param>
        /// <param name="reason">An out parameter that should get the why can't be added string set.</param>
        /// <returns>true if the station passed should be allowed to be added to the network, 
        /// false otherwise.</returns>
        /// <remarks>If the station passed is us, then ((IStation)this).CanAddStationToNetwork(net, context, reason) has already been called.</remarks>
        public virtual bool CanAddOtherStationToNetwork(INetwork network, IStation stationBeingAdded, ITopology context, ref string reason)
        {
            // By default, other stations are never refused by this station.
            return true;
        }

        #endregion

    }
}
