using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;

using System.Workflow.Activities;

using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Utility;



namespace TorteMex.PPS.Plugin.Core
{
  /// <summary>
  /// An abstract implementation of the <see cref="IWaveform"/> contract.
  /// </summary>
  [Serializable]
  [PropertyExpanded(true)]
  [System.Diagnostics.DebuggerDisplay("FriendlyName = {FriendlyName} AssociatedNetwork = {GetAssociatedNetwork().Name}")]
  public abstract class AbstractWaveform : AbstractPlugin, IAbstractWaveform2
  {
    #region Privates

    protected const String USER_CONTROL_SUFFIX = "UserControl";


    /// <summary>
    /// The name of the simple resource that contains the default
    /// prefix for the names of the networks managed by this plugin.
    /// </summary>
    protected const String DEFAULT_WAVEFORM_NAME_PREFIX_RESOURCE_KEY = "DefaultNetworkNamePrefix";

    /// <summary>
    /// The resource key for the simple icon resource within this assembly.
    /// </summary>
    protected const string ICON_RESOURCE_KEY = "Icon";

    /// <summary>
    /// The resource key for the simple large icon resource within this assembly.
    /// </summary>
    protected const string LARGE_ICON_RESOURCE_KEY = "LargeIcon";

    /// <summary>
    /// The resource key for the simple small image resource within this assembly.
    /// </summary>
    protected const string SMALL_IMAGE_RESOURCE_KEY = "SmallImage";

    /// <summary>
    /// The resource key for the full-size image resource within this assembly.
    /// </summary>
    protected const string LARGE_IMAGE_RESOURCE_KEY = "LargeImage";

    /// <summary>
    /// The friendly name of this type.
    /// </summary>
    private const string TYPE_NAME = "AbstractWaveform";

    private const string SERIALIZATION_IDENTIFIER = "AbstractWaveformSerializationVersion";

    private const int SERIALIZATION_VERSION = 1;

    private const string SERIALIZATION_ASSOCIATED_NETWORK = "AssociatedNetwork";

    private const string SERIALIZATION_DEFAULT_NETWORK_NAME_PREFIX = "DefaultNetworkNamePrefix";

    /// <summary>
    /// A reference to the network on which this waveform is placed.
    /// </summary>
    protected INetwork m_associatedNetwork = null;

    /// <summary>
    /// A reference to the default network name prefix.
    /// </summary>
    protected string m_defaultNetworkNamePrefix = null;

    /// <summary>
    /// A collection of <see cref="Image"/> elements containing the small
    /// icons that represent the corresponding plugin type in the user interface.<para></para>
    /// Small icons are 16x16 pixels.
    /// </summary>
    private static Dictionary<Type, Image> s_smallImages = new Dictionary<Type, Image>();

    /// <summary>
    /// A collection of <see cref="Image"/> elements containing the full-size image
    /// that represents the corresponding plugin type in the user interface.
    /// </summary>
    private static Dictionary<Type, Image> s_largeImages = new Dictionary<Type, Image>();

    #region Events

    /// <summary>
    /// True if the object has been deserialized, false otherwise.
    /// </summary>
    private bool m_isObjectDeserializationComplete = false;

    #endregion Events

    #endregion Privates

    #region Constructors

    /// <summary>
    /// Constructor.  Injects other objects.
    /// </summary>
    public AbstractWaveform()
    {
      Initialize();

      // Initialize is called before the configuration type is set, so resource loading never
      // depends on configuration.
      SetConfigurationObjectType(typeof(DefaultWaveformConfigurationOption));
    }

