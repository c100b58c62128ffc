using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TorteMex.PPS.Core;
using TorteMex.PPS.Utility;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG;

namespace TorteMex.PPS.Plugin.Core
{
   /// <summary>
   /// Abstract type that all CPA plugins should derive from. 
   /// </summary>
   [Serializable()]
   [DebuggerDisplay("FriendlyName = {FriendlyName}")]
   public abstract class AbstractPlugin : Configuration<object>, IAbstractPlugin, INotifier, ISerializable, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IExportableToXml
   {
      #region Protected Constants

      /// <summary>
      /// Key of the FriendlyName resource
      /// </summary>
      protected const String FRIENDLY_NAME_RESOURCE_KEY = "FriendlyName";
      protected const String PLUGIN_VERSION_RESOURCE_KEY = "PluginVersion";
      protected const String TARGET_PLATFORM_VERSION_RESOURCE_KEY = "TargetPlatformVersion";

      /// <summary>
      /// Suffix that follows the type name when the name the resource file is built.
      /// </summary>
      protected const String RESOURCE_FILE_SUFFIX = "Resource";

      /// <summary>
      /// Character used to separate words in the plugin's full type name and in the resource file name.
      /// </summary>
      protected const String DOT_SEPARATOR = ".";

      /// <summary>
      /// Suffix for configuration option file
      /// </summary>
      protected const String CONFIGURATION_OPTION_SUFFIX = "ConfigurationOption";

      /// <summary>
      /// Extention of our configuration objects.
      /// </summary>
      protected const String CONFIGURATION_FILE_EXTENTION = ".config";

      #endregion

      #region Conversion Serialization Constants

      //Should use an integer counting up one each time there is a serialized variable added.
      //-1 is reserved special case to indicate that the object was serialized BEFORE the process was used.
      private const String SERIALIZATION_IDENTIFIER = "AbstractPluginSerializationVersion";
      //Should only be changed when serialized information doesn't "work" with new information.
      //This allows "Version Supported" deserialization to check for a specific version and handle appropriately.
      //Update version of all sub-classes to specify if the supported version is the same or changed.
      private const int SERIALIZATION_VERSION = 1;
      /// <summary>
      /// These strings are the keys in the serialized stream. Renaming one makes data written under
      /// the old name unreadable by the deserialization constructor.
      /// </summary>
      private const String SERIALIZATION_CONFIGURATION_OBJECT = "ConfigurationObject";
      private const String SERIALIZATION_CONFIGURATION_OBJECT_TYPE = "ConfigurationObjectType";
      private const String SERIALIZATION_FEATURES = "Features";
      private const String SERIALIZATION_DISCOVERED_PLUGINS = "DiscoveredPlugins";
      private const String SERIALIZATION_FRIENDLY_NAME = "FriendlyName";
      private const String SERIALIZATION_PLUGIN_VERSION = "PluginVersion";
      private const String SERIALIZATION_TARGET_PLATFORM_VERSION = "TargetPlatformVersion";

      #endregion

      #region NonSerialized Variables

      /// <summary>
      /// Edit object that gets affected by PropertyEditors 
      /// Updated with actual Configuration only when the GetConfiguration is called.
      /// </summary>
      protected Object m_configurationObjectEdit = null;

      /// <summary>
      /// The Type for the dialog that this plugin has associated with it's
      /// configuration options.
      /// </summary>
      protected Type m_configurationObjectType = null;

      /// <summary>
      /// Map of configuration option types and the corresponding configuration object.
      /// </summary>
      protected static Dictionary<Type, Object> m_configurationObjectMap = new Dictionary<Type, Object>();

      /// <summary>
      /// A list of plugin features
      /// </summary>
      [TypeConverter(typeof(SimpleConverter))]
      protected List<IPlugin> m_features = null;

      /// <summary>
      /// The list of plugins that have been located by the plugin explorer,
      /// these will be used to instantiate the features.
      /// </summary>
      [Browsable(false)]
      protected static Dictionary<String, IPlugin[]> s_discoveredPlugins = new Dictionary<String, IPlugin[]>();

      /// <summary>
      /// The user-defined name of the plugin.
      /// </summary>
      protected String m_friendlyName = null;

      /// <summary>
      /// A list of features currently associated with the plugin
      /// that have been newly added since last deserialization.
      /// </summary>
      [Browsable(false)]
      protected List<IPlugin> m_newFeatures = new List<IPlugin>();

      /// <summary>
      /// A list of features that were not found at last deserialization.
      /// </summary>
      [Browsable(false)]
      protected List<IPlugin> m_oldFeatures = new List<IPlugin>();

      /// <summary>
      /// The plugin services object to use within the plugin.
      /// </summary>
      protected IPlatformServiceResolver m_platformServiceResolver = null;

      /// <summary>
      /// The plugin's version
      /// </summary>
      protected String m_pluginVersion = null;

      /// <summary>
      /// The folder where the plugin is installed.
      /// </summary>
      protected String m_workingDirectory = String.Empty;

      /// <summary>
      /// The version of the platform or application that this plug-in
      /// was intended for and designed against.
      /// </summary>
      protected String m_targetPlatformVersion = null;

      #endregion

      #region Temporary Values

      /// <summary>
      /// A list of features to use if in the state of being
      /// copy constructed.
      /// </summary>
      private List<IPlugin> m_featuresToCopy = null;

      /// <summary>
      /// This is set on the first OnDeserializationComplete call so that later calls skip
      /// consolidation.
      /// </summary>
      private bool m_hasOnDeserializationCompleteBeenInvoked = false;
      #endregion

      #region Delegates

      /// <summary>
      /// Event handler used to notifiy listeners that the
      /// object's state has changed.
      /// </summary>
      private EventHandler m_eventStateChanged = null;
      /// <summary>
      /// C# event for the StateChanged event.
      /// </summary>
      public virtual event EventHandler StateChanged
      {
         add
         {
            m_eventStateChanged += value;
         }
         remove
         {
            m_eventStateChanged -= value;
         }
      }

      #endregion

      #region Custom Resource Manager and Class

      private class CPAResourceManager : ResourceManager
      {
         public CPAResourceManager(String baseName, Assembly assembly) : base(baseName, assembly) { }