    /// <summary>
    /// Initializes the plugin resources and requests.
    /// </summary>
    private void Initialize()
    {
      CheckForDisposedObject();

      try
      {
        m_defaultNetworkNamePrefix = ResourceManager.GetString(DEFAULT_WAVEFORM_NAME_PREFIX_RESOURCE_KEY);

        Type type = GetType();

        // The caches are static and keyed by the concrete type, so each derived waveform loads its
        // images once per process.
        if (!s_smallImages.ContainsKey(type))
        {
          Bitmap image = null;

          Icon icon = (Icon)ResourceManager.GetObject(ICON_RESOURCE_KEY);
          // An Icon resource takes precedence and is scaled to 16x16. Without it the SmallImage
          // bitmap is used. If neither exists, MakeTransparent throws and the constructor fails.
          if (icon != null)
          {
            image = new Icon(icon, new Size(16, 16)).ToBitmap();
          }
          else
          {
            image = (Bitmap)ResourceManager.GetObject(SMALL_IMAGE_RESOURCE_KEY);
          }


          // Fuchsia pixels are the transparency key for plugin images.
          image.MakeTransparent(Color.Fuchsia);
          s_smallImages.Add(type, image);
        }

        if (!s_largeImages.ContainsKey(type))
        {
          Bitmap image = (Bitmap)ResourceManager.GetObject(LARGE_ICON_RESOURCE_KEY);

          if (image == null)
          {
            image = (Bitmap)ResourceManager.GetObject(LARGE_IMAGE_RESOURCE_KEY);
          }


          image.MakeTransparent(Color.Fuchsia);
          s_largeImages.Add(type, image);
        }
      }
      catch (System.Exception e)
      {
        System.Diagnostics.Trace.WriteLine(e.Message);
        // The error is traced and rethrown, so a missing image resource aborts construction.
        throw;
      }
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other">An existing object to copy.</param>
    public AbstractWaveform(AbstractWaveform other) : base(other)
    {
      // The copy shares the network reference but does not subscribe to its events. Only
      // SetAssociatedNetwork and deserialization completion do that.
      m_associatedNetwork = other.m_associatedNetwork;
      m_defaultNetworkNamePrefix = other.m_defaultNetworkNamePrefix;
    }

    #endregion Constructors

    #region Methods

    public override void Dispose()
    {
      if (!this.IsDisposed)
      {
        if (null != m_associatedNetwork)
        {
          // Unsubscribing with new delegates works because delegate equality compares the target
          // and the method. This stops the network from keeping a disposed waveform alive and
          // calling into it.
          m_associatedNetwork.StationAdded -= new StationAddedEventHandler(HandleStationAdded);

          m_associatedNetwork.StationRemoved -= new StationRemovedEventHandler(HandleStationRemoved);

          m_associatedNetwork.MultipleStationAdded -= new NetworkMembershipEventHandler(HandleMultipleStationAdded);

          m_associatedNetwork.MultipleStationRemoved -= new NetworkMembershipEventHandler(HandleMultipleStationRemoved);

          m_associatedNetwork = null;
        }
      }


      base.Dispose();
    }

    /// <summary>
    /// Perform initialization of plugin.
    /// </summary>
    public override void InitializePlugin()
    {
      base.InitializePlugin();

      object o = GetConfigurationObject();

      // A null prefix is filled from resources, while an existing prefix, such as one loaded from
      // saved configuration, is kept.
      if (((IDefaultWaveformConfigurationOption)o).NamePrefix == null)
      {
        ((IDefaultWaveformConfigurationOption)o).NamePrefix = m_defaultNetworkNamePrefix;
      }
    }

    protected override void OnPlatformServicesChanged()
    {
      base.OnPlatformServicesChanged();

      object obj = GlobalConfig;
    }

    /// <summary>
    /// Checks to see if the feature should be added.
    /// </summary>
    /// <param name="pluginType">The plugin to consider.</param>
    /// <returns>True if the feature should be added, false otherwise.</returns>
    public override bool ShouldAddFeature(IPlugin pluginType)
    {
      // See if the generic plugin should be added.
      bool add = base.ShouldAddFeature(pluginType);

      // This waveform should never add waveform station features.
      if (add && (pluginType is IWaveformStationFeature))
      {
        add = false;
      }

      return add;
    }

    /// <summary>
    /// Called after the feature has been successfully added to the plugin.
    /// </summary>
    /// <param name="feature">The plugin instance to initialize.</param>
    protected override void InitializeFeature(IPlugin feature)
    {
      base.InitializeFeature(feature);

      IWaveformFeature wfFeature = feature as IWaveformFeature;
      if (wfFeature != null)
      {
        wfFeature.ExtendedWaveform = this;
      }

      IWaveformStationFeature stationFeature = feature as IWaveformStationFeature;
      if (stationFeature != null)
      {
        stationFeature.SourceWaveform = this;
      }

      IAbstractWaveformFeature2 abstractFeature = feature as IAbstractWaveformFeature2;
      if (abstractFeature != null)
      {
        // This lets a feature tell whether it was added after this waveform finished
        // deserializing.
        abstractFeature.IsNewFeatureAddedOnDeserialization = IsObjectDeserializationComplete;
      }
    }

    /// <summary>
    /// Use this event if notification of associated network setting is required.<para></para>
    /// Invoked when the network is set for this waveform.
    /// </summary>
    public event AssociatedNetworkSetEventHandler AssociatedNetworkSet;

    /// <summary>
    /// This method uses reflection to find a type that is named the same as the 
    /// derived type, but with the string "UserControl" appended.  If the type is
    /// not found, we use a base class to create a default user control.
    /// </summary>
    /// <returns>An instance of a user control that represents the type.</returns>
    private UserControl CreateUserControl()
    {
      CheckForDisposedObject();

      // Create an instance of that user control that represents our type.
      Type userControlType = this.GetType().Assembly.GetType(this.GetType().FullName + USER_CONTROL_SUFFIX);

      // If that type is not found, then default to the built-in user control.
      if (null == userControlType)
      {
        userControlType = typeof(DefaultWaveformUserControl);
      }

      // Create the instance of the user control.
      UserControl userControl = (UserControl)Activator.CreateInstance(userControlType, new Object[] { this });

      // Send it back.
      return userControl;
    }

    /// <summary>
    /// Restore factory defaults.
    /// </summary>
    public override void RestoreFactoryDefaults()
    {
      base.RestoreFactoryDefaults();

      IDefaultWaveformConfigurationOption o = (IDefaultWaveformConfigurationOption)GetConfigurationObject();
      o.NamePrefix = m_defaultNetworkNamePrefix;
    }

    /// <summary>
    /// Returns a reference to the network to which this waveform is added.
    /// </summary>
    /// <returns>A reference to the network to which this waveform is added.</returns>
    public INetwork GetAssociatedNetwork()
    {
      CheckForDisposedObject();

      return m_associatedNetwork;
    }

    /// <summary>
    /// Set the network to which this waveform is added.  Normally, this is not done directly
    /// by the user, rather, the application will call this when the waveform is added.  However,
    /// you may call this yourself if you wish.
    /// </summary>
    /// <param name="network">A reference to a network.</param>
    public virtual void SetAssociatedNetwork(INetwork network)
    {
      CheckForDisposedObject();

      if (null != m_associatedNetwork)
      {
        UnsubscribeFromNetwork(m_associatedNetwork);
      }
      m_associatedNetwork = network;
      // There is no null check on the network. Handlers on a previous network are removed first,
      // so setting the same network again does not make any handler run twice.
      network.StationAdded += new StationAddedEventHandler(HandleStationAdded);
      network.StationRemoved += new StationRemovedEventHandler(HandleStationRemoved);
      network.MultipleStationAdded += new NetworkMembershipEventHandler(HandleMultipleStationAdded);
      network.MultipleStationRemoved += new NetworkMembershipEventHandler(HandleMultipleStationRemoved);

      OnAssociatedNetworkSet(network, this);
    }

    /// <summary>
    /// Invokes the <see cref="AssociatedNetworkSet"/> event.  Used when placing object on a network.
    /// </summary>
    /// <param name="network"></param>
    /// <param name="waveform"></param>
    protected virtual void OnAssociatedNetworkSet(INetwork network, IWaveform waveform)
    {
      CheckForDisposedObject();


      if (this.AssociatedNetworkSet != null)
      {
        this.AssociatedNetworkSet(network, waveform);
      }
    }

    /// <summary>
    /// A handler method that is invoked when a station is added to the network.<para></para>
    /// We add any <see cref="IWaveformStationFeature"/> objects to the station.
    /// </summary>
    /// <param name="sender">The network to which the station was added.</param>
    /// <param name="station">The station that was added.</param>
    protected virtual void HandleStationAdded(INetwork sender, IStation station)
    {
      CheckForDisposedObject();


      foreach (IWaveformStationFeature wsf in WaveformStationFeatures)
      {
        bool shouldInsert = true;

        IInstanceLimitedWaveformStationFeature instanceLimitedWsf = wsf as IInstanceLimitedWaveformStationFeature;
        if (null != instanceLimitedWsf)
        {
          // The instance limit is checked first. A selective feature is then kept only if the
          // station's FriendlyName exactly matches one of its supported types; an empty list means
          // it is never inserted.
          shouldInsert = ShouldInsertInstanceLimitedWSF(instanceLimitedWsf, station);
        }

        if (shouldInsert && (wsf is IWaveformSelectiveStationFeature))
        {
          shouldInsert = false;
          IWaveformSelectiveStationFeature wssf = (IWaveformSelectiveStationFeature)wsf;

          foreach (String type in wssf.SupportedStationTypes)
          {
            if (station.FriendlyName == type)
            {
              shouldInsert = true;
              break;
            }
          }
        }

        if (shouldInsert)
        {
          IAbstractPlugin ap = wsf as IAbstractPlugin;
          IAbstractPlugin2 ap2 = station as IAbstractPlugin2;

          // A null result from either cast counts as no objection. Only a plugin that implements
          // the interface can veto the insert.
          if ((null == ap || ap.ShouldInsertFeature(station)) && (null == ap2 || ap2.ShouldAddFeature(ap)))
          {
            // Each station gets its own clone, so the discovered prototype itself is never
            // attached to a station. The clone is wired to this waveform and to the station before
            // InitializePlugin runs, and it is added only afterwards.
            IWaveformStationFeature wsf2 = (IWaveformStationFeature)wsf.Clone();
            InitializeFeature(wsf2);
            wsf2.ExtendedStation = station;
            wsf2.InitializePlugin();
            station.AddFeature(wsf2);

            // SetFeatureSource records this waveform as the owner of the feature.
            // HandleStationRemoved depends on that record to take the feature off again through
            // RemoveWaveformStationFeature.
            if (station is IAbstractStation)
            {
              ((IAbstractStation)station).SetFeatureSource(wsf2, this);
            }
          }
        }
      }
    }

    /// <summary>
    /// A handler method that is invoked when a station is removed from a network.
    /// </summary>
    /// <param name="sender">The network to which the station belongs.</param>
    /// <param name="station">The station that was added.</param>
    protected virtual void HandleStationRemoved(INetwork sender, IStation station)
    {
      CheckForDisposedObject();

      IAbstractStation ast = station as IAbstractStation;

      if (ast != null)
      {
        foreach (IWaveformStationFeature wsf in WaveformStationFeatures)
        {
          ast.RemoveWaveformStationFeature(wsf, this);
        }
      }
    }

    /// <summary>
    /// Invoked when multiple stations are added to a network.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected virtual void HandleMultipleStationAdded(object sender, NetworkMembershipEventArgs e)
    {
      CheckForDisposedObject();

      

      PropertyEditorHelper.RefreshPropertyEditor();
    }

    /// <summary>
    /// Invoked when multiple stations are removed from a network.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected virtual void HandleMultipleStationRemoved(object sender, NetworkMembershipEventArgs e)
    {
      CheckForDisposedObject();

      

      PropertyEditorHelper.RefreshPropertyEditor();
    }

    /// <summary>
    /// Remove the associated network.
    /// </summary>
    public virtual void RemoveAssociatedNetwork()
    {
      CheckForDisposedObject();


      // The event subscriptions made in SetAssociatedNetwork are removed by this call.
      if (null != m_associatedNetwork)
      {
        UnsubscribeFromNetwork(m_associatedNetwork);
      }
      m_associatedNetwork = null;
    }

    /// <summary>
    /// Detaches this waveform's handlers from the events of the supplied network.
    /// </summary>
    /// <param name="network">The network whose events are no longer handled.</param>
    private void UnsubscribeFromNetwork(INetwork network)
    {
      network.StationAdded -= new StationAddedEventHandler(HandleStationAdded);
      network.StationRemoved -= new StationRemovedEventHandler(HandleStationRemoved);
      network.MultipleStationAdded -= new NetworkMembershipEventHandler(HandleMultipleStationAdded);
      network.MultipleStationRemoved -= new NetworkMembershipEventHandler(HandleMultipleStationRemoved);
    }

    #endregion Methods

    #region IWaveform Members

    /// <summary>
    /// A collection of property names that are able to be modified by the wizard.
    /// </summary>
    [Browsable(false)]
    public virtual IEnumerable<string> PropertyNames
    {
      get
      {
        CheckForDisposedObject();

        return new List<string>();
      }
    }

    /// <summary>
    /// Indicates the waveform will launch a user interface wizard to configure
    /// the by-default overwhelming number of parameters that intelligent waveforms have.
    /// </summary>
    [Browsable(false)]
    public virtual bool RequiresWizard
    {
      get
      {
        CheckForDisposedObject();

        return false;
      }
    }

    /// <summary>
    /// Launches the user interface wizard.
    /// </summary>
    public virtual void LaunchWizard()
    {
      CheckForDisposedObject();

    }

    /// <summary>
    /// Returns the value of a parameter's name.
    /// </summary>
    /// <param name="propertyName">The property name.</param>
    /// <returns>The value of the property with the specified name, <see cref="String.Empty"/> otherwise.</returns>
    public virtual string GetPropertyValue(string propertyName)
    {
      CheckForDisposedObject();

      return String.Empty;
    }

    public virtual void ConsumeProperties(IWaveform source)
    {
      CheckForDisposedObject();
    }
    #endregion IWaveform Members

    #region IAbstractWaveform2.Members

    /// <summary>
    /// Used to determine if the supplied network can be added to the topology.
    /// </summary>
    /// <param name="network">The network to check.</param>
    /// <param name="station">The station to check.</param>
    /// <param name="context">The context of the check.</param>
    /// <param name="reason">The supplied reason for failure.</param>
    /// <returns>True if the network can be added to the topology, false otherwise.</returns>
    public virtual bool CanAddNetworkToTopology(INetwork network, IStation station, ITopology context, ref string reason)
    {
      CheckForDisposedObject();

      bool canAdd = true;
      if (!DoesStationPerformOwnConnectivityCheck(station))
      {
        if (context != null && context.IsConnectivity)
        {
          if (GetAssociatedNetwork() != null && RequiresPreset)
          {
            foreach (IStation currentStation in GetAssociatedNetwork().MemberStations)
            {
              if (context.Stations.Contains(currentStation))
              {
                foreach (INetwork currentNetwork in currentStation.ContainingNetworks)
                {
                  // A network whose Preset is not an IAbstractWaveform2 is treated as requiring a
                  // preset.
                  bool currentRequiresPreset = (currentNetwork.Preset is IAbstractWaveform2) ? ((IAbstractWaveform2)currentNetwork.Preset).RequiresPreset : true;
                  // Rejects the add when a station of this waveform's network, present in the
                  // context, already sits on another preset-requiring network in the context. The
                  // network under test is excluded from that check.
                  if (currentRequiresPreset && context.Networks.Contains(currentNetwork) && network != currentNetwork)
                  {
                    canAdd = false;
                    reason = ResourceManager.GetString("ReasonConnectivityView");
                    break;
                  }
                }
              }
            }
          }
        }
      }

      return canAdd;
    }

    /// <summary>
    /// Used to determine if the supplied station can be added to the topology.
    /// </summary>
    /// <param name="network">The network to check.</param>
    /// <param name="station">The station to check.</param>
    /// <param name="context">The context of the check.</param>
    /// <param name="reason">The supplied reason for failure.</param>
    /// <returns>True if the station can be added to the topology, false otherwise.</returns>
    public virtual bool CanAddStationToTopology(INetwork network, IStation station, ITopology context, ref string reason)
    {
      CheckForDisposedObject();

      bool canAdd = true;
      if (!DoesStationPerformOwnConnectivityCheck(station))
      {
        if ((context != null) && context.IsConnectivity)
        {
          // Counts the context networks holding the station that require a preset. A second one
          // fails the check; for example, two such networks give a count of 2, and 2 > 1 rejects
          // the station.
          int requiredWaveformCountOnStation = 0;
          foreach (INetwork currentNetwork in context.Networks)
          {
            if (station.ContainingNetworks.Contains(currentNetwork))
            {
              IAbstractWaveform2 aw = currentNetwork.Preset as IAbstractWaveform2;

              if ((aw == null) || aw.RequiresPreset)
              {
                requiredWaveformCountOnStation++;
              }

              if (requiredWaveformCountOnStation > 1)
              {
                canAdd = false;
                reason = ResourceManager.GetString("ReasonConnectivityView");
                break;
              }
            }
          }
        }
      }

      return canAdd;
    }

    /// <summary>
    /// Used to determine if the supplied station can be added to the network.<para></para>
    /// The reason this function is overridden is the fact that the station doesn't know
    /// what network the waveform exists on.  It must be queried by the waveform in this
    /// way to determine if any other waveforms on the station would allow for the insertion
    /// of this waveform on the network.
    /// </summary>
    /// <param name="network">The network to check.</param>
    /// <param name="station">The station to check.</param>
    /// <param name="context">The context of the check.</param>
    /// <param name="reason">The supplied reason for failure.</param>
    /// <returns>True if the station can be added to the network, false otherwise.</returns>
    public virtual bool CanAddStationToNetwork(INetwork network, IStation station, ITopology context, ref string reason)
    {
      CheckForDisposedObject();

      // The connectivity check runs first. The key check, which may generate a key or show UI, is
      // reached only if connectivity passes.
      bool okToProceed = PerformConnectivityCheckForStationAddedToNetwork(network, station, context, ref reason);

      if (okToProceed)
      {
        okToProceed = PerformKeyCheckForStationBeingAddedToNetwork(station, ref reason);
      }

      return okToProceed;
    }



    /// <summary>
    /// Determines if the station performs its own network connectivity check.
    /// </summary>
    /// <param name="station">The station to check.</param>
    /// <returns>True if the station performs its own network connectivity check, false otherwise.</returns>
    public static bool DoesStationPerformOwnConnectivityCheck(IStation station)
    {
      if (null == station)
      {
        throw new ArgumentNullException("station");
      }

      bool actsAsNetwork = false;

      IConnectivityCheck ic = station as IConnectivityCheck;
      if (null != ic)
      {
        actsAsNetwork = ic.PerformsOwnNetworkConnectivityCheck;
      }

      return actsAsNetwork;
    }

    /// <summary>
    /// Perform the network connectivity check, for the conditions under which a station was added to a network.
    /// </summary>
    /// <param name="network">The network to check.</param>
    /// <param name="station">The station to check.</param>
    /// <param name="context">The context of the check.</param>
    /// <param name="reason">The supplied reason for failure.</param>
    /// <returns>True if the station was added to the network without failing the connectivity check, false otherwise.</returns>
    protected virtual bool PerformConnectivityCheckForStationAddedToNetwork(INetwork network, IStation station, ITopology context, ref string reason)
    {
      bool canAdd = true;
      if (!DoesStationPerformOwnConnectivityCheck(station))
      {
        String connectivityViewMessage = ResourceManager.GetString("ReasonConnectivityView");
        String otherConnectivityViewMessage = ResourceManager.GetString("ReasonOtherConnectivityView");
        if (context != null && context.IsConnectivity)
        {
          // In a connectivity topology, a station that already belongs to any network in the
          // context is rejected, so it can hold at most one network per such view.
          foreach (INetwork currentNetwork in context.Networks)
          {
            if (station.ContainingNetworks.Contains(currentNetwork))
            {
              canAdd = false;
              reason = connectivityViewMessage;
              break;
            }
          }
        }

        if (canAdd)
        {
          foreach (ITopology t in PlatformServices.DataManager.PlanTopologies)
          {
            // Other connectivity topologies that already hold both this station and this network
            // also forbid a second network of theirs on the station. The context itself is skipped
            // by reference.
            if (t.Stations.Contains(station) && t.Networks.Contains(network) && t.IsConnectivity && !ReferenceEquals(t, context))
            {
              // This list is filled but never read.
              List<Type> waveformTypes = new List<System.Type>();
              waveformTypes.Add(network.Preset.GetType());

              foreach (INetwork currentNetwork in station.ContainingNetworks)
              {
                if (t.Networks.Contains(currentNetwork))
                {
                  canAdd = false;
                  // If the resource holding the topology-name format is missing, the generic
                  // connectivity message is used instead. Otherwise the format's {0} receives the
                  // topology name.
                  reason = otherConnectivityViewMessage == null ? connectivityViewMessage : string.Format(otherConnectivityViewMessage, t.Name);
                  break;
                }
              }

              if (!canAdd)
              {
                break;
              }
            }
          }
        }
      }

      return canAdd;
    }

    /// <summary>
    /// Performs the key check for a station that is being added to this waveform's network.
    /// </summary>
    /// <param name="station"></param>
    /// <param name="reason"></param>
    /// <returns></returns>
    protected virtual bool PerformKeyCheckForStationBeingAddedToNetwork(IStation station, ref string reason)
    {
      bool okToProceed = true;

      TEKType[] keyTypes;
      // Subclasses that return true must supply at least one key type. Only keyTypes[0] is ever
      // generated when no existing key matches; the other types are used only for the match.
      if (AreKeysRequiredForStation(station, out keyTypes))
      {
        if (keyTypes == null || keyTypes.Length == 0)
        {
          throw new InvalidOperationException("AreKeysRequiredForStation() returned true but keyTypes did not define a key type to create.");
        }

        bool alreadyHasTheRightKeyType = false;
        // Any key of any listed type already held by the key manager satisfies the check. The key
        // does not have to be tied to this station or network.
        foreach (ITEK tek in PlatformServices.KeyManager.Keys)
        {
          foreach (TEKType keyType in keyTypes)
          {
            if (tek.KeyType == keyType)
            {
              alreadyHasTheRightKeyType = true;
              break;
            }
          }

          if (alreadyHasTheRightKeyType)
          {
            break;
          }
        }

        if (!alreadyHasTheRightKeyType)
        {
          bool isTemplate = false;
          IAbstractStation astStation = station as IAbstractStation;
          if (astStation != null)
          {
            isTemplate = astStation.IsTemplate;
          }

          // When a key cannot be generated, each non-empty line of the key manager's reason
          // becomes its own failure notification. The ref reason argument is never set on this
          // path, so callers see false with an unchanged reason.
          TEKType keyType2 = keyTypes[0];
          String reason2 = String.Empty;
          if (!PlatformServices.KeyManager.CanGenerateKey(keyType2, ref reason2))
          {
            okToProceed = false;

            String[] reasonMessages = reason2.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (String reasonMessage in reasonMessages)
            {
              PlatformServices.UserNotificationService.AddNotification(this,
                                                                       String.Format("{0} cannot be added to the network {1} because: {2}",
                                                                                                (isTemplate) ? String.Format("A new {0}", station.FriendlyName) : String.Format("The station {0}", station.Name),
                                                                                                GetAssociatedNetwork().Name,
                                                                                                reasonMessage),
                                                                       UserNotificationMessageType.Failure);
            }

            // The passphrase message box is shown in addition to the notifications. It assumes an
            // associated network whose Preset is an IPlugin.
            if (PlatformServices.KeyManager.IsPassphraseInUse)
            {
              String keyTypeName = keyType2.ToString();
              String stationTypeName = station.FriendlyName;
              String a = "a";
              String an = "an";

              String[] lines = new String[] { "A {0} station cannot be added to the network {1} because {2} {3} key cannot be generated.",
                                              "Please use the Key Manager to {4} {2} {3} key prior to adding a {0} station to {5} {6} network." };

              String[] arguments = new String[]{ stationTypeName,
                                                 GetAssociatedNetwork().Name,
                                                 keyTypeName.StartsWithAVowel() ? an : a,
                                                 keyTypeName,
                                                 PlatformServices.KeyManager.KeyGenerationInstalled ? "import or generate" : "import",
                                                 ((IPlugin)GetAssociatedNetwork().Preset).FriendlyName.StartsWithAVowel() ? an : a,
                                                 ((IPlugin)GetAssociatedNetwork().Preset).FriendlyName };

              PlatformServices.WindowManager.ShowMessageBox(String.Format(String.Join(Environment.NewLine, lines), arguments),
                                                            "A Passphrase Is In Use",
                                                            MessageBoxButtons.OK,
                                                            MessageBoxIcon.Error);
            }
          }
          else
          {
            // automatically generate a key and add the message to the user notification window
            ITEK tek = PlatformServices.KeyManager.GenerateKey(keyType2, false, DateTime.Today.AddDays(1.0), "Auto-generated key.");
            String message = String.Format("The {0} key named {1} was automatically created so {2} can be added to the network {3}.",
                                                keyType2,
                                                tek.Name,
                                                isTemplate ? String.Format("a station of type {0}", station.FriendlyName) : String.Format("the station {0}", station.Name),
                                                GetAssociatedNetwork().Name);
            PlatformServices.UserNotificationService.AddNotification(this, message, UserNotificationMessageType.Information);
          }
        }
      }

      return okToProceed;
    }

    /// <summary>
    /// Returns whether or not the station requires one or more encryption key of the returned type(s).
    /// </summary>
    /// <param name="station"></param>
    /// <param name="keyTypes">An array of output parameters that indicate the required key types.</param>
    /// <returns></returns>
    protected virtual bool AreKeysRequiredForStation(IStation station, out TEKType[] keyTypes)
    {
      keyTypes = new TEKType[0];

      return false;
    }

    /// <summary>
    /// Generate a key name that is not in use.
    /// </summary>
    /// <returns>A string that contains a unique key name.</returns>
    protected virtual string GenerateUniqueKeyName()
    {
      String uniqueKeyName = null;
      Int32 index = 1;

      do
      {
        // Names run KY1, KY2 and so on, and the lowest free one is returned. For example, when KY1
        // and KY2 are taken, the result is KY3.
        uniqueKeyName = String.Format("KY{0}", index++);
      }
      while (IsKeyNameInUse(uniqueKeyName));

      return uniqueKeyName;
    }

    /// <summary>
    /// Finds out if the key name is already in use.
    /// </summary>
    /// <param name="keyName">The key name to check.</param>
    /// <returns>True if the key name is not unique, false otherwise.</returns>
    private bool IsKeyNameInUse(String keyName)
    {
      bool isInUse = false;

      foreach (ITEK currentKey in PlatformServices.KeyManager.Keys)
      {
        if (currentKey.Name == keyName)
        {
          isInUse = true;
          break;
        }
      }

      return isInUse;
    }

    /// <summary>
    /// Create a byte sequence that has the correct length for the passed-in key type.
    /// </summary>
    /// <param name="keyType">The key type for which to create a byte sequence. <see cref="TEKType"/></param>
    /// <returns>A byte sequence that contains a standards-based, cryptographically secure byte sequence.</returns>
    protected virtual string GenerateKeyValue(TEKType keyType)
    {
      Int32 numBits = 0;

      if (TEKType.AES128 == keyType)
      {
        numBits = 128;
      }
      else if ( TEKType.AES256 == keyType)
      {
        numBits = 256;
      }
      else
      {
        throw new System.NotImplementedException();
      }

      // For example, AES128 gives 16 random bytes, which become a 32-character uppercase hex
      // string. AES256 gives 32 bytes, or 64 hex characters. Any other key type throws.
      Byte[] bytes = new Byte[numBits / 8];

      RandomNumberGenerator rng = RandomNumberGenerator.Create();
      rng.GetBytes(bytes);

      String output = BitConverter.ToString(bytes).Replace("-", String.Empty);

      return output;
    }


    /// <summary>
    /// Used to determine if the supplied station can be added to the specified network.
    /// </summary>
    /// <param name="network">The network to check against.</param>
    /// <param name="station">The station to check.</param>
    /// <param name="context">The context of the check.</param>
    /// <param name="reason">The supplied reason for failure.</param>
    /// <returns>True if the station can be added to the network, false otherwise.</returns>
    public virtual bool CanStationBeMemberOfNetwork(INetwork network, IStation station, ITopology context, ref string reason)
    {
      CheckForDisposedObject();

      bool canBeMember = true;

      List<IStation> memberStations = new List<IStation>(network.MemberStations);

      if (context != null && context.IsConnectivity)
      {
        List<INetwork> contextNetworks = new List<INetwork>(context.Networks);
        List<IStation> contextStations = new List<IStation>(context.Stations);

        // The branches are ordered from the least to the most present in the topology: network
        // missing, station missing, station not yet a member, station already a member, and
        // otherwise the station is treated as coming from another topology.
        if (!contextNetworks.Contains(network))
        {
          // In this topology, the user is attempting to add this network to the
          // proposed topology.
          canBeMember = CanAddNetworkToTopology(network, station, context, ref reason);
        }
        else if (!contextStations.Contains(station))
        {
          // In this topology, the user is attempting to add this station to the
          // proposed topology.
          canBeMember = CanAddStationToTopology(network, station, context, ref reason);
        }
        else if (!memberStations.Contains(station))
        {
          // In this topology, the station has not yet been added to this network.
          canBeMember = CanAddStationToNetwork(network, station, context, ref reason);
        }
        else if (station.ContainingNetworks.Contains(network))
        {
          // In this topology, the user has selected a station that already belongs to the network.
          // Since the network and station are both in the topology, the station is also already
          // added to the network.
          canBeMember = CanAddNetworkToTopology(network, station, context, ref reason);

          if (canBeMember)
          {
            canBeMember = CanAddStationToTopology(network, station, context, ref reason);
          }
        }
        else
        {
          // In this topology, the user is attempting to add a station from a previously processed
          // topology into this one.
          canBeMember = CanAddStationToNetwork(network, station, context, ref reason);
        }
      }
      else if (context != null && !context.IsConnectivity)
      {
        // Cannot add a network or a station when this waveform is in master mode and the context
        // is a master mode topology.
        List<INetwork> contextNetworks = new List<INetwork>(context.Networks);
        List<IStation> contextStations = new List<IStation>(context.Stations);

        if (contextNetworks.Contains(network) && contextStations.Contains(station) && !memberStations.Contains(station))
        {
          // In this topology, the station has not yet been added to this network.
          canBeMember = CanAddStationToNetwork(network, station, context, ref reason);
        }
      }
      else
      {
        canBeMember = CanAddStationToNetwork(network, station, context, ref reason);
      }

      // Now that we've performed some base checks let's call CanStationBeMemberOfNetwork
      // on our features.

      if (canBeMember)
      {
        // Waveform features are consulted first and station features second. The first veto stops
        // all further checks, and its reason is the one left in the ref argument.
        foreach (IPlugin feature in this.Features)
        {
          IAbstractWaveformFeature awf = feature as IAbstractWaveformFeature;
          if (awf != null)
          {
            canBeMember = awf.CanStationBeMemberOfNetwork(network, station, context, ref reason);
            if (canBeMember == false)
            {
              break;
            }
          }
        }
      }

      if (canBeMember)
      {
        foreach (IPlugin feature in this.WaveformStationFeatures)
        {
          IAbstractWaveformStationFeature awf = feature as IAbstractWaveformStationFeature;
          // Station features whose exact type is already on the station are skipped, so stations
          // that already carry them are not re-checked.
          if (awf != null && !StationContainsFeatureType(station, awf.GetType()))
          {
            canBeMember = awf.CanStationBeMemberOfNetwork(network, station, context, ref reason);
            if (canBeMember == false)
            {
              break;
            }
          }
        }
      }

      return canBeMember;
    }

    /// <summary>
    /// Used to determine if the supplied typed feature exists on the supplied station.
    /// </summary>
    /// <param name="station">The station to query.</param>
    /// <param name="type">The type of the feature.</param>
    /// <returns>True if the feature exists on the station, false otherwise.</returns>
    protected virtual bool StationContainsFeatureType(IStation station, Type type)
    {
      CheckForDisposedObject();

      bool doesContain = false;
      foreach (IPlugin plugin in station.Features)
      {
        if (plugin.GetType() == type)
        {
          doesContain = true;
          break;
        }
      }

      return doesContain;
    }

    /// <summary>
    /// Used to determine if the supplied station can be added to the network.
    /// </summary>
    /// <param name="network">The network to check against.</param>
    /// <param name="station">The station to check.</param>
    /// <param name="context">The context of the check.</param>
    /// <param name="reason">The supplied reason for failure.</param>
    /// <returns>True if the station can be removed from the network, false otherwise.</returns>
    public virtual bool CanStationBeRemovedFromNetwork(INetwork network, IStation station, ITopology context, ref string reason)
    {
      CheckForDisposedObject();


      // First call CanRemoveStationFromNetwork for each feature
      bool canBeRemoved = true;

      // Every waveform feature and then every station feature may veto a removal. The first false
      // result stops the loop.
      foreach (IPlugin feature in this.Features)
      {
        IAbstractWaveformFeature awf = feature as IAbstractWaveformFeature;
        if (awf != null)
        {
          canBeRemoved = awf.CanStationBeRemovedFromNetwork(network, station, context, ref reason);
          if (canBeRemoved == false)
          {
            break;
          }
        }
      }

      // Call CanRemoveStationFromNetwork of each waveform station feature
      if (canBeRemoved)
      {
        foreach (IPlugin feature in this.WaveformStationFeatures)
        {
          IAbstractWaveformStationFeature awf = feature as IAbstractWaveformStationFeature;
          if (awf != null)
          {
            canBeRemoved = awf.CanStationBeRemovedFromNetwork(network, station, context, ref reason);
            if (canBeRemoved == false)
            {
              break;
            }
          }
        }
      }

      return canBeRemoved;
    }

    /// <summary>
    /// Checks to see if the supplied network name is valid for this plugin.
    /// </summary>
    /// <param name="network">The network to which this name will be applied.</param>
    /// <param name="name">The name to check.</param>
    /// <param name="reason">The reason for failure.</param>
    /// <returns>True if the name is valid, false otherwise.</returns>
    public virtual bool IsNetworkNameValid(INetwork network, string name, ref string reason)
    {
      CheckForDisposedObject();

      return true;
    }

    /// <summary>
    /// Returns the default network name prefix.
    /// </summary>
    [Browsable(false)]
    public virtual string DefaultNetworkNamePrefix
    {
      get
      {
        CheckForDisposedObject();

        IDefaultWaveformConfigurationOption o = (IDefaultWaveformConfigurationOption)GetConfigurationObject();

        return o.NamePrefix;
      }
    }

    /// <summary>
    /// Returns a default new instance.
    /// </summary>
    [Browsable(false)]
    public virtual object GlobalConfig
    {
      get
      {
        CheckForDisposedObject();

        return new Object();
      }
    }

    /// <summary>
    /// Indicates that this waveform requires a supported <see cref="TorteMex.PPS.CPA.Contracts.IAbstractMode"/>
    /// and <see cref="TorteMex.PPS.CPA.Contracts.IWaveformInstance"/> instance(s).
    /// </summary>
    [Browsable(false)]
    public virtual bool RequiresPreset
    {
      get { return true; }
    }

    /// <summary>
    /// Returns all WSF features supported by this waveform in a collection.
    /// </summary>
    [Browsable(false)]
    public List<IWaveformStationFeature> WaveformStationFeatures
    {
      get
      {
        CheckForDisposedObject();

        List<IWaveformStationFeature> list = new List<IWaveformStationFeature>();

        foreach (IPlugin p in this.DiscoveredPlugins)
        {
          if (p is IWaveformStationFeature)
          {
            list.Add((IWaveformStationFeature)p);
          }
        }

        return list;
      }
    }

    [Browsable(false)]
    public bool IsTemplate
    {
      get
      {
        CheckForDisposedObject();

        bool isTemplate = false;

        // A waveform counts as a template exactly when it has no associated network.
        if (this.GetAssociatedNetwork() == null)
        {
          isTemplate = true;
        }

        return isTemplate;
      }
    }

    public override object Configuration
    {
      get
      {
        object ret = base.Configuration;

        IDefaultWaveformConfigurationOption idwco = ret as IDefaultWaveformConfigurationOption;
        if (null != idwco)
        {
          // Every read ties the configuration object back to this waveform before it is returned.
          idwco.Waveform = this;
        }

        return ret;
      }
    }

    #endregion IAbstractWaveform2 Members

    #region IAbstractPlugin Members

    /// <summary>
    /// Returns a simple image that represents the waveform on the user interface.
    /// </summary>
    [Browsable(false)]
    public Image Icon
    {
      get
      {
        CheckForDisposedObject();

        Bitmap image = null;

        Type type = GetType();
        if (s_smallImages.ContainsKey(type))
        {
          Image origImage = s_smallImages[type];

          // Locking the shared cached image keeps concurrent Icon reads from copying it at the
          // same time. Each caller gets its own Bitmap, so callers may dispose or modify it.
          lock (origImage)
          {
            image = new Bitmap(origImage);
          }

          image.MakeTransparent(Color.Fuchsia);
        }

        return image;
      }
    }

    /// <summary>
    /// Returns a full-size image that represents the waveform on the user interface.
    /// </summary>
    [Browsable(false)]
    public Image FullSizePicture
    {
      get
      {
        CheckForDisposedObject();

        // This returns the shared cached image rather than a copy, and it throws if Initialize
        // never cached one for this type.
        return s_largeImages[GetType()];
      }
    }

    /// <summary>
    /// Returns a visual representation of the user interface designer for this
    /// plugin.
    /// </summary>
    [Browsable(false)]
    public UserControl DesignViewObject
    {
      get
      {
        CheckForDisposedObject();


        return CreateUserControl();
      }
    }

    #endregion IAbstractPlugin Members

    #region IReportable Members

    /// <summary>
    /// Returns a list of the name value pairs that map to the properties (with applicable value ranges)
    /// for this plugin.
    /// </summary>
    /// <returns>A collection of KeyValuePairs that match the name and description of each
    /// property managed by this plugin.</returns>
    public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
    {
      List<KeyValuePair<string, string>> nameValuePairs = new List<KeyValuePair<string, string>>(base.GenerateReportableNameValuePairs());

      foreach (IPlugin p in this.Features)
      {
        IReportable r = p as IReportable;
        if (r != null)
        {
          nameValuePairs.AddRange(r.NameValuePairs);
        }
      }

      return nameValuePairs;
    }

    /// <summary>
    /// Returns the tabular data that represents the items (with applicable value ranges)
    /// for this plugin.
    /// </summary>
    /// <returns>A collection of collections of strings whose entries match their respective
    /// header on a table-based report.</returns>
    public override List<string[]> GenerateReportableTabularData()
    {
      //
      // 0. get waveform's tabular data matrices from plugins
      //

      // get tabular data from plugins
      List<string[,]> featureTabularDataList = new List<string[,]>();
      foreach (IPlugin plugin in Features)
      {
        IReportable reportable = plugin as IReportable;
        if (reportable != null)
        {
          string[,] tabularData = reportable.TabularData;
          featureTabularDataList.Add(tabularData);
        }
      }

      // compute
      int tabularDataColumns = 0;
      int tabularDataRows = 0;
      foreach (string[,] tabularData in featureTabularDataList)
      {
        tabularDataRows += tabularData.GetLength(0);
        // Rows from every feature's table are padded to the widest table's column count. For
        // example, tables of 2x3 and 1x5 give three rows of five cells, with unfilled cells left
        // null.
        tabularDataColumns = Math.Max(tabularDataColumns, tabularData.GetLength(1));
      }

      //
      // 1. get tabular data from base class
      //
      List<string[]> tabularData2 = base.GenerateReportableTabularData();

      //
      // 2. add waveform's tabular data matrices to end of tabular data from base class
      //
      for (int i = 0; i < featureTabularDataList.Count; i++)
      {
        string[,] tabularData = featureTabularDataList[i];

        for (int j = 0; j < tabularData.GetLength(0); j++)
        {
          string[] row = new string[tabularDataColumns];
          for (int k = 0; k < tabularData.GetLength(1); k++)
          {
            row[k] = tabularData[j, k];
          }
          tabularData2.Add(row);
        }
      }

      return tabularData2;
    }

    #endregion IReportable Members

    #region IExportableToXml Members

    /// <summary>
    /// Used to create representational XML data for the object.
    /// </summary>
    /// <param name="parentNode">The XmlNode that will be populated with the corresponding data.</param>
    public override void ToXml(XmlNode parentNode)
    {
      CheckForDisposedObject();

      // Get the owner document used to create the elements.
      XmlDocument xDoc = parentNode.OwnerDocument;
      XmlElement custNode = null;

      // If feature provides only XML parent node addition capability, do the extra stuff.
      foreach (IPlugin feature in this.Features)
      {
        IExportableToXml objXML = feature as IExportableToXml;
        AbstractWaveformFeature awf = objXML as AbstractWaveformFeature;
        // custNode is never reset within the loop, so once a feature sets a tag, later features
        // without one reuse that same element.
        if (awf != null && awf.TagNodeName != null)
        {
          custNode = xDoc.CreateElement(awf.TagNodeName);
        }
        if (objXML != null)
        {
          if (custNode != null)
          {
            this.WriteXml(objXML, xDoc, custNode);
          }
          // Each feature writes its own XML under the parent. Any attribute-driven element is
          // appended after it.
          objXML.ToXml(parentNode);
          if (custNode != null)
          {
            parentNode.AppendChild(custNode);
          }
        }
      }
    }

    /// <summary>
    /// Writes data to an XML output based on the above attributtes.
    /// </summary>
    /// <param name="o">An instance of the object</param>
    /// <param name="doc">Your XML Document</param>
    /// <param name="xmlNode">The node with the waveform.</param>
    private void WriteXml(Object o, XmlDocument doc, XmlElement xmlNode)
    {
      CheckForDisposedObject();


      Type t = o.GetType();
      System.Reflection.FieldInfo[] fields = o.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
      System.Reflection.PropertyInfo[] props = t.GetProperties();

      ProcessProperties(props, o, doc, xmlNode);

      foreach (System.Reflection.FieldInfo field in fields)
      {
        Object ObjField = field.GetValue(o);
        if (ObjField != null)
        {
          Type subType = ObjField.GetType();
          System.Reflection.PropertyInfo[] subProps = subType.GetProperties();
          ProcessProperties(subProps, ObjField, doc, xmlNode);
        }
      }
    }

    /// <summary>
    /// Iterate the properties in a given object and look for XMLWriteAttribute 
    /// </summary>
    /// <param name="propInfo">Information of the property in the waveform</param>
    /// <param name="Ob">An instance of the object</param>
    /// <param name="doc">Your XML Document</param>
    /// <param name="xmlNode">The node to attach this waveform to.</param>
    private void ProcessProperties(System.Reflection.PropertyInfo[] propInfo, Object Ob, XmlDocument doc, XmlElement xmlNode)
    {
      CheckForDisposedObject();


      XmlElement newElement = null, parentNode = null;
      foreach (System.Reflection.PropertyInfo prop in propInfo)
      {
        if (prop.CanRead)
        {
          Object[] attr = prop.GetCustomAttributes(typeof(XMLWriteAttribute), false);

          // for each XMLWriteAttribute...
          foreach (Object xmlWriteAttribute in attr)
          {
            XMLWriteAttribute writeAttribute = (XMLWriteAttribute)xmlWriteAttribute;
            // For enum values this finds the enum field by its name so that a DescriptionAttribute
            // can supply the exported text.
            System.Reflection.FieldInfo fieldinfo = prop.GetValue(Ob, null) == null ? null : prop.GetValue(Ob, null).GetType().GetField(prop.GetValue(Ob, null).ToString());

            DescriptionAttribute[] attributes = null;
            if (fieldinfo != null)
            {
              attributes = (DescriptionAttribute[])fieldinfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            }

            if (writeAttribute.ParentTag != null && newElement == null)
            {
              parentNode = doc.CreateElement(writeAttribute.ParentTag);
            }
            else if (writeAttribute.ParentTag != null && newElement != null && newElement.ParentNode.Name != writeAttribute.ParentTag)
            {
              parentNode = doc.CreateElement(writeAttribute.ParentTag);
            }

            newElement = doc.CreateElement(writeAttribute.Tag);

            if (prop.PropertyType.Name == "StringEnum")
            {
              StringEnum se = (StringEnum)prop.GetValue(Ob, null);
              newElement.InnerText = se.Value;
            }
            else if (attributes != null && attributes.Length > 0)
            {
              newElement.InnerText = attributes.First().Description;
            }
            else
            {
              newElement.InnerText = CultureHelper.ToString(prop.GetValue(Ob, null));
            }

            if (parentNode != null)
            {
              parentNode.AppendChild(newElement);
            }

            if (parentNode != null)
            {
              xmlNode.AppendChild(parentNode);
            }
            else
            {
              xmlNode.AppendChild(newElement);
            }
          }
        }
      }
    }

    #endregion IExportableToXml Members

    #region ISerializable Members

    /// <summary>
    /// Constructor.  Used to plug-in serialized objects.
    /// </summary>
    /// <param name="info">Info for storage and retrieval.</param>
    /// <param name="context">Context for streaming.</param>
    protected AbstractWaveform(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      try
      {
        int serializationVersion = info.GetValueManaged<int>(SERIALIZATION_IDENTIFIER);
        // Data is accepted either when the stored version equals 1 or when the info reports
        // version 1 of this type as supported. Any other version raises
        // UnsupportedObjectVersionException, which the SerializationException handler below does
        // not catch.
        if (SERIALIZATION_VERSION == serializationVersion || info.IsVersionSupported(TYPE_NAME, SERIALIZATION_VERSION))
        {
          m_associatedNetwork = info.GetValueManaged<INetwork>(AbstractWaveform.SERIALIZATION_ASSOCIATED_NETWORK);
          m_defaultNetworkNamePrefix = info.GetValueManaged<String>(AbstractWaveform.SERIALIZATION_DEFAULT_NETWORK_NAME_PREFIX);
        }
        else
        {
          throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion);
        }
      }
      catch (SerializationException exception)
      {
        // A stream that lacks these entries still yields a usable object. The plugin resources are
        // loaded as a fresh instance would load them, and the network stays null.
        Initialize();
        System.Diagnostics.Trace.WriteLine(exception.Message);
      }
    }