         protected override string GetResourceFileName(CultureInfo culture)
         {
            // An en-US request is redirected to the invariant culture, so the neutral resource
            // name is looked up instead of an en-US satellite name.
            if (String.Compare(culture.Name, "en-US", true) == 0)
            {
               culture = CultureInfo.InvariantCulture;
            }
            return base.GetResourceFileName(culture);
         }
      }

      #endregion

      #region Construction, Initialization, and Destruction

      /// <summary>
      /// static constructor
      /// </summary>
      static AbstractPlugin()
      {
         // The static constructor runs once per AppDomain, so the resolve handler is registered
         // once however many plugins are created.
         AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(HandleAssemblyResolve);
      }

      /// <summary>
      /// Default constructor.
      /// </summary>
      public AbstractPlugin()
      {
         Initialize();
      }

      /// <summary>
      /// Copy constructor.
      /// </summary>
      /// <param name="other"></param>
      public AbstractPlugin(AbstractPlugin other) : base(other)
      {
         // Features are not copied here. m_features starts empty so that CreateFeatures takes the
         // discovery path, and m_featuresToCopy gives CreateNewPluginInstance the source's
         // features to clone from. Only features whose type is among the discovered plugins are
         // carried over.
         m_workingDirectory = other.m_workingDirectory;
         m_friendlyName = other.m_friendlyName;
         m_pluginVersion = other.m_pluginVersion;
         m_targetPlatformVersion = other.m_targetPlatformVersion;
         m_configurationObjectType = other.m_configurationObjectType;
         m_features = new List<IPlugin>();
         // This is a new list, so clearing it in CreateFeatures leaves the source plugin's
         // features untouched.
         m_featuresToCopy = new List<IPlugin>(other.Features);
      }

      /// <summary>
      /// Creates a copy of the plugin.
      /// </summary>
      /// <returns>the copy</returns>
      public abstract Object Clone();

      /// <summary>
      /// Initializes the attributes of this class
      /// </summary>
      private void Initialize()
      {
         CheckForDisposedObject();

         SetWorkingDirectory();

         CreateResourceManager();

         // initialize String resources                
         try
         {            
            // GetString returns null for a missing key. A missing resource file throws instead,
            // and that exception is rethrown so construction fails.
            m_friendlyName = ResourceManager.GetString(FRIENDLY_NAME_RESOURCE_KEY);
            m_pluginVersion = GetType().Assembly.GetName().Version.ToString();
            m_targetPlatformVersion = ResourceManager.GetString(TARGET_PLATFORM_VERSION_RESOURCE_KEY);
         }
         catch (Exception exc)
         {
            Trace.WriteLine(exc.Message);
            throw;
         }
         
         // Check if it is necessary to create the Features list. It will already exist
         // when initialize is called from deserialization                  
         if (m_features == null)
         {
            m_features = new List<IPlugin>();
         }
      }

      /// <summary>
      /// Adds a feature to the plugin
      /// </summary>
      /// <param name="feature">A plugin feature. These are ICloneable objects.</param>
      public virtual void AddFeature(IPlugin feature)
      {
         CheckForDisposedObject();

         m_features.Add(feature);
      }

      /// <summary>
      /// Creates the plugin's resource manager in the case the calling plugin is loaded by the plugin explorer.
      /// Public only for plugin testing
      /// </summary>
      public void CreateResourceManager()
      {
         CheckForDisposedObject();

         // For assembly "Foo.Plugins.Bar" the last segment is "Bar", giving
         // "Foo.Plugins.Bar.BarResource". For an assembly name without a dot, such as "Bar", the
         // result is "Bar.BarResource".
         String assemblyName = GetType().Assembly.GetName(false).Name;
         String baseName = assemblyName;
         int index = baseName.LastIndexOf(DOT_SEPARATOR);
         if (index != -1)
         {
            baseName = baseName.Substring(index + 1);
         }
         baseName = assemblyName + DOT_SEPARATOR + baseName + RESOURCE_FILE_SUFFIX;

         ResourceManager = new CPAResourceManager(baseName, GetType().Assembly);       
      }

      protected static Assembly HandleAssemblyResolve(Object sender, ResolveEventArgs args)
      {
         Assembly assembly = null;
         // Only the simple name is compared, for example "Foo.Core" from "Foo.Core, Version=...,
         // Culture=neutral". Any already loaded assembly with that name is returned regardless of
         // version or key. Returning null lets the load fail as it normally would.
         String givenName = (args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(",")) : args.Name);
         foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
         {
            String aName = (a.FullName.Contains(",") ? a.FullName.Substring(0, a.FullName.IndexOf(",")) : a.FullName);
            if (aName == givenName)
            {
               assembly = a;
               break;
            }
         }
         return assembly;
      }

      /// <summary>
      /// Event handler for the for the hanlding the StateChanged event from the plugin's features
      /// </summary>
      /// <param name="sender">the event sender</param>
      /// <param name="args">the event arguments.</param>
      protected virtual void HandleStateChanged(Object sender, EventArgs args)
      {
         NotifyListeners();
      }

      /// <summary>
      /// Notifies the listeners of the current plugin.
      /// </summary>
      protected virtual void NotifyListeners()
      {
         CheckForDisposedObject();

         if (m_eventStateChanged != null)
         {
            m_eventStateChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Called when the object deserialization is complete; notifies that the resource manager has changed.
      /// </summary>
      protected override void OnObjectDeserializationComplete()
      {
         base.OnObjectDeserializationComplete();
         OnResourceManagerChanged(EventArgs.Empty);
      }

      #endregion

      #region Conversion

      /// <summary>
      /// Sets the working directory
      /// </summary>
      protected virtual void SetWorkingDirectory()
      {
         CheckForDisposedObject();

         // "C:\\App\\Bar_v2.dll" becomes "C:\\App\\Bar" by cutting at the last "_v". Without "_v",
         // "C:\\App\\Bar.dll" also becomes "C:\\App\\Bar". If the path has neither, end is -1 and
         // Substring throws.
         m_workingDirectory = String.Copy(GetType().Assembly.Location);
         int end = m_workingDirectory.LastIndexOf("_v");
         if (end == -1)
         {
            end = m_workingDirectory.LastIndexOf(".dll");
         }
         m_workingDirectory = m_workingDirectory.Substring(0, end);
      }

      /// <summary>
      /// Discovers plugins of type IPlugin
      /// </summary>
      protected virtual void DiscoverPlugins()
      {
         CheckForDisposedObject();
         
         DiscoverPlugins(typeof(IPlugin));
      }

      /// <summary>
      /// Discovers plugins starting with the specified base type
      /// </summary>
      /// <param name="interfaceType">base type to start discovery</param>
      protected virtual void DiscoverPlugins(Type interfaceType)
      {
         CheckForDisposedObject();
         
         // The discovery cache is static and keyed per assembly and type. For example
         // "Foo.Plugins,Foo.Plugins.BarPlugin" means discovery runs once per plugin type per
         // AppDomain. When the working directory does not exist, an empty array is cached and the
         // search is not retried.
         String pluginLookupId = GetDiscoveredPluginsLookupId();
         
         if (!s_discoveredPlugins.ContainsKey(pluginLookupId))
         {
            List<IPlugin> plugins = new List<IPlugin>();
            if (Directory.Exists(m_workingDirectory))
            {
               foreach (Type pluginType in PlatformServices.PluginExplorer.FindPluginTypes(
                                                                                 m_workingDirectory,
                                                                                 PluginExplorerSearchCriteria.AAFCommonPluginsBasePath,
                                                                                 interfaceType))
               {
                  if (!pluginType.IsAbstract)
                  {
                     IPlugin plugin = null;
                     try
                     {
                        plugin = (IPlugin)Activator.CreateInstance(pluginType);
                     }
                     catch (Exception e)
                     {
                        Trace.WriteLine("Failed to create instance of discovered plugin " + pluginType.FullName + 
                                               ": " + e.Message + Environment.NewLine + e.StackTrace);
                        // A type that fails to construct is reported and skipped; discovery
                        // continues with the remaining types.
                        Notify("The plugin " + pluginType.FullName + " could not be loaded: " + e.Message, null);
                     }
                     if (plugin != null)
                     {
                        // Prototypes get the platform services and are subscribed to StateChanged
                        // of the instance that ran discovery. InitializePlugin then runs their own
                        // discovery recursively.
                        InitializeFeature(plugin);
                        plugin.InitializePlugin();
                        plugins.Add(plugin);
                     }
                  }
               }
            }
            s_discoveredPlugins.Add(pluginLookupId, plugins.ToArray());
         }
      }

      /// <summary>
      /// Gets the assembly perfixed type name use to look up discoverd plugins
      /// in the discovered plugin dictionary.
      /// </summary>
      /// <returns>the id</returns>
      protected virtual String GetDiscoveredPluginsLookupId()
      {
         CheckForDisposedObject();
         
         Type type = GetType();
         return type.Assembly.GetName().Name + "," + type.FullName;
      }

      /// <summary>
      /// Used to access the list of discovered plugins for the current plugin
      /// </summary>
      [Browsable(false)]
      public IEnumerable<IPlugin> DiscoveredPlugins
      {
         get
         {
            CheckForDisposedObject();
            
            IPlugin[] plugins = null;

            String pluginLookupId = GetDiscoveredPluginsLookupId();
            if (s_discoveredPlugins.ContainsKey(pluginLookupId))
            {
               plugins = s_discoveredPlugins[pluginLookupId];
            }
            else
            {
               plugins = new IPlugin[0];
            }

            return plugins;
         }
      }


      /// <summary>
      /// Used to access the list of features associated with the current plugin
      /// </summary>
      [Browsable(false)]
      public IEnumerable<IPlugin> Features
      {
         get
         {
            return m_features;
         }
      }

      /// <summary>
      /// Used to access the list of features currently associated with the current plugin
      /// that were not found at last deserialization, and have since been added
      /// </summary>
      [Browsable(false)]
      public IEnumerable<IPlugin> NewFeatures
      {
         get
         {
            CheckForDisposedObject();

            return m_newFeatures;
         }
      }

      /// <summary>
      /// Used to access the list of features associated with the current plugin
      /// that were found in last deserialization but have since been removed
      /// </summary>
      [Browsable(false)]
      public IEnumerable<IPlugin> OldFeatures
      {
         get
         {
            CheckForDisposedObject();

            return m_oldFeatures;
         }
      }

      /// <summary>
      /// Gets the friendly name.
      /// </summary>
      /// <example>DAMA</example>
      [Browsable(false)]
      public virtual String FriendlyName
      {
         get
         {
            return m_friendlyName;
         }
      }

      /// <summary>
      /// This method initializes the plugin after plugin discovery. By default it discovers plugins of type IPlugin, but this
      /// may be customized in the overriden method.  
      /// </summary>
      public virtual void InitializePlugin()
      {
         CheckForDisposedObject();
         
         DiscoverPlugins();

         // The configuration object is loaded only for the first instance of this type. Later
         // instances find the map entry and reuse it.
         if (m_configurationObjectType != null && !m_configurationObjectMap.ContainsKey(this.GetType()))
         {  //plugin specific code
            InitializeConfigurationObject();
         }

         // Features are created and initialized before InitializeConfiguration and the rules run,
         // so rules see fully initialized features. Clones skip the initialization rules but still
         // run ExecuteRules.
         CreateFeatures();
         foreach (IPlugin feature in Features)
         {
            feature.InitializePlugin();            
         }

         InitializeConfiguration();

         if (!this.IsClone)
         {
            ExecuteInitializationRules();
         }

         ExecuteRules();
      }

      /// <summary>
      /// Creates features.
      /// </summary>
      protected virtual void CreateFeatures()
      {
         CheckForDisposedObject();
         
         // Were we deserialized, or were we copied?
         if (m_features.Count == 0)
         {
            foreach (IPlugin feature in DiscoveredPlugins)
            {
               CreateFeature(feature);            
            }
         }         

         if (m_featuresToCopy != null)
         {
            m_featuresToCopy.Clear();
            m_featuresToCopy = null;
         }
      }

      /// <summary>
      /// Creates a new feature if supported.
      /// </summary>
      /// <param name="feature"></param>
      /// <returns></returns>
      protected virtual IPlugin CreateFeature(IPlugin feature)
      {
         CheckForDisposedObject();
         
         IPlugin createdFeature = null;
         IAbstractPlugin abstractPlugin = feature as IAbstractPlugin;
         // Both sides must agree: this plugin through ShouldAddFeature, and the candidate through
         // ShouldInsertFeature. A candidate that is not an IAbstractPlugin only needs the first
         // check. Null is returned when either side refuses.
         if (ShouldAddFeature(feature))
         {
            if (abstractPlugin == null || abstractPlugin.ShouldInsertFeature((IPlugin)this))
            {
               // m_featuresToCopy is non-null only while a copy-constructed instance builds its
               // features. In that case the same-type feature of the source is cloned instead of
               // the discovered prototype, which carries its state over.
               createdFeature = CreateNewPluginInstance(feature, m_featuresToCopy);
               InitializeFeature(createdFeature);
               AddFeature(createdFeature);
            }
         }
         return createdFeature;
      }

      /// <summary>
      /// Creates a new plugin instance. This method should be used for creating plugins which are handled by VAM polymorphic serialization,
      /// or when a feature is created through discovery.
      /// </summary>
      /// <param name="plugin">The plugin to be cloned into a new plugin instance.</param>
      /// <returns>Instance of IPlugin that was created by cloning the plugin in the m_featuresToCopy list</returns>
      private IPlugin CreateNewPluginInstance(IPlugin plugin, List<IPlugin> pluginPool)
      {
         CheckForDisposedObject();
         IPlugin pluginToClone = plugin;
         if (pluginPool != null)
         {
            //look up another plugin from those copied from the 'feature'
            Type featureType = plugin.GetType();
            foreach (IPlugin copiedPlugin in pluginPool)
            {
               if (copiedPlugin.GetType() == featureType)
               {
                  pluginToClone = copiedPlugin;
                  break;
               }

            }
         }
         // The result is always a clone. Discovered plugins are shared prototypes held in a static
         // cache, so adding one directly would share its state between every plugin of this type.
         return (IPlugin)pluginToClone.Clone();
      }

      /// <summary>
      /// Determines if configuration can support feature.
      /// Return true to add feature.
      /// </summary>
      /// <param name="pluginType"></param>
      /// <returns></returns>
      public virtual bool ShouldAddFeature(IPlugin pluginType)
      {
         CheckForDisposedObject();
         
         return true;
      }

      /// <summary>
      /// Determines whether the feautre should be inserted based upon the "Target Type".
      /// Return true to include as a feature.
      /// </summary>
      public virtual bool ShouldInsertFeature(IPlugin targetPluginType)
      {
         CheckForDisposedObject();
         
         //Return true so the Plugin may add itself
         return true;
      }

      /// <summary>
      /// Initializes a feature.
      /// </summary>
      /// <param name="feature"></param>
      protected virtual void InitializeFeature(IPlugin feature)
      {
         CheckForDisposedObject();
         
         if (feature == null)
         {
            throw new ArgumentNullException("feature");
         }

         feature.PlatformServices = PlatformServices;
         feature.StateChanged += new EventHandler(HandleStateChanged);
      }

      /// <summary>
      /// Gets whether the plugin contains export controlled data.
      /// </summary>
      [Browsable(false)]
      public virtual bool IsExportControlled
      {
         get
         {
            CheckForDisposedObject();

            //by default return true
            return true;
         }
      }

      /// <summary>
      /// Gets or sets the plugin services. Also updates the plugin configuration's
      /// plugin services if it is a plugin.
      /// </summary>
      [Browsable(false)]
      public virtual IPlatformServiceResolver PlatformServices
      {
         get
         {
            CheckForDisposedObject();
            
            return m_platformServiceResolver;
         }
         set
         {
            CheckForDisposedObject();
            
            // The old resolver's property editor is unregistered before the field changes, so only
            // the current resolver's editor stays registered.
            if (m_platformServiceResolver != null)
            {
               PropertyEditorHelper.UnregisterPropertyEditor(m_platformServiceResolver.PropertyEditor);
            }

            m_platformServiceResolver = value;
            
            if (m_platformServiceResolver != null)
            {
               PropertyEditorHelper.RegisterPropertyEditor(m_platformServiceResolver.PropertyEditor);
            }

            OnPlatformServicesChanged();
         }
      }

      /// <summary>
      /// Allows subclasses to respond to the fact that user has assigned the plateform services
      /// </summary>
      protected virtual void OnPlatformServicesChanged()
      {
         CheckForDisposedObject();

         foreach (IPlugin feature in Features)
         {
            feature.PlatformServices = m_platformServiceResolver;
         }

         if (m_configurationObjectEdit is IPlugin)
         {
            ((IPlugin)m_configurationObjectEdit).PlatformServices = m_platformServiceResolver;
         }

         // Reading Configuration here also takes the edit clone if none exists yet. When that
         // clone is an IPlugin, this runs its InitializePlugin.
         Object cfgObjObj = Configuration;
         if (cfgObjObj != null && (cfgObjObj is IPlugin))
         {
            ((IPlugin)cfgObjObj).PlatformServices = m_platformServiceResolver;
         }
      }

      /// <summary>
      /// Gets a value indicating whether rules will be applied during deserialization.
      /// </summary>
      [Browsable(false)]
      protected virtual bool ExecuteRulesOnDeserialization
      {
         get
         {
            CheckForDisposedObject();
            
            return true;
         }
      }

      /// <summary>
      /// This method is called after deserialization when all references have been resolved.
      /// </summary>
      public override void OnDeserializationComplete()
      {
         // The flag makes repeated calls run this body only once, while
         // base.OnDeserializationComplete is still called on every call. Order matters: discovery
         // must run before features are consolidated, and rules run only after every feature has
         // finished its own deserialization.
         if (!m_hasOnDeserializationCompleteBeenInvoked)
         {
            m_hasOnDeserializationCompleteBeenInvoked = true;

            DiscoverPlugins();
            List<IPlugin> deserializedFeatures = new List<IPlugin>(m_features);
            //remove all and add old features
            foreach (IPlugin feature in deserializedFeatures)
            {
               // Placeholders for features whose plugin could not be loaded leave m_features but
               // are kept in m_oldFeatures. deserializedFeatures still holds them, so they are
               // subscribed below and their saved state stays reachable.
               if (feature is IMissingPlugin)
               {
                  RemoveFeature(feature);
                  m_oldFeatures.Add(feature);
               }
            }

            m_newFeatures.Clear();

            //Consolidate discovered and deserialized features
            foreach (IPlugin plugin in DiscoveredPlugins)
            {
               Type pluginType = plugin.GetType();
               bool found = false;
               // Matching is by exact runtime type, so each discovered type yields at most one
               // feature. A deserialized feature of a derived type does not count as a match for
               // its base type.
               foreach (IPlugin feature in Features)
               {
                  if (feature.GetType() == pluginType)
                  {
                     found = true;
                     break;
                  }
               }
               if (!found)
               {
                  // Only discovered types with no deserialized counterpart get created.
                  // CreateFeature subscribes them to StateChanged through InitializeFeature, so
                  // the loop at the end skips them.
                  IPlugin createdFeature = CreateFeature(plugin);
                  if (createdFeature != null)
                  {
                     m_newFeatures.Add(createdFeature);
                  }
               }
            }

            foreach (IPlugin newFeature in m_newFeatures)
            {
               newFeature.InitializePlugin();
            }

            foreach (IPlugin feature in deserializedFeatures)
            {
               // The missing plugin would have already been initialized during initial creation.
               if (!(feature is IMissingPlugin))
               {
                  feature.OnDeserializationComplete();      
               }
            }

            PerformPostDeserializationModifications();

            if (ExecuteRulesOnDeserialization)
            {
               ExecuteRules();
            }

            //Doing this after allows us to keep those "deserialized missing plugins", so that
            //previous state is not lost when missing configuration becomes available. 
            foreach (IPlugin feature in deserializedFeatures)
            {
               // This loop includes the missing-plugin placeholders, which are no longer in
               // m_features.
               feature.StateChanged += new EventHandler(HandleStateChanged);
            }
         }
         base.OnDeserializationComplete();
      }

      /// <summary>
      /// Removes a specific feature.
      /// </summary>
      /// <param name="feature">Feature to remove</param>
      protected virtual void RemoveFeature(IPlugin feature)
      {
         if(m_features.Remove(feature))
         {
            // The handler is detached only if the feature was actually in the list. A new delegate
            // removes the earlier one because delegates compare equal by target and method.
            feature.StateChanged -= new EventHandler(HandleStateChanged);
         }         
      }

      /// <summary>
      /// Allows subclasses to access the data that has been updated if the component was updated
      /// </summary>
      protected virtual void PerformPostDeserializationModifications()
      {
         CheckForDisposedObject();
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets the target platform version that this plug-in was designed against.
      /// </summary>
      [Browsable(false)]
      public String TargetPlatformVersion
      {
         get
         {
            CheckForDisposedObject();
            
            return m_targetPlatformVersion;
         }
      }

      /// <summary>
      /// Gets the Version of the plugin's assembly, in the form
      /// "VersionNumber.ReleaseNumber.BuildNumber.RevisionNumber".
      /// </summary>
      [Browsable(false)]
      public String Version
      {
         get
         {
            CheckForDisposedObject();
            
            return m_pluginVersion;
         }
      }

      #endregion

      #region Notification Functions

      /// <summary>
      /// Adds an error notification for this plugin to the user notification service.
      /// </summary>
      /// <param name="message">Message to show</param>
      /// <param name="type">the message type</param>
      public void Notify(String message, String type)
      {
         CheckForDisposedObject();

         if (PlatformServices != null)
         {
            PlatformServices.UserNotificationService.AddNotification(this, message, UserNotificationMessageType.Error);
         }
      }

      #endregion

      #region IConfigurable Functions

      /// <summary>
      /// Commits Application Options that have been modified.
      /// </summary>
      public virtual void Commit()
      {
         CheckForDisposedObject();
         
         if (GetConfigurationObject() != null)
         {
            try
            {
               SaveConfigurationOption();
               // The edit copy is dropped only after a successful save, so a failed save keeps the
               // snapshot that RollBack uses.
               m_configurationObjectEdit = null;
            }
            catch (Exception exc)
            {
               Notify("The " + FriendlyName + " application options could not be saved. " + exc.Message, null);
            }
         }
         // The property editor is refreshed whether or not the save succeeded.
         PropertyEditorHelper.RefreshPropertyEditorIfSelected(GetType());
      }

      /// <summary>
      /// Get's the current configuration settings for all plugin's options.
      /// </summary>
      [Browsable(false)]
      public virtual Object Configuration
      {
         get
         {
            CheckForDisposedObject();
            
            Object configurationObject = GetConfigurationObject();
            // The first read after a Commit or RollBack takes a clone of the shared object into
            // m_configurationObjectEdit. The shared object itself is what gets returned, and
            // RollBack restores the shared object from that clone.
            if (m_configurationObjectEdit == null && configurationObject != null)
            {
               m_configurationObjectEdit = ((ICloneable)configurationObject).Clone();
               if (m_configurationObjectEdit is IPlugin)
               {  //Set PlatformServiceResolver, InitializePlugin, or the object will be 'naked' until serialized again.
                  ((IPlugin)m_configurationObjectEdit).PlatformServices = PlatformServices;
                  ((IPlugin)m_configurationObjectEdit).InitializePlugin();
               }
            }
            return configurationObject;
         }
      }

      /// <summary>
      /// Restores the application options to the factory default
      /// </summary>
      public virtual void RestoreFactoryDefaults()
      {
         CheckForDisposedObject();
         
         try
         {
            if (m_configurationObjectType != null)
            {
               Object configurationObject = Activator.CreateInstance(m_configurationObjectType);
               if (configurationObject is ConfigOptionManager)
               {
                  ((ConfigOptionManager)configurationObject).PlatformServices = PlatformServices;
                  ((ConfigOptionManager)configurationObject).AssociatedPlugin = this;
                  ((ConfigOptionManager)configurationObject).InitializePlugin();
               }
               // Remove on an absent key does nothing, so this replaces or inserts the entry for
               // this type.
               m_configurationObjectMap.Remove(GetType());
               m_configurationObjectMap.Add(GetType(), configurationObject);
            }
         }
         catch (Exception exc)
         {
            Notify("The " + FriendlyName + " application options could not be reset. " + exc.Message, null);
         }
      }

      /// <summary>
      /// Reverses any uncommitted changes to application options
      /// </summary>
      public virtual void RollBack()
      {
         CheckForDisposedObject();
         
         try
         {
            // The shared map entry is replaced by a fresh clone of the saved copy, and the saved
            // copy is dropped. The next read of Configuration therefore takes a new snapshot.
            Object configurationObjectClone = ((ICloneable)m_configurationObjectEdit).Clone();
            if (configurationObjectClone is IPlugin)
            {
               ((IPlugin)configurationObjectClone).PlatformServices = PlatformServices;
               ((IPlugin)configurationObjectClone).InitializePlugin();
            }
            m_configurationObjectMap.Remove(GetType());
            m_configurationObjectMap.Add(GetType(), configurationObjectClone);
            m_configurationObjectEdit = null;

            IConfigurationOption currentConfigurationObject = GetConfigurationObject() as IConfigurationOption;
            if (currentConfigurationObject != null)
            {
               currentConfigurationObject.OnRolledBack();
            }
         }
         catch (Exception exc)
         {
            Notify("The " + FriendlyName + " application options could not be rolled back. " + exc.Message, null);
         }
      }

      #endregion

      #region ISerializable Implementation

      /// <summary>
      /// Constructor for serialization.
      /// </summary>
      /// <param name="info"></param>
      /// <param name="context"></param>
      protected AbstractPlugin(SerializationInfo info, StreamingContext context) : base(info, context)
      {
         // A SerializationException while reading the identifier leaves version at -1. This is the
         // marker for data written before versioning existed.
         int version = -1;
         try
         {
            version = SerializationHelper.GetValueManaged<int>(info, SERIALIZATION_IDENTIFIER);
         }
         catch(SerializationException exc)
         {
            Trace.WriteLine(exc.Message);
         }

         if (version == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION))
         {
            // These reads use the same keys GetObjectData writes. Initialize runs after them, so
            // the deserialized features list is kept rather than replaced.
            m_configurationObjectType = SerializationHelper.GetValueManaged<Type>(info, SERIALIZATION_CONFIGURATION_OBJECT_TYPE);
            m_features = SerializationHelper.GetValueManaged<List<IPlugin>>(info, SERIALIZATION_FEATURES);
         }
         else if (version == -1)
         {
            // Data written before versioning has no stored type, so the type is found by name
            // convention. For example "X.BarPlugin" maps to "X.BarPluginConfigurationOption" in
            // the same assembly. Assembly.GetType returns null when no such type exists. Features
            // are not read, and Initialize creates an empty list.
            SetConfigurationObjectType(GetType().Assembly.GetType(GetType().FullName + AbstractPlugin.CONFIGURATION_OPTION_SUFFIX));
         }
         else
         {
            // Any other version that the helper does not accept stops deserialization of this
            // object.
            throw new UnsupportedObjectVersionException(GetType(), version);
         }
         Initialize();
      }

      /// <summary><see cref="ISerializable.GetObjectData"/></summary>
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         CheckForDisposedObject();

         base.GetObjectData(info, context);
         
         SerializationHelper.AddValueManaged(info, SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
         SerializationHelper.AddValueManaged(info, SERIALIZATION_CONFIGURATION_OBJECT_TYPE, m_configurationObjectType);
         // Features whose type carries the attribute checked by NonSerializableHelper are left out
         // of the stream. They are rediscovered and recreated in OnDeserializationComplete.
         SerializationHelper.AddValueManaged(info, SERIALIZATION_FEATURES, (from feature in m_features
                                                                           where NonSerializableHelper.IsAttributePresent(feature.GetType()) == false
                                                                           select feature).ToList<IPlugin>());
      }

      #endregion

      #region Configuration Saving and Loading

      /// <summary>
      /// Saves Configuration information
      /// </summary>
      private void SaveConfigurationOption()
      {
         CheckForDisposedObject();
         
         FileStream appOptionsFile = null;
         String folder = m_platformServiceResolver.ApplicationInfoProvider.UserApplicationDataFolderPath;
         String path = Path.Combine(folder, GetType().FullName + AbstractPlugin.CONFIGURATION_FILE_EXTENTION);           
         try
         {
            //Serialize...configuration object
            appOptionsFile = new FileStream(path, FileMode.OpenOrCreate);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(appOptionsFile, GetConfigurationObject());
         }
         finally
         {
            if (appOptionsFile != null)
            {
               appOptionsFile.Close();
            }
         }
      }
      /// <summary>
      /// Initializes the configuration object.
      /// </summary>
      protected void InitializeConfigurationObject()
      {
         CheckForDisposedObject();
         
         try
         {
            String folder = m_platformServiceResolver.ApplicationInfoProvider.UserApplicationDataFolderPath;
            // The file is per plugin type in the user's application data folder, for example
            // "Foo.Plugins.BarPlugin.config".
            String path = Path.Combine(folder, GetType().FullName + AbstractPlugin.CONFIGURATION_FILE_EXTENTION);
            Object configurationObject = null;
            if (File.Exists(path))
            {
               CPASerializationBinder binder = new CPASerializationBinder();
               // The binder asks the plugin for fallback types through these handlers.
               // OnApplicationOptionsBindToType and OnApplicationOptionsRebindToType return null
               // by default, which leaves binding to the binder.
               binder.BindType += new BindTypeEventHandler(applicationOptionsBinder_BindType);
               binder.RebindType += new BindTypeEventHandler(applicationOptionsBinder_RebindType);

               BinaryFormatter formatter = new BinaryFormatter();
               formatter.Binder = binder;

               try
               {
                  using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                  {
                     configurationObject = formatter.Deserialize(file);
                  }
               }
               catch
               {
                  configurationObject = null;
               }
            }
            // Handle application options from client implementations.
            bool createdNew = configurationObject == null && m_configurationObjectType != null;
            if (createdNew)
            {
               try
               {
                  configurationObject = Activator.CreateInstance(m_configurationObjectType);
               }
               catch
               {
                  // Should never happen, but may if the given type does not meet certain prerequisites...
               }
            }
            ConfigOptionManager configOption = configurationObject as ConfigOptionManager;
            if (configOption != null)
            {
               configOption.PlatformServices = PlatformServices;
               configOption.AssociatedPlugin = this;
               // A new ConfigOptionManager is fully initialized, while a deserialized one only
               // gets OnDeserializationComplete. Both are attached to this plugin and its services
               // first.
               if (createdNew)
               {  //newly created object
                  configOption.InitializePlugin();
               }
               else
               {  //Deserialized object... just need to notify with events so that it can figure out the associativity
                  configOption.OnDeserializationComplete();
               }
            }
            // Add throws if an entry for this type already exists. InitializePlugin checks for it
            // first, and the catch below would report the failure. A null entry is stored when
            // nothing could be loaded or created.
            m_configurationObjectMap.Add(GetType(), configurationObject);            
         }
         catch (Exception exception)
         {
            Notify("The " + FriendlyName + " application options could not be initialized. " + exception.Message, null);
         }
      }

      /// <summary>
      /// This is called if the binder fails to find the type for the assemblyName and typeName arguments.
      /// This way the plugin may have a chance for defining it's fallback type.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void applicationOptionsBinder_BindType(object sender, BindTypeEventArgs e)
      {
         e.BindedType = OnApplicationOptionsBindToType(e.AssemblyName, e.TypeName);
      }

      /// <summary>
      /// Allows subclasses to try to 'convert up' changes made to plugin serialized data.
      /// </summary>
      /// <param name="assemblyName"></param>
      /// <param name="typeName"></param>
      /// <returns></returns>
      protected virtual Type OnApplicationOptionsBindToType(String assemblyName, String typeName)
      {
         CheckForDisposedObject();

         return null;
      }

      /// <summary>
      /// Allows subclasses to try to 'convert down' changes made to plugin serialized data.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void applicationOptionsBinder_RebindType(object sender, BindTypeEventArgs e)
      {
         e.BindedType = OnApplicationOptionsRebindToType(e.AssemblyName, e.TypeName);
      }

      /// <summary>
      /// Subclasses may override this function to handle customized grammar conversion in bounds of the previous objects.
      /// </summary>
      /// <param name="assemblyName"></param>
      /// <param name="typeName"></param>
      /// <returns></returns>
      protected virtual Type OnApplicationOptionsRebindToType(String assemblyName, String typeName)
      {
         CheckForDisposedObject();

         return null;
      }

      #endregion

      #region Configurable Support Methods

      /// <summary>
      /// Gets the configuration option used by client implementations.
      /// </summary>
      /// <returns></returns>
      protected Object GetConfigurationObject()
      {
         CheckForDisposedObject();
         
         Object configurationObject = null;
         m_configurationObjectMap.TryGetValue(GetType(), out configurationObject);
         return configurationObject;
      }

      /// <summary><see cref="Configuration{T}.OnPropertyValueChanged" /></summary>
      protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e, bool executeRules, String propertyName)
      {
         CheckForDisposedObject();
         
         base.OnPropertyValueChanged(e, executeRules, propertyName);

         OnStateChanged(EventArgs.Empty);
      }

      /// <summary>
      /// Handles the propagation of a sub-property value changing.  Triggers the StateChanged property if there are any attached
      /// events.
      /// </summary>
      /// <param name="e">Sub property event parameter</param>
      protected override void OnSubPropertyValueChanged(SubPropertyValueChangedEventArgs e)
      {
         CheckForDisposedObject();

         base.OnSubPropertyValueChanged(e);

         OnStateChanged(EventArgs.Empty);
      }

      protected virtual void OnStateChanged(EventArgs e)
      {
         CheckForDisposedObject();
         
         if (m_eventStateChanged != null)
         {
            m_eventStateChanged(this, e);
         }
      }

      #endregion

      #region IDisposable Members

      /// <summary>
      /// Releases all resources used by the component.
      /// </summary>
      public override void Dispose()
      {
         if (!IsDisposed)
         {
            // Handlers are detached before disposal so a disposed feature cannot raise
            // StateChanged into this plugin. The base Dispose runs even when this object is
            // already disposed.
            foreach (IPlugin feature in Features)
            {
               feature.StateChanged -= new EventHandler(HandleStateChanged);
               IDisposable dispose = feature as IDisposable;
               if (dispose != null)
               {
                  dispose.Dispose();
               }
            }
         }
         base.Dispose();
      }

      #endregion

      #region IFeatureHandler Members

      public virtual Boolean IsProductInstalled(String productName)
      {
         CheckForDisposedObject();
         
         Boolean installed = false;

         if (PlatformServices != null)
         {
            foreach (IProductIdentifier productIdentifier in PlatformServices.PluginStore.ProductIdentifierPlugins)
            {
               // Names are compared with ==, which is exact and case-sensitive. With no platform
               // services the result is false.
               if (productIdentifier.FriendlyName == productName)
               {
                  installed = true;
                  break;
               }
            }
         }

         return installed;
      }

      #endregion

      #region IShowHelp Interface Members

      /// <summary>
      /// This method is called when the user request context sensitive help
      /// </summary>
      /// <param name="parent">the context parent.</param>
      public virtual void ShowHelp(System.Windows.Forms.Control parent)
      {
         CheckForDisposedObject();
      } 

      #endregion

      #region IValidatorExpert Members

      /// <summary>
      /// validates this Configuration.
      /// </summary>
      /// <param name="status">the status to use</param>
      public override void Validate(IValidatorStatus status)
      {
         base.Validate(status);
         foreach (IPlugin feature in Features)
         {
            IValidator validator = feature as IValidator;
            if (validator != null)
            {
               validator.Validate(status);
            }
         }
      }

      #endregion

      #region IResetable Members

      public override void Reset(ResetableItem[] resetOptions)
      {
         base.Reset(resetOptions);
         foreach (IPlugin plugin in Features)
         {
            IResetable resetable = plugin as IResetable;
            if (resetable != null)
            {
               resetable.Reset(resetOptions);
            }
         }
      }

      public override ResetableItemCollection GetSupportedResetOptions()
      {
         ResetableItemCollection resetableItems = base.GetSupportedResetOptions();

         IEnumerator<IPlugin> features = Features.GetEnumerator();
         while (features.MoveNext())
         {
            IResetable resetable = features.Current as IResetable;
            if (resetable != null)
            {
               foreach (ResetableItem resetableItem in resetable.SupportedResetOptions)
               {
                  resetableItems.Add(resetableItem);
               }
            }
         }

         // Reset options come from both the current features and the discovered prototypes.
         features = DiscoveredPlugins.GetEnumerator();
         while (features.MoveNext())
         {
            IResetable resetable = features.Current as IResetable;
            if (resetable != null)
            {
               foreach (ResetableItem resetableItem in resetable.SupportedResetOptions)
               {
                  resetableItems.Add(resetableItem);
               }
            }
         }

         return resetableItems;
      }



      #endregion

      #region IPropertyCollection Members

      public override string[] GetPropertyNames(bool includeChildren)
      {
         List<String> propertyNames = new List<string>(base.GetPropertyNames(includeChildren));
         if (includeChildren == true)
         {
            foreach (Object feature in Features)
            {
               IPropertyCollection propertyCollection = feature as IPropertyCollection;
               if (propertyCollection != null)
               {
                  propertyNames.AddRange(propertyCollection.GetPropertyNames(includeChildren));
               }
            }
         }
         return propertyNames.ToArray<String>();
      }

      /// <summary><see cref="IPropertyCollection.GetPropertyValue"/></summary>
      public override Object GetPropertyValue(String name, bool includeChildren, out bool found)
      {
         Object value = base.GetPropertyValue(name, includeChildren, out found);
         if (!found)
         {
            if (includeChildren == true)
            {
               foreach (Object feature in Features)
               {
                  IPropertyCollection propertyCollection = feature as IPropertyCollection;
                  if (propertyCollection != null)
                  {
                     // The first feature that reports the property wins. If none does, found stays
                     // false from the last lookup.
                     value = propertyCollection.GetPropertyValue(name, includeChildren, out found);
                     if (found)
                     {
                        break;
                     }
                  }
               }
            }
         }
         return value;
      }

      #endregion

      #region Configuration Overrides

      protected virtual void SetConfigurationObjectType(Type type)
      {
         m_configurationObjectType = type;
      }

      protected virtual void UpdateConfigurationObjectType(Type oldType, Type newType)
      {
         Type oldConfigurationOptionType = null;
         foreach (Type configurationOption in m_configurationObjectMap.Keys)
         {
            // Entries are matched by the runtime type of the stored object, not by key. Removing
            // the entry makes the next InitializePlugin load or create the configuration object
            // again.
            if (m_configurationObjectMap[configurationOption].GetType() == oldType)
            {
               oldConfigurationOptionType = configurationOption;
               break;
            }
         }
         if (oldConfigurationOptionType != null)
         {
            m_configurationObjectMap.Remove(oldConfigurationOptionType);
         }
         SetConfigurationObjectType(newType);
      }

      /// <summary><see cref="IConfiguration{T}.BindToType"/></summary>
      public override Type BindToType(String assemblyName, String typeName)
      {
         Type foundType = base.BindToType(assemblyName, typeName);
         if (foundType == null)
         {
            // The fallback asks discovered prototypes in discovery order and stops at the first
            // non-null type.
            foreach (IPlugin feature in DiscoveredPlugins)
            {
               ISerializationBinder binder = feature as ISerializationBinder;
               if (binder != null)
               {
                  foundType = binder.BindToType(assemblyName, typeName);
                  if (foundType != null)
                  {
                     break;
                  }
               }
            }
         }
         return foundType;
      }

      /// <summary><see cref="IConfiguration{T}.RebindToType"/></summary>
      public override Type RebindToType(String assemblyName, String typeName)
      {
         Type foundType = base.RebindToType(assemblyName, typeName);
         if (foundType == null)
         {
            foreach (IPlugin feature in DiscoveredPlugins)
            {
               ISerializationBinder binder = feature as ISerializationBinder;
               if (binder != null)
               {
                  foundType = binder.RebindToType(assemblyName, typeName);
                  if (foundType != null)
                  {
                     break;
                  }
               }
            }
         }
         return foundType;
      }

      #endregion

      #region Static Helper Methods

      public static IPlugin GetHighLevelCpaObject(Object obj)
      {
         IPlugin plugin = obj as IPlugin;
         if (plugin == null)
         {
            IConfiguration4 config = obj as IConfiguration4;
            // The Parent chain is walked up to the nearest IPlugin ancestor. Null is returned when
            // there is none, or when that plugin is neither a station, a waveform nor one of their
            // features.
            while (config != null && !(config is IPlugin))
            {
               config = config.Parent as IConfiguration4;
            }
            plugin = config as IPlugin;
         }
         IPlugin cpaObject = null;
         if (plugin != null)
         {
            // The argument is statically an IPlugin here, so this calls the IPlugin overload; it
            // is not a recursive call.
            cpaObject = GetHighLevelCpaObject(plugin);
         }
         return cpaObject;
      }

      public static IPlugin GetHighLevelCpaObject(IPlugin plugin)
      {
         IPlugin cpaObject = null;
         if ((plugin is IStation) || (plugin is IWaveform))
         {
            cpaObject = plugin;
         }
         else
         {
            IStationFeature stationFeature = plugin as IStationFeature;
            if (stationFeature != null)
            {
               cpaObject = stationFeature.ExtendedStation;
            }
            else
            {
               IWaveformFeature waveformFeature = plugin as IWaveformFeature;
               if (waveformFeature != null)
               {
                  cpaObject = waveformFeature.ExtendedWaveform;
               }
            }
         }
         return cpaObject;
      }

      /// <summary>
      /// Gets the name of the station or of the waveform's network that the object belongs to.
      /// </summary>
      /// <param name="obj">Object to check for containment.</param>
      /// <returns>returns the name of the owning station or network; otherwise null</returns>
      public static String GetHighLevelCpaObjectName(Object obj)
      {
         String name = null;
         IPlugin cpaObject = GetHighLevelCpaObject(obj);
         if (cpaObject != null)
         {
            IStation station = cpaObject as IStation;
            if (station != null)
            {
               name = station.Name;
            }
            else
            {
               IWaveform waveform = cpaObject as IWaveform;
               if (waveform != null)
               {
                  // For a waveform, the name comes from its associated network rather than from
                  // the waveform.
                  name = waveform.GetAssociatedNetwork().Name;
               }
            }
         }         
         return name;
      }

      #endregion

   }
}