    protected override void OnObjectDeserializationComplete()
    {
      // The flag is captured before the base call so that the one-time work below runs only on the
      // first completion. This also keeps the network events from being subscribed twice.
      bool firstTimeDeserializationComplete = !m_isObjectDeserializationComplete;

      base.OnObjectDeserializationComplete();

      if (firstTimeDeserializationComplete)
      {
        // The static image caches are keyed by type, so calling Initialize again after
        // deserialization only fills entries that are missing. It also reloads the default name
        // prefix from resources, replacing the deserialized value.
        Initialize();

        if (null != m_associatedNetwork)
        {
          m_associatedNetwork.StationAdded += new StationAddedEventHandler(HandleStationAdded);
          m_associatedNetwork.StationRemoved += new StationRemovedEventHandler(HandleStationRemoved);
          m_associatedNetwork.MultipleStationAdded += new NetworkMembershipEventHandler(HandleMultipleStationAdded);
          m_associatedNetwork.MultipleStationRemoved += new NetworkMembershipEventHandler(HandleMultipleStationRemoved);
        }

        m_isObjectDeserializationComplete = true;
      }
    }

    /// <summary>
    /// Used when deserializing this object.  In this method, we make sure any new WSF
    /// features are added to any stations on the network behind the scenes when the 
    /// original network was serialized out and now back in.
    /// </summary>
    public override void OnDeserializationComplete()
    {
      // IsDeserializationComplete is read before the base call so the feature reconciliation below
      // happens at most once.
      bool firstTimeDeserializationComplete = !IsDeserializationComplete;

      base.OnDeserializationComplete();

      if (firstTimeDeserializationComplete && m_associatedNetwork != null)
      {
        // don't make changes to the network, while iterating the network, but instead 
        // store what the stations are, and do the changes afterwards
        // The dictionary has key = station to remove and value = key error message
        Dictionary<IStation, String> error2station = new Dictionary<IStation, String>();

        // may need to instantiate new or more WSF objects.
        foreach (IStation station in m_associatedNetwork.MemberStations)
        {
          foreach (IPlugin feature in DiscoveredPlugins)
          {
            if (feature is IWaveformStationFeature)
            {
              Type t1 = feature.GetType();

              // there's a possibility that the feature already exists on this station...
              bool alreadyExists = false;
              foreach (IPlugin feature2 in station.Features)
              {
                Type t2 = feature2.GetType();
                if (t2 == t1)
                {
                  alreadyExists = true;
                  break;
                }
              }

              // ... If it does not already exist...
              if (!alreadyExists)
              {
                // See if the object should be inserted
                bool shouldInsert = true;
                IInstanceLimitedWaveformStationFeature instanceLimitedWsf = feature as IInstanceLimitedWaveformStationFeature;
                if (null != instanceLimitedWsf)
                {
                  shouldInsert = ShouldInsertInstanceLimitedWSF(instanceLimitedWsf, station);
                }

                IWaveformSelectiveStationFeature selectiveStationFeature = feature as IWaveformSelectiveStationFeature;
                if (shouldInsert && (null != selectiveStationFeature))
                {
                  shouldInsert = selectiveStationFeature.SupportedStationTypes.Contains(station.FriendlyName);
                }

                if (shouldInsert)
                {
                  IAbstractPlugin ap = feature as IAbstractPlugin;
                  IAbstractPlugin ap2 = station as IAbstractPlugin;
                  IAbstractPlugin2 ap3 = station as IAbstractPlugin2;

                  // Unlike the live-add path, a feature that is not an IAbstractPlugin is never
                  // inserted here. Stations without IAbstractPlugin2 fall back to
                  // IAbstractPlugin.ShouldInsertFeature, and a station with neither interface
                  // receives nothing.
                  if ((null != ap && ap.ShouldInsertFeature(station)) && ((null != ap3 && ap3.ShouldAddFeature(ap)) || (null == ap3 && null != ap2 && ap2.ShouldInsertFeature(ap))))
                  {
                    IWaveformStationFeature newFeature = feature.Clone() as IWaveformStationFeature;
                    // InitializeFeature runs before the null check, so a clone that is not an
                    // IWaveformStationFeature still passes through it as null. The feature is
                    // added to the station before InitializePlugin, which is the opposite order to
                    // HandleStationAdded.
                    InitializeFeature(newFeature);
                    if (newFeature != null)
                    {
                      station.AddFeature(newFeature);
                      newFeature.InitializePlugin();
                    }
                  }
                }
              }
            }
          }
          // The key check runs for every member station, including ones that gained no new feature
          // above. A failing station is only recorded here and removed after the loop, because
          // removing it now would change MemberStations while it is being enumerated.
          String message = null;
          // PERFORM KEY CHECK 
          if (PerformKeyCheckForStationBeingAddedToNetwork(station, ref message) == false)
          {
            error2station.Add(station, message);
          }
        }

        // iterate over dictionary, remove mis-encrypted station, log message
        foreach (IStation station in error2station.Keys)
        { 
            String message2 = String.Format("The station {0} has been removed from the network {1}. {2}",
                                                     station.Name,
                                                     m_associatedNetwork.Name,
                                                     error2station[station]);
            PlatformServices.UserNotificationService.AddNotification(this,
                                                                     message2,
                                                                     UserNotificationMessageType.Warning);
            // remove the station if it no key
            m_associatedNetwork.Remove(station);
        }
      }
    }

    /// <summary>
    /// Checks to see if the object should be inserted in the station.
    /// </summary>
    /// <param name="wsf">The waveform station feature to consider.</param>
    /// <param name="station">The station.</param>
    /// <returns>True if the object should be inserted, false otherwise.</returns>
    private bool ShouldInsertInstanceLimitedWSF(IInstanceLimitedWaveformStationFeature wsf, IStation station)
    {
      bool shouldInsert = true;
      String fullyQualifiedName = wsf.GetType().FullName;
      int instanceCount = 0;

      foreach (IPlugin p in station.Features)
      {
        if (p is IStationFeature)
        {
          if (p.GetType().FullName == fullyQualifiedName)
          {
            instanceCount++;
          }
        }
      }

      // The count covers only IStationFeature plugins whose full type name matches. For example,
      // with MaximumInstancesPerStation of 1 and one such feature already present, the count is 1
      // >= 1, so nothing more is inserted. A maximum of 0 or less blocks every insert.
      if (instanceCount >= wsf.MaximumInstancesPerStation)
      {
        shouldInsert = false;
      }

      return shouldInsert;
    }

    /// <summary>
    /// Used when serializing this object.
    /// </summary>
    /// <param name="info">Info for storage and retrieval.</param>
    /// <param name="context">Context for streaming.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);

      // These keys and the version must match what the serialization constructor reads. Renaming a
      // key breaks loading of saved state.
      info.AddValueManaged(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
      info.AddValueManaged(AbstractWaveform.SERIALIZATION_ASSOCIATED_NETWORK, m_associatedNetwork);
      info.AddValueManaged(AbstractWaveform.SERIALIZATION_DEFAULT_NETWORK_NAME_PREFIX, m_defaultNetworkNamePrefix);
    }

    #endregion ISerializable Members

    #region IValidatable<IValidatorStatus> Members

    /// <summary>
    /// Validates the object.
    /// </summary>
    /// <param name="status">A container for validation algorithms that may be used to verify the integrity of an object.</param>
    public override void Validate(IValidatorStatus status)
    {
      base.Validate(status);

      if (IsTemplate)
      {
        IValidator validator = this.GlobalConfig as IValidator;
        if (validator != null)
        {
          validator.Validate(status);
        }
      }
    }

    #endregion IValidatable<IValidatorStatus> Members
  }
}
