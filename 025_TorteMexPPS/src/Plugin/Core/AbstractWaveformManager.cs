/*
 * Manages a waveform preset's configurable properties, which live in a dynamic property bag. The
 * bag is filled from *.params files and governed by rule engines loaded from *_*.rules files, each
 * keyed by the sorted concatenation of two-character radio IDs. When stations join or leave the
 * associated network, the set of distinct station types is recomputed. A change re-runs the
 * initialization rules and then the normal rules for the matching rule set. Before the rules run,
 * a user edit or a growing type group can snapshot property values and applicability, so
 * ExecuteRules can list differences, ask the user, and roll back values or the offending station.
 * The class also writes and reads versioned serialized state, rebinds saved station types, and
 * produces report rows, XML and display strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Xml;
using System.Windows.Forms;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Utility;
using PropertyValueChangedEventArgs = TorteMex.PPS.Core.Contracts.PropertyValueChangedEventArgs;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Static caches keyed by the concrete subclass type mean the params and rules files of each
    /// subclass are scanned once per process and shared by all of its instances. State is saved by
    /// GetObjectData and restored by the protected SerializationInfo constructor, followed by
    /// OnDeserializationComplete.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PluginConverter))]
    public abstract class AbstractWaveformManager : AbstractWaveform, IAbstractWaveformManager2
    {
        #region Private and Protected Fields

        /// <summary>
        /// Holds the string keys under which GetObjectData writes and the deserialization
        /// constructor reads fields; the key text, not the constant name, is what saved data
        /// depends on.
        /// </summary>
        public struct f
        {
            public const string ClassID = "AbstractWaveformManager";
            public const string PropertyBag = "PropertyBag";
            /// <summary>
            /// The stored key text differs from the constant's name; changing the string makes
            /// previously saved flag dictionaries unreadable under this key.
            /// </summary>
            public const string PropertyInitializationFlags = "PropertyInitializedFlags";
            public const string StationTypeGroup = "StationTypeGroup";
            public const string GlobalConfig = "GlobalConfig";
        }

        protected const string PRESET_TYPE_PROPERTY_NAME = "PresetType";
        protected const string StationIDsLookupKey = "StationIDs";
        protected const string UNDERSCORE_SEPARATOR = "_";
        private const string REPORT_NAME_LOOKUP_POSTFIX = "_Report";
        /// <summary>
        /// Resolves to the class ID followed by "SerializationVersion"; GetObjectData writes
        /// SERIALIZATION_VERSION under it, and the deserialization constructor reads it first to
        /// choose a layout.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = AbstractWaveformManager.f.ClassID + "SerializationVersion";
        /// <summary>
        /// Current layout. The deserialization constructor also accepts 3, 2, 1, and a missing
        /// version, which it treats as -1.
        /// </summary>
        private const int SERIALIZATION_VERSION = 4;
        private const string TYPE_NAME = AbstractWaveformManager.f.ClassID;
        protected WaveformGlobalConfigurationManager m_globalConfigurationManager;
        protected IDynamicPropertyBag m_propertyBag;

        /// <summary>
        /// Key is a concatenation of two-character radio IDs in sorted order, such as "AABB" for a
        /// network holding one station with ID "AA" and one with "BB". GetRulesForStationGroup
        /// needs an exact match, so a group with no file-defined key gets no specific rules.
        /// </summary>
        protected Dictionary<string, RulesEngineManager> m_ruleNameToRulesMap
                                                       = new Dictionary<string, RulesEngineManager>();
        /// <summary>
        /// Station type to the radio ID of the params file that lists it; the first params file
        /// processed that names a type wins, and later claims are ignored.
        /// </summary>
        protected Dictionary<Type, string> m_radioTypeMap = new Dictionary<Type, string>();
        /// <summary>
        /// Set when a snapshot of values and applicability has been taken; ExecuteRules consumes it
        /// once, compares, and may prompt.
        /// </summary>
        private bool m_rollbackCheck;
        /// <summary>
        /// True while a station rollback is pending; it stops the group-change checks from taking a
        /// new snapshot during that rollback.
        /// </summary>
        private bool m_rollbackInProgress;
        /// <summary>
        /// Marks that the current snapshot was caused by a station type group change, so a declined
        /// prompt in ExecuteRules turns into a station rollback rather than a value-only rollback.
        /// </summary>
        private bool m_stationTypesUpdated;
        /// <summary>
        /// Tells HandleStationAdded, after the rules have run, to remove the station it just added.
        /// </summary>
        private bool m_rollbackStationAction;
        /// <summary>
        /// Set while HandleStationAdded removes a rejected station; while it is true, ExecuteRules
        /// skips the prompt and forces a rollback.
        /// </summary>
        private bool m_rollbackStationRemoved;
        /// <summary>
        /// The most recently added station, kept so HandleStationAdded can remove it if the new
        /// type group is refused.
        /// </summary>
        private IStation m_stationRollback;
        /// <summary>
        /// While true, SetProperty skips OnPropertyValueChanging and SetAttribute skips its
        /// applicability notifications.
        /// </summary>
        private bool m_executingInitializationRules;
        /// <summary>
        /// Distinct station types last seen on the network; CheckForStationTypeGroupChange compares
        /// against it without regard to order.
        /// </summary>
        private List<Type> m_stationTypeGroup;
        /// <summary>
        /// Cache for GetStationIDs(); OnStationTypeGroupChanged clears it so the next read reflects
        /// the new members.
        /// </summary>
        private string m_cachedStationIDs;
        /// <summary>
        /// Applicability and visibility per property as they were before the rules ran, filled by
        /// CacheApplicableAttributes and read back through the *Cache helpers in ExecuteRules.
        /// </summary>
        protected Dictionary<string, bool> m_applicableCache = new Dictionary<string, bool>();
        protected Dictionary<string, bool> m_visibleCache = new Dictionary<string, bool>();
        /// <summary>
        /// False for properties freshly created from params entries and true once a value has been
        /// set by the user, SetProperty or SetDefault. SetDefault indexes it directly, so non-enum
        /// properties need an entry.
        /// </summary>
        protected Dictionary<string, bool> m_propertyInitializedFlags = new Dictionary<string, bool>();
        /// <summary>
        /// Assembly full name mapped to the ';'-joined full names of that assembly's station types.
        /// It carries the type group through serialization because Type objects are not stored
        /// directly.
        /// </summary>
        private Dictionary<string, string> m_stationTypesAssembyTypeNames = new Dictionary<string, string>();
        /// <summary>
        /// Merged params entries per concrete type; when several files define the same entry name,
        /// the one met first in the file list is kept.
        /// </summary>
        private static Dictionary<Type, ParamsFileEntry[]> s_cachedEntries = new Dictionary<Type, ParamsFileEntry[]>();
        /// <summary>
        /// File list found by the first LoadParamsAndRules call for a type; later calls for that
        /// type reuse it even if a different directory is passed.
        /// </summary>
        private static Dictionary<Type, string[]> s_paramsFiles = new Dictionary<Type, string[]>();
        private static Dictionary<Type, string[]> s_rulesFiles = new Dictionary<Type, string[]>();
        /// <summary>
        /// Parsed params files keyed by full path and shared across all waveform types, so each
        /// file is parsed once per process.
        /// </summary>
        private static Dictionary<string, ParamsFileInfo> s_cachedParamsFiles = new Dictionary<string, ParamsFileInfo>();
        /// <summary>
        /// Written by ExecuteRules with whether it rolled back; OnPropertyValueChanged clears it
        /// first and reads it afterwards to decide whether to raise change events.
        /// </summary>
        private bool m_rollbackHappened;
        /// <summary>
        /// Makes the body of OnDeserializationComplete run at most once per instance.
        /// </summary>
        private bool m_isDeserializationComplete; // flag for whether deserialization is completed
        #endregion

        /// <summary>
        /// The chained constructor stores an empty preset type; Initialize then overwrites
        /// PresetType with the runtime class name, so a subclass named FooWaveform reports
        /// "FooWaveform".
        /// </summary>
        public AbstractWaveformManager()
            : this(string.Empty)
        {
            Initialize();
        }

        /// <summary>
        /// PresetType is registered before anything else so GetPropertyValue can read it whatever
        /// the applicability attributes say. It is added with an empty default and then assigned
        /// the passed value.
        /// </summary>
        public AbstractWaveformManager(string presetType)
        {
            m_propertyBag = new DynamicPropertyBag(this);
            m_propertyBag.AddProperty(PRESET_TYPE_PROPERTY_NAME, String.Empty);
            m_propertyBag.SetProperty(PRESET_TYPE_PROPERTY_NAME, presetType);
            SetConfigurationObjectType(typeof(AbstractWaveformManagerConfigOption));
            m_stationTypeGroup = new List<Type>();
            // Only creates the global configuration manager; its own InitializePlugin runs later
            // from this class's InitializePlugin.
            InitializeGlobalConfig();
        }

        /// <summary>
        /// Clone constructor. Each rules engine is copied and rebound to the new instance, and the
        /// radio type map and initialized flags are copied into new dictionaries. The global
        /// configuration manager reference is shared with the original. The station type group
        /// starts empty, so the clone's first group check always sees a change.
        /// </summary>
        public AbstractWaveformManager(AbstractWaveformManager original) : base(original)
        {
            m_workingDirectory = original.m_workingDirectory;
            m_ruleNameToRulesMap = new Dictionary<string, RulesEngineManager>();
            foreach (string key in original.m_ruleNameToRulesMap.Keys)
            {
                m_ruleNameToRulesMap.Add(key, new RulesEngineManager(original.m_ruleNameToRulesMap[key], this));
            }
            m_radioTypeMap = new Dictionary<Type, string>(original.m_radioTypeMap);
            m_propertyBag = new DynamicPropertyBag((DynamicPropertyBag)original.m_propertyBag, this);
            // String enum values inside the copied bag still point at the original waveform; they
            // are redirected so their callbacks reach this clone.
            foreach (var dataPair in m_propertyBag.GetAllNameValuePairs())
            {
                var property = dataPair.Value as IStringEnum;
                if (property != null)
                {
                    property.OwnerWaveform = this;
                }
            }
            m_propertyInitializedFlags = new Dictionary<string, bool>(original.m_propertyInitializedFlags);
            SetConfigurationObjectType(typeof(AbstractWaveformManagerConfigOption));
            m_stationTypeGroup = new List<Type>();
            m_globalConfigurationManager = original.m_globalConfigurationManager;
        }

        #region Private Methods

        /// <summary>
        /// Sets PresetType to the concrete class name after the bag exists, which is why it runs
        /// only after the chained constructor has created the bag.
        /// </summary>
        private void Initialize()
        {
            CheckForDisposedObject();

            m_propertyBag.SetProperty(PRESET_TYPE_PROPERTY_NAME, GetType().Name);
        }

        /// <summary>
        /// Any feature that is a global configuration gets a back reference to this waveform, in
        /// addition to the base feature setup.
        /// </summary>
        protected override void InitializeFeature(IPlugin feature)
        {
            base.InitializeFeature(feature);

            var globalConfigurationFeature = feature as IWaveformGlobalConfiguration;
            if (globalConfigurationFeature != null)
            {
                globalConfigurationFeature.AssociatedWaveform = this;
            }
        }

        protected virtual void InitializeGlobalConfig()
        {
            CheckForDisposedObject();

            m_globalConfigurationManager = new WaveformGlobalConfigurationManager(this);
        }

        #region INOTIFIER IMPLEMENTATION

        // Defines the event that is raised when rollback happens.
        public event EventHandler OnRollback;

        #endregion

        #region ICPA INTERFACE IMPLEMENTATION

        /// <summary>
        /// Property bag contains custom picklists and properties.
        /// </summary>
        public IDynamicPropertyBag PropertyBag
        {
            // Returns the live bag instance, not a copy; callers change this waveform's properties
            // directly through it.
            get
            {
                CheckForDisposedObject();

                return m_propertyBag;
            }
            set
            {
                CheckForDisposedObject();

                // The value is cast to DynamicPropertyBag, so any other IDynamicPropertyBag
                // implementation throws InvalidCastException here.
                m_propertyBag = (DynamicPropertyBag)value;
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if intialization rules are currently being executed
        /// </summary>
        [Browsable(false)]
        public bool ExecutingInitializationRules
        {
            get
            {
                CheckForDisposedObject();

                return m_executingInitializationRules;
            }
        }

        /// <summary>
        /// Runs once the plugin is wired up. A default rules engine is installed first, then
        /// originals load params and rules from disk, while clones keep their copied bag and only
        /// rebind the resource manager of StringEnum values. The global configuration and the bag
        /// are initialized after that, and the station-group hook runs if a network is already
        /// attached.
        /// </summary>
        public override void InitializePlugin()
        {
            base.InitializePlugin();

            RulesEngineManager = new RulesEngineManager(this);
            if (!IsClone)
            {
                LoadParamsAndRules(m_workingDirectory);
            }
            else
            {
                foreach (var pair in m_propertyBag.GetAllNameValuePairs())
                {
                    if (pair.Value is StringEnum)
                    {
                        ((StringEnum)pair.Value).ResourceMgr = ResourceManager;
                    }
                }
            }

            // Initialize the global configs
            m_globalConfigurationManager.InitializePlugin();

            // only initialize the property bag after the paramsfile based properties are all created
            m_propertyBag.Initialize();

            if (m_associatedNetwork != null)
            {
                OnStationGroupChanged();
            }
        }

        #endregion

        /// <summary>
        /// Uses the first CategoryAttribute found on the plugin's type, inherited ones included;
        /// null means the plugin has no category and is added to the bag without one.
        /// </summary>
        protected virtual string GetPluginCategory(IPlugin plugin)
        {
            CheckForDisposedObject();

            if (plugin == null)
            {
                throw new ArgumentNullException("plugin");
            }
            string category = null;
            object[] customAttributes = plugin.GetType().GetCustomAttributes(typeof(CategoryAttribute), true);
            if (customAttributes.Length > 0)
            {
                category = ((CategoryAttribute)customAttributes[0]).Category;
            }
            return category;
        }

        /// <summary>
        /// Runs three phases: find and parse params files and merge their entries, add missing
        /// entries to the property bag, then load rule files into m_ruleNameToRulesMap. Params must
        /// come first because rule names are checked against the radio IDs the params files
        /// declare.
        /// </summary>
        public virtual void LoadParamsAndRules(string directoryPath)
        {
            CheckForDisposedObject();

            Type type = this.GetType();
            
            // The file search only happens the first time this concrete type loads; the
            // directoryPath passed on later calls for the same type is not searched again.
            if (!s_paramsFiles.ContainsKey(type))
            {
                s_paramsFiles.Add(type, Directory.GetFiles(directoryPath, "*.params", SearchOption.AllDirectories));
            }

            // The entries cannot be loaded into the property bag until the station types are established.
            // Entries are cached here and loaded later.
            var entriesUsedForCaching = !s_cachedEntries.ContainsKey(type);
            var allCachedEntries = new Dictionary<string, ParamsFileEntry>();
            ParamsFileInfo paramsFileInfo;
            // A failure in one params file is reported and the loop continues with the next file,
            // so one bad file does not stop the rest from loading.
            foreach (var paramsFile in s_paramsFiles[type])
            {
                try
                {
                    if (!s_cachedParamsFiles.ContainsKey(paramsFile))
                    {
                        s_cachedParamsFiles.Add(paramsFile, new ParamsFileInfo(this, paramsFile));
                    }
                    paramsFileInfo = s_cachedParamsFiles[paramsFile];
                    // Builds this instance's station type to radio ID map, which GetStationIDs
                    // later uses to form rule keys.
                    foreach (var radioType in paramsFileInfo.RadioTypes)
                    {
                        if (radioType != null && !m_radioTypeMap.ContainsKey(radioType))
                        {
                            m_radioTypeMap.Add(radioType, paramsFileInfo.RadioId);
                        }
                    }

                    // Entries are gathered only on the first load for this type; later instances
                    // reuse the merged array in s_cachedEntries.
                    if (entriesUsedForCaching)
                    {
                        foreach (var entry in paramsFileInfo.Entries)
                        {
                            if (!allCachedEntries.ContainsKey(entry.Name))
                            {
                                allCachedEntries.Add(entry.Name, entry);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    var message = String.Format("Error loading parameter file '{0}': {1}", Path.GetFileName(paramsFile), ex.Message);
                    ShowMessage(message, UserNotificationMessageType.Error);
                    Trace.WriteLine(message);
                } // try/catch
            } // foreach paramsFile

            if (entriesUsedForCaching)
            {
                s_cachedEntries.Add(type, new List<ParamsFileEntry>(allCachedEntries.Values).ToArray());
            }

            object property;
            object test;
            {
                // Names already in the bag, such as PresetType or values restored by
                // deserialization, are skipped so existing values are not replaced by fresh
                // defaults.
                var ignoreList = new List<string>();
                foreach (var pair in m_propertyBag.GetAllNameValuePairs())
                {
                    ignoreList.Add(pair.Key);
                }

                foreach (var cachedEntry in s_cachedEntries[type])
                {
                    if (ignoreList.Contains(cachedEntry.Name)) continue;
                    // Adding the name right away also guards against the same name appearing twice
                    // in the cached array.
                    ignoreList.Add(cachedEntry.Name);

                    try
                    {
                        property = null;
                        // When no default instance is wanted, the property is added with a null
                        // value.
                        if (cachedEntry.ShouldCreateDefaultInstance)
                        {
                            property = CreateObject(cachedEntry.Type);
                        }
                        if (cachedEntry.Category != null)
                        {
                            m_propertyBag.AddProperty(cachedEntry.Name, property, cachedEntry.Category);
                        }
                        else
                        {
                            m_propertyBag.AddProperty(cachedEntry.Name, property);
                        }
                        test = m_propertyBag.GetProperty(cachedEntry.Name);
                        // New properties start as not yet set, so the first SetDefault for them
                        // assigns its value unconditionally.
                        m_propertyInitializedFlags[cachedEntry.Name] = false;
                        // String enums need the resource manager for display text and need to know
                        // their owning property and waveform.
                        var test2 = test as IStringEnum;
                        if (test2 != null)
                        {
                            test2.ResourceMgr = this.ResourceManager;
                            test2.OwnerPropertyName = cachedEntry.Name;
                            test2.OwnerWaveform = this; 
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error text includes the preset type so the user can tell which
                        // waveform's parameter failed to be created.
                        var message = String.Format("Error creating {0} parameter '{1}': {2}", GetPropertyValue(PRESET_TYPE_PROPERTY_NAME), cachedEntry.Name, ex.Message);
                        ShowMessage(message, UserNotificationMessageType.Error);
                        Trace.WriteLine(message);
                    } // try/catch
                }
            }

                // rule loading depends on paramsfile entries being loaded for station variations
            if (!s_rulesFiles.ContainsKey(type))
            {
                // The pattern needs at least one underscore in the file name, and rule file lists
                // are cached per type just like params file lists.
                s_rulesFiles.Add(type, Directory.GetFiles(directoryPath, "*_*.rules", SearchOption.AllDirectories));
            }
            foreach (var rulesFile in s_rulesFiles[type])
            {
                var fileName = Path.GetFileName(rulesFile);
                // The directory comparison ignores case. Files lying directly in the working
                // directory define rule sets; files in subdirectories only extend existing ones.
                if (string.Compare(Path.GetDirectoryName(rulesFile), m_workingDirectory, true) == 0)
                {
                    // If the directory that the rule file is in is the WaveformType directory,
                    // create this as a new rule instance and add it to the map.
                    // The name will be the leaf-most prefix plus the type name (i.e. R1R2Squawk.rules),
                    // or any extension after, as there can be more than one rule file applicable
                    var start = fileName.IndexOf(UNDERSCORE_SEPARATOR) + 1;
                    var end = fileName.IndexOf(".", start);
                    var name = fileName.Substring(start, end - start);
                    if (!m_ruleNameToRulesMap.ContainsKey(name))
                    {
                        m_ruleNameToRulesMap[name] = new RulesEngineManager(this, rulesFile);
                    }
                    else
                    {
                        // A second defining file with the same name in the working directory is
                        // reported and not loaded; the first rule set stays in place.
                        var message = "Error loading rule file: " + fileName + ".  Rules already defined for this type.";
                        ShowMessage(message, UserNotificationMessageType.Error);
                    }
                }
                else
                {
                    // If the directory is not the Waveform working directory, chop off the filename itself
                    // and append the rules
                    var start = fileName.IndexOf(UNDERSCORE_SEPARATOR) + 1;
                    var end = fileName.IndexOf(UNDERSCORE_SEPARATOR, start);
                    if (end < 0)
                    {
                        end = fileName.IndexOf(".", start);
                    }
                    var name = fileName.Substring(start, end - start);
                    if (m_ruleNameToRulesMap.ContainsKey(name))
                    {
                        // append these rules to the existing RulesEngineManager
                        var rulesEngineManager = m_ruleNameToRulesMap[name];
                        rulesEngineManager.AddRules(rulesFile);
                    }
                    else
                    {
                        // When no rule set exists, the name is split into two-character radio IDs.
                        // An error is shown only when every piece matches a radio ID from a loaded
                        // params file. For example, "AABB" with both IDs known is reported, while
                        // "AAZZ" with ZZ unknown is skipped without a message.
                        var radioIdFound = true;
                        for (var i = 0; i < name.Length; i += 2)
                        {
                            var radioIDToCheck = name.Substring(i, 2);
                            if (
                                    s_cachedParamsFiles.Any(
                                        p =>
                                        p.Value.RadioId == radioIDToCheck))
                            {
                                continue;
                            }
                            radioIdFound = false;
                            break;
                        }
                        if (radioIdFound)
                        {
                            var message = "Error loading rule file: " + fileName + ". No rules exist for this rule extension.";
                            ShowMessage(message, UserNotificationMessageType.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries baseName, then baseName2, baseName3 and so on until GetProperty returns null; with
        /// "Feature" already taken the result is "Feature2". A property whose value is null counts
        /// as free.
        /// </summary>
        private string GenerateUniquePropertyName(string baseName)
        {
            CheckForDisposedObject();
            
            string newName = baseName;
            int i = 2;
            while (GetProperty(newName) != null)
            {
                newName = baseName + i;
                i++;
            }
            return newName;
        }

        /// <summary>
        /// Resolution order: the "StationIDs" key returns the cached radio ID string; applicable
        /// properties and PresetType return the bag value's ToString(). Anything else is asked of
        /// each IWaveformFeature in turn, and the first non-null answer wins. Null is returned when
        /// nothing answers, including a non-applicable bag property that no feature knows.
        /// </summary>
        public override string GetPropertyValue(string propertyName)
        {
            CheckForDisposedObject();

            string result = null;
            if (propertyName == StationIDsLookupKey)
            {
                result = GetStationIDs();
            }
            else if (IsApplicable(propertyName) || propertyName == PRESET_TYPE_PROPERTY_NAME)
            {
                object property = m_propertyBag.GetProperty(propertyName);
                result = property == null ? null : property.ToString();
            }
            else
            {
                IWaveformFeature feature;
                foreach (IPlugin plugin in Features)
                {
                    feature = plugin as IWaveformFeature;
                    if (feature != null)
                    {
                        result = feature.GetPropertyValue(propertyName);
                        if (result != null)
                        {
                            break;
                        }
                    }
                } // foreach plugin
            } // if/else
            return result;
        }

        /// <summary>
        /// string has no parameterless constructor, so an empty char array is passed and the result
        /// is ""; every other type needs a public parameterless constructor.
        /// </summary>
        protected virtual object CreateObject(Type type)
        {
            CheckForDisposedObject();

            object[] parameters = null;
            if (type == typeof(string))
            {
                parameters = new object[] { new char[] { } };
            }
            else
            {
                parameters = new object[] { };
            }
            return Activator.CreateInstance(type, parameters);
        }

        /// <summary>
        /// Remembers the new station, checks whether the set of station types changed, then runs
        /// the group hook. If the group change is refused, whether by cancellation or by a declined
        /// prompt inside ExecuteRules, the station is removed again afterwards.
        /// </summary>
        protected override void HandleStationAdded(INetwork sender, IStation station)
        {
            base.HandleStationAdded(sender, station);
            m_stationRollback = station;

            try
            {
                // DCE 392 - This needs to happen BEFORE OnStationGroupChanged is called because if a user
                //           gets a warning and still chooses "Yes", we still want the station to be rolled back.
                //           This must occur before OnStationGroupChanged so the rollbackCheck is still true
                //           when property changes occur.
                CheckForStationTypeGroupChange();
            }
            catch (OperationCanceledException ex)
            {
                // On cancellation the message becomes a warning notification, the pending snapshot
                // is dropped, and the flags make the block below remove the station.
                PlatformServices.UserNotificationService.AddNotification(
                     this,
                     ex.Message,
                     UserNotificationMessageType.Warning);
                m_rollbackCheck = false;
                m_rollbackStationAction = true;
                m_rollbackInProgress = true;
            }
            OnStationGroupChanged();

            // DCE 313 - when rollbackStationAction is true, the station was removed and may need to be restored
            if (m_rollbackStationAction)
            {   // at this point we know the group of stations is bad, and this specific station is the problem
                m_rollbackStationAction = false; //make false to avoid infinite recursion
                // Set before Remove so that any rule run during the removal skips the prompt and
                // is treated as a rollback.
                m_rollbackStationRemoved = true;
                m_associatedNetwork.Remove(m_stationRollback);
                m_stationRollback = null;
                m_rollbackInProgress = false;
            }

            if (m_stationTypesUpdated)
            {
                // Cleared so that a later value-only rule run does not treat a declined prompt as
                // a station rollback.
                m_stationTypesUpdated = false;
            }
        }

        /// <summary>
        /// Only checks that the base allows are run through the rules. The check runs on the
        /// network's preset; if it ended in a declined prompt, m_rollbackInProgress is set, the
        /// removal is refused, and the rules are re-run for the full current group to restore its
        /// state.
        /// </summary>
        public override bool CanStationBeRemovedFromNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            // check if there are other checks failing, but do NOT return them for this operation;
            // we only fail removing a station if it breaks the rules engine rules, otherwise removals
            // due to other factors would prevent the user from seeing the rollback dialog
            bool result = base.CanStationBeRemovedFromNetwork(network, station, context, ref reason);
            var wfm = network.Preset as AbstractWaveformManager;
            if (result)
            {
                wfm.CheckRollbackForStationsRemoved(station, network);
                if (wfm.m_rollbackInProgress)
                {
                    wfm.m_rollbackInProgress = false;
                    result = false;
                    wfm.m_rollbackStationAction = false;
                    wfm.OnStationTypeGroupChanged();
                }
            }
            return result;
        }

        /// <summary>
        /// network.MemberStations still contains the station being removed, so the distinct-type
        /// count includes it. When that count exceeds one, a snapshot is taken (if prompting is
        /// enabled and no rollback is pending), and the initialization rules and normal rules are
        /// run for the remaining stations. m_stationTypesUpdated is set, so a declined prompt
        /// becomes a station rollback.
        /// </summary>
        protected void CheckRollbackForStationsRemoved(IStation station, INetwork network)
        {
           CheckForDisposedObject();

            // create a list with the remaining stations to verify if all rules are still being met
            List<Type> typeGroup = new List<Type>();
            Type memberStationType;
            foreach (IStation member in network.MemberStations)
            {
                memberStationType = member.GetType();
                if (!typeGroup.Contains(memberStationType))
                {
                    typeGroup.Add(memberStationType);
                }
            }
            {
                var stationTypeGroupChanged = false;

                if (typeGroup.Count > 1)
                {
                    // Rollback needs to happen.
                    stationTypeGroupChanged = true;
                }
                if (stationTypeGroupChanged)
                {
                    if (!m_rollbackInProgress &&
                        ((AbstractWaveformManagerConfigOption)GetConfigurationObject()).WarningDialogOption == AbstractWaveformManagerConfigOption.WarningDialogOptions.Yes)
                    {
                        m_rollbackCheck = true;
                        CacheApplicableAttributes();
                        m_propertyBag.CloneProperties();
                        m_stationTypesUpdated = true;

                    }
                    // Attributes are reset so the initialization rules rebuild applicability and
                    // display from scratch for the reduced group.
                    m_propertyBag.ResetAttributes();

                    var memberStations = new List<IStation>(network.MemberStations);

                    // exclude the station being removed from the set before executing initialization rules
                    memberStations.Remove(station);
                    var sortedStationGroup = SortStationGroup(memberStations);
                    ExecuteInitializationRules(sortedStationGroup);
                    // The flag is set around ExecuteRules so property writes made by the rules do
                    // not raise OnPropertyValueChanging; the call just above has already cleared
                    // it on return.
                    m_executingInitializationRules = true;
                    ExecuteRules();
                    m_executingInitializationRules = false;
                    OnPropertyValueChanged(new PropertyValueChangedEventArgs(), false);
                    // Features rebuild their property editors because applicability and options
                    // may differ for the reduced group.
                    InitializePropertyEditors();
                }
            }
        }

        /// <summary>
        /// After a removal the type group can only shrink or stay the same, so
        /// CheckForStationTypeGroupChange takes no snapshot here; m_rollbackStationRemoved is
        /// cleared once the removal has been processed.
        /// </summary>
        protected override void HandleStationRemoved(INetwork sender, IStation station)
        {
            base.HandleStationRemoved(sender, station);

            CheckForStationTypeGroupChange();
            OnStationGroupChanged();
            if (m_rollbackStationRemoved)
            {
                m_rollbackStationRemoved = false;
            }
        }

        /// <summary>
        /// Compares the distinct station types now on the network with m_stationTypeGroup. A
        /// snapshot is taken only when the group grows to two or more types, no rollback is
        /// pending, and warnings are enabled. For example {A} to {A,B} snapshots; {} to {A} and
        /// {A,B} to {A} do not. The stored group is then replaced and the rules are re-run.
        /// </summary>
        protected virtual void CheckForStationTypeGroupChange()
        {
            CheckForDisposedObject();

            List<Type> typeGroup = new List<Type>();
            Type memberStationType;
            foreach (IStation stationOnNetwork in GetAssociatedNetwork().MemberStations)
            {
                memberStationType = stationOnNetwork.GetType();
                if (!typeGroup.Contains(memberStationType))
                {
                    typeGroup.Add(memberStationType);
                }
            }
            {
                var stationTypeGroupChanged = false;
                if (m_stationTypeGroup.Count == typeGroup.Count)
                {
                    foreach (Type otherStation in typeGroup)
                    {
                        if (!m_stationTypeGroup.Contains(otherStation))
                        {
                            stationTypeGroupChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    // A different count alone counts as a change, with no need to compare members.
                    stationTypeGroupChanged = true;
                }
                if (stationTypeGroupChanged)
                {
                    if (!m_rollbackInProgress && typeGroup.Count > m_stationTypeGroup.Count && typeGroup.Count != 1 &&
                        ((AbstractWaveformManagerConfigOption)GetConfigurationObject()).WarningDialogOption == AbstractWaveformManagerConfigOption.WarningDialogOptions.Yes)
                    {
                        m_rollbackCheck = true;
                        CacheApplicableAttributes();
                        m_propertyBag.CloneProperties();
                        m_stationTypesUpdated = true;
                    }
                    m_stationTypeGroup.Clear();
                    m_stationTypeGroup.AddRange(typeGroup);
                    OnStationTypeGroupChanged();
                } // if stationTypeGroup changed
            } // status info about changed type group
        }

        /// <summary>
        /// True only when a rule set exists whose key exactly equals the sorted radio IDs of the
        /// given stations.
        /// </summary>
        public virtual bool IsStationGroupSupported(IEnumerable<IStation> stations)
        {
            CheckForDisposedObject();

            return GetRulesForStationGroup(SortStationGroup(stations)) != null;
        }

        /// <summary>
        /// True when the station's radio ID appears at an even offset of any rule key. With ID
        /// "BB", key "AABB" matches at offset 2, but key "ABBA" does not, because offset 1 is never
        /// checked. A trailing odd character is ignored by the i + 1 bound.
        /// </summary>
        public virtual bool IsStationTypeSupported(IStation station)
        {
            CheckForDisposedObject();

            var result = false;
            if (m_radioTypeMap.ContainsKey(station.GetType()))
            {
                string radioId = m_radioTypeMap[station.GetType()];
                foreach (var key in m_ruleNameToRulesMap.Keys)
                {
                    for (var i = 0; (i + 1) < key.Length; i += 2)
                    {
                        if (key.Substring(i, 2) == radioId)
                        {
                            result = true;
                            break;
                        }
                    } // for each 2-char grouping
                    if(result)
                    {
                        break;
                    }
                } // for each key
            }
            return result;
        }

        // This is the nubmer that is appended to the end of autogenerated network names (if the NameGenerator
        // tries an occupied name, it'll appe a 2 and retry, etc)
        [Browsable(false)]
        public virtual int StartingNetworkNameNumber
        {
            get
            {
                CheckForDisposedObject();

                return 1;
            }
        }

        /// <summary>
        /// The station is refused when no rule set exists for it alone, which is a key equal to its
        /// single radio ID; the reason comes from the "ReasonNoRules" resource. Every existing
        /// member that implements IAbstractStation2 may then veto, and the first veto supplies the
        /// reason and ends the check.
        /// </summary>
        public override bool CanAddStationToNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            var result = base.CanAddStationToNetwork(network, station, context, ref reason);
            var wfm = network.Preset as AbstractWaveformManager;
            if (wfm != null)
            {
                if (wfm.GetRulesForStation(station) != null)
                {
                    result = result && true;
                }
                else
                {
                    result = false;
                    reason = ResourceManager.GetString("ReasonNoRules");
                }
            }
            if (result && network.MemberStations.Count() > 0)
            {
                    foreach (var memberStation in network.MemberStations)
                {
                    var abstractStation = memberStation as IAbstractStation2;
                    if (abstractStation != null)
                    {
                        result = abstractStation.CanAddOtherStationToNetwork(network, station, context, ref reason);
                        if (!result)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called after every station addition or removal and from InitializePlugin when a network
        /// exists; here it only checks for disposal, so subclasses add behaviour.
        /// </summary>
        public virtual void OnStationGroupChanged()
        {
            CheckForDisposedObject();
        }

        /// <summary>
        /// The station ID cache is cleared first so the rule lookup and GetStationIDs see the new
        /// members. Attributes are reset, initialization rules run for the sorted members, and then
        /// the normal rules run. A change event with empty arguments is raised without running
        /// rules again, and features rebuild their editors.
        /// </summary>
        public virtual void OnStationTypeGroupChanged()
        {
            CheckForDisposedObject();

            m_cachedStationIDs = null;
            m_propertyBag.ResetAttributes();

            var sortedStationGroup = SortStationGroup(GetAssociatedNetwork().MemberStations);
            ExecuteInitializationRules(sortedStationGroup);
            m_executingInitializationRules = true;
            ExecuteRules();
            m_executingInitializationRules = false;
            OnPropertyValueChanged(new PropertyValueChangedEventArgs(), false);
            InitializePropertyEditors();
        }

        /// <summary>
        /// Raise PropertyValueChangedEvent event.
        /// <br>See AbstractWaveformManager.OnRollback</br>
        /// </summary>
        /// <param name="e">Property name and old and new property values.</param>
        /// <param name="executeRules">Flag specifying if rules should be executed</param>
        /// <param name="propertyName">Modified property name</param>
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e, bool executeRules, string propertyName)
        {
            CheckForDisposedObject();

            m_rollbackHappened = false;

            if (executeRules)
            {
                ExecuteRules(propertyName);
            }

            if (!m_rollbackHappened)
            {
                RaisePropertyValueChangedEvent(e);
                // The same change is also forwarded as a sub-property change with this waveform as
                // its source.
                this.OnSubPropertyValueChanged(new SubPropertyValueChangedEventArgs((IConfiguration3)this, e.PropertyName, e.OldValue, e.NewValue));
            }
        }

        /// <summary>
        /// After the base rules run, a pending snapshot is compared with the current state. The
        /// property the user edited is excluded. Any property whose shown state or value differs
        /// becomes a row [display name, old text, new text], and the user is asked to accept.
        /// Declining rolls back the values, and also the station when the snapshot came from a type
        /// group change.
        /// </summary>
        public override void ExecuteRules()
        {
            base.ExecuteRules();
            if (m_rollbackCheck)
            {
                // The flag is consumed at once so that nested or later rule runs do not prompt for
                // the same snapshot.
                m_rollbackCheck = false;
                var propertyChanged = false;
                List<string[]> changes = new List<string[]>();
                foreach (var keyValuePair in m_propertyBag.GetAllNameValuePairs())
                {
                    // The property the user just edited is left out, because its change is the one
                    // being made on purpose.
                    if (keyValuePair.Key == ModifiedPropertyName) continue;

                    var key = keyValuePair.Key;
                    var passedValue = keyValuePair.Value;
                    var preExecutedValue = m_propertyBag.GetClonedProperty(key);
                    // A property counts as shown when it is both applicable and visible; the
                    // cached pair describes the state before the rules ran.
                    var applicableAfterRules = IsPropertyApplicable(key) && IsVisible(key);
                    var applicableBeforeRules = IsPropertyApplicableCache(key) && IsVisibleCache(key);

                    if (!applicableAfterRules && !applicableBeforeRules)
                    {
                        continue;
                    }

                    // Same shown state and equal value means no row. A property that moved from
                    // hidden to shown with an unchanged value is still listed.
                    if (applicableAfterRules == applicableBeforeRules && ObjectEquals(passedValue, preExecutedValue))
                    {
                        continue;
                    }

                    if (!IsPropertyChangeNotificationShown(key))
                    {
                        continue;
                    }

                    propertyChanged = true;
                    var displayNameAttribute = GetDisplayName(key);
                    // Label lookup: the DisplayName attribute, else the resource name, else the
                    // raw key as set below.
                    var langKeyName = displayNameAttribute == null ? GetResourceName(key) : displayNameAttribute.DisplayName;

                        // if there is no message here, use the property name at least
                        if (langKeyName == null)
                        {
                            langKeyName = key;
                        }
                        // Values render as "Not Applicable" when the property is not shown on that
                        // side of the change.
                        var newValue = GetPropertyValueString(passedValue, key, applicableAfterRules);
                        var oldValue = GetPropertyValueString(preExecutedValue, key, applicableBeforeRules);
                        PreProcessChangeNotification(langKeyName, ref oldValue, ref newValue);
                        changes.Add(new string[] { langKeyName, oldValue, newValue });
                        Trace.WriteLine("Value changed [ " + langKeyName + " ]: from [ " + oldValue + " ] to [ " + newValue + " ].");
                } // foreach pv pair

                // Subclasses can add their own rows, and any row at all is enough to prompt.
                changes.AddRange(GetCustomChanges());
                if (!propertyChanged && changes.Count > 0)
                {
                    propertyChanged = true;
                }

                var rollback = false;

                // The prompt is skipped while a station removal rollback is running; any result
                // other than Yes counts as a rollback.
                if (propertyChanged && !m_rollbackStationRemoved)
                {
                    // DCE 13 - no longer use the message box, use the finicky user dialog
                    var parameters = PromptForChangesHelper(changes);
                    DialogResult dialogResult = (DialogResult)parameters[0];
                    bool doNotShowAgain = (bool)parameters[1];
                    rollback = (dialogResult == DialogResult.Yes) ? false : true;
                    // Choosing not to see the dialog again stores No and commits it, so later
                    // edits and group changes take no snapshot.
                    if (doNotShowAgain)
                    {
                        // Save the warning option so the dialog does not display in the future.
                        var abstractWaveformManagerConfigData = GetConfigurationObject() as AbstractWaveformManagerConfigOption;
                        if (abstractWaveformManagerConfigData != null)
                        {
                            abstractWaveformManagerConfigData.WarningDialogOption = AbstractWaveformManagerConfigOption.WarningDialogOptions.No;
                            Commit();
                        }
                    }
                }
                // DCE 313 - if the rules pass and the station type group changed, we need to roll back the group.
                // if there was a property change rollback, then it will rollback everything, including removed stations
                if (rollback && m_stationTypesUpdated || m_rollbackStationRemoved)
                {
                    m_rollbackInProgress = true;
                    m_rollbackStationAction = true;
                    m_stationTypesUpdated = false;
                    rollback = true;
                }
                // The bag and subclasses receive the decision, and m_rollbackHappened lets
                // OnPropertyValueChanged suppress its events after a rollback.
                m_propertyBag.HandleRollback(rollback);
                OnCustomRollback(rollback);
                m_rollbackHappened = rollback;

                // For a value-only rollback, the rules are run again with no modified property to
                // rebuild rule-driven state; station rollbacks leave that to the later station
                // removal.
                if (rollback && !m_rollbackStationAction)
                {
                    ClearUserModifiedProperty();
                    base.ExecuteRules();
                } // if (rollback)
            }
            // Runs after every rule run, with or without a snapshot, and clears the modified name
            // so the next edit can record itself.
            AutoConfigurePropertyDisplayEnabledAttributeStatus();
            ModifiedPropertyName = null;
        }

        /// <summary>
        /// Subclasses return false to keep a property out of the change confirmation list; this
        /// class lists every property.
        /// </summary>
        protected virtual bool IsPropertyChangeNotificationShown(string propertyName)
        {
            return true;
        }

        // DCE 14, added oldString and newString for result values
        private string GetPropertyValueString(object property, string propertyName, bool applicable)
        {
            var result = String.Empty;
            if (property == null || !applicable)
            {
                result = "Not Applicable";
            }
            else
            {
                result = property.ToString();

                // this has to be done because message boxes of custom user controls, by default, display empty string
                if (result == "..." || result == "")
                {
                    result = "Applicable";
                }

                if (property is IStringEnum)
                {
                    result = ((IStringEnum)property).KeyToDisplay(result);
                }
                else
                {
                    // The converter is created from the type name stored in the attribute, and
                    // only the first converter that can produce a string is used.
                    List<Attribute> attributes = GetAttributes(propertyName);
                    foreach (var attrObject in attributes)
                    {
                        if (attrObject is TypeConverterAttribute)
                        {
                            string converterAssemblyName = ((TypeConverterAttribute)attrObject).ConverterTypeName;
                            Type converterType = Type.GetType(converterAssemblyName);
                            var converterObject = (TypeConverter)Activator.CreateInstance(converterType);
                            if (converterObject.CanConvertTo(typeof(string)))
                            {
                                result = converterObject.ConvertToString(property);
                                break;
                            }
                        } // if TypeConverter
                    } // foreach attribute
                } // else not IStringEnum
            }
            return result;
        }

        private delegate object[] ArrachListDelegate(List<string[]> list);
        /// <summary>
        /// Off the UI thread, the call is marshalled to the application window with Invoke and its
        /// result returned. The array holds the DialogResult and the do-not-show-again flag,
        /// unboxed by ExecuteRules.
        /// </summary>
        private object[] PromptForChangesHelper(List<string[]> changes)
        {
            CheckForDisposedObject();

            if (PlatformServices.ApplicationWindow.InvokeRequired)
            {
                var del = new ArrachListDelegate(PromptForChangesHelper);
                return (object[])PlatformServices.ApplicationWindow.Invoke(del, new object[] { changes });
            }
            else
            {
                bool doNotShowAgain;
                DialogResult dialogResult = PromptForChanges(changes, out doNotShowAgain);
                return new object[] { dialogResult, doNotShowAgain };
            }
        }

        /// <summary>
        /// Shows the confirmation form modally. Subclasses can override it to supply the answer
        /// another way, and ExecuteRules treats only Yes as acceptance.
        /// </summary>
        protected virtual DialogResult PromptForChanges(List<string[]> changes, out bool doNotShowAgain)
        {
            CheckForDisposedObject();

            PropertyChangeConfirmationForm dialog = new PropertyChangeConfirmationForm();
            dialog.Waveform = this;
            dialog.Changes = changes;
            DialogResult dialogResult = dialog.ShowDialog();
            doNotShowAgain = dialog.DoNowShowAgain;
            return dialogResult;
        }

        /// <summary>
        /// Rows must use the same three-string layout as ExecuteRules builds: display name, old
        /// value, new value.
        /// </summary>
        protected virtual List<string[]> GetCustomChanges()
        {
            CheckForDisposedObject();

            return new List<string[]>();
        }

        /// <summary>
        /// OnRollback is raised only when a rollback was decided.
        /// </summary>
        protected virtual void OnCustomRollback(bool doRollback)
        {
            CheckForDisposedObject();

            if (doRollback)
            {
                if (OnRollback != null)
                {
                    OnRollback(this, new EventArgs());
                }
            }

        }

        protected virtual void PreProcessChangeNotification(string propertyNameDisplay, ref string oldString, ref string newString)
        {
            //empty body so inheritors can implement/override as desired
            CheckForDisposedObject();

        }

        /// <summary>
        /// Wraps the base run with the initialization flag so property writes made by those rules
        /// skip change-notification hooks.
        /// </summary>
        public override void ExecuteInitializationRules()
        {
            m_executingInitializationRules = true;
            base.ExecuteInitializationRules();
            m_executingInitializationRules = false;
        }

        [Browsable(false)]
        public override object GlobalConfig
        {
            get
            {
                CheckForDisposedObject();

                return m_globalConfigurationManager;
            }
        }

        /// <summary>
        /// Every feature implementing IAbstractWaveformFeature rebuilds its editors against this
        /// waveform, in feature order.
        /// </summary>
        protected virtual void InitializePropertyEditors()
        {
            CheckForDisposedObject();

            IAbstractWaveformFeature feature;
            foreach (IPlugin plugin in Features)
            {
                feature = plugin as IAbstractWaveformFeature;
                if (feature != null)
                {
                    feature.InitializePropertyEditors(this);
                }
            } // foreach plugin
        }

        /// <summary>
        /// Sends the message to the user notification service and also writes it to the trace
        /// output.
        /// </summary>
        private void ShowMessage(string message, UserNotificationMessageType messageType)
        {
            CheckForDisposedObject();

            m_platformServiceResolver.UserNotificationService.AddNotification(this, message, messageType);
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Drops IMissingPlugin placeholders and orders stations by FriendlyName; of several
        /// stations sharing a name only the first is kept. For example, stations named "B", "A",
        /// "A" give [first A, B]. Rule selection depends only on the distinct sorted radio IDs, so
        /// the drop does not change which rules are chosen.
        /// </summary>
        private IEnumerable<IStation> SortStationGroup(IEnumerable<IStation> stations)
        {
            CheckForDisposedObject();

            var sortedStations = new List<IStation>(stations);

            // Consume the type groups to ensure deterministic behavior
            var table = new SortedList<string, IStation>();
            foreach (var station in sortedStations)
            {
                if (station is IMissingPlugin)
                {
                    continue;
                }

                if (!table.ContainsKey(station.FriendlyName))
                {
                    table.Add(station.FriendlyName, station);
                }
            }
            return table.Values;
        }

        /// <summary>
        /// Set a name/value pair in the property bag
        /// </summary>
        public virtual void SetProperty(string name, object value)
        {
            CheckForDisposedObject();

            SetProperty(name, value, false);
        }

        /// <summary>
        /// Set a name/value pair in the property bag, optionally without showing the change warning dialog
        /// </summary>
        public virtual void SetProperty(string name, object value, bool preventWarningDialog)
        {
            CheckForDisposedObject();

            Exception validationException = null;
            if (PropertyValidator.Validate(this, name, value, out validationException, false, new object[] { }))
            {
                var changed = false;
                object currentValue = null;
                currentValue = m_propertyBag.GetProperty(name);
                if (value == null && currentValue != null || (currentValue == null && value != null || (value != null && !value.Equals(currentValue))))
                {
                    changed = true;
                    // Only the first changed property of a rule cycle records itself and may take
                    // a snapshot; writes made by the rules leave the recorded name in place.
                    if (ModifiedPropertyName == null)
                    {
                        ModifiedPropertyName = name;
                        if (!preventWarningDialog &&
                            ((AbstractWaveformManagerConfigOption)GetConfigurationObject()).WarningDialogOption == AbstractWaveformManagerConfigOption.WarningDialogOptions.Yes)
                        {
                            m_rollbackCheck = true;
                            CacheApplicableAttributes();
                            m_propertyBag.CloneProperties();
                        }
                    }
                    if (!m_executingInitializationRules)
                    {
                        OnPropertyValueChanging(name, currentValue, value);
                    }
                }
                if (changed)
                {
                    // Rules run from the change only when no rule run is already in progress, so
                    // writes made by rules do not start a nested run.
                    m_propertyBag.SetProperty(name, value);
                    m_propertyInitializedFlags[name] = true;
                    OnPropertyValueChanged(new PropertyValueChangedEventArgs(name, currentValue, value), !ExecutingRules, name);
                }
            }
            else
            {
                if (validationException != null)
                {
                    throw validationException;
                }
                throw new ArgumentException(String.Format("Invalid value for property \"{0}\": {1}", name, value));
            }
        }

        /// <summary>
        /// Looks up "{TypeName}_{property}_Name". With prefix "X" and name "Power" the display name
        /// becomes "X Power"; an empty prefix keeps the plain name, and a missing resource leaves
        /// the display name untouched.
        /// </summary>
        public void SetRadioTypePrefix(string propertyName, string radioTypePrefix)
        {
            CheckForDisposedObject();

            var displayName = ResourceManager.GetString(String.Format("{0}_{1}_Name", this.GetType().Name, propertyName));
            if (displayName != null)
            {
                if (!string.IsNullOrEmpty(radioTypePrefix))
                {
                    displayName = String.Format("{0} {1}", radioTypePrefix, displayName);
                }
                SetDisplayName(propertyName, displayName);
            }
        }

        /// <summary>
        /// Same lookup as SetRadioTypePrefix, with the text placed after the name, so "Power" with
        /// suffix "X" becomes "Power X".
        /// </summary>
        public void SetRadioTypeSuffix(string propertyName, string radioTypeSuffix)
        {
            CheckForDisposedObject();

            var displayName = ResourceManager.GetString(String.Format("{0}_{1}_Name", this.GetType().Name, propertyName));
            if (displayName != null)
            {
                if (!string.IsNullOrEmpty(radioTypeSuffix))
                {
                    displayName = String.Format("{0} {1}", displayName, radioTypeSuffix);
                }
                SetDisplayName(propertyName, displayName);
            }
        }

        /// <summary>
        /// Hook called before a changed value is stored, with the old and new values; this class
        /// does nothing in it.
        /// </summary>
        protected virtual void OnPropertyValueChanging(string propertyName, object currentValue, object newValue)
        {
            CheckForDisposedObject();
        }

        /// <summary>
        /// Sets a CPA-Core defined attribute
        /// </summary>
        /// <remarks>Called when RC sets attributes by using RC UI</remarks>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="attribute">The attribute to associate with the parameter.</param>
        public override void SetAttribute(string parameterName, Attribute attribute)
        {
            if (attribute is IApplicableAttribute && !m_executingInitializationRules)
            {
                bool hasProperty = this.PropertyBag.MyProperties.ContainsKey(parameterName);
                if (!hasProperty)
                {
                    // not in the property bag yet, so the applicability has to be checked manually
                    var applicable = ((IApplicableAttribute)attribute).Applicable;
                    var currentlyApplicable = false;
                    var currentAttribute = GetAttribute(parameterName, typeof(IApplicableAttribute)) as IApplicableAttribute;
                    if (currentAttribute != null)
                    {
                        currentlyApplicable = currentAttribute.Applicable;
                    }
                    if (currentlyApplicable && !applicable)
                    {
                        // the property is being marked as currently unapplicable, so send the data through
                        OnPropertyValueChanging(parameterName, GetProperty(parameterName), null);
                    }
                    else if (!currentlyApplicable)
                    {
                        if (applicable)
                        {
                            OnPropertyValueChanging(parameterName, null, GetProperty(parameterName));
                        }
                    }
                } // if not hasProperty
            }
            base.SetAttribute(parameterName, attribute);
        }

        /// <summary>
        /// Set a name/value pair in the property bag, but only if the property value has not already been user changed.
        /// </summary>
        /// <param name="name">Name of the property to be set</param>
        /// <param name="value">New value of the property</param>
        public void SetDefault(string name, object value)
        {
            CheckForDisposedObject();

            object property = m_propertyBag.GetProperty(name);
            if (property != null)
            {
                if (property is IStringEnum)
                {
                    if (value is String)
                    {
                        ((IStringEnum)property).Default = (string)value;
                    }
                }
                else
                {
                    if (!m_propertyInitializedFlags[name])
                    {
                        m_propertyBag.SetProperty(name, value);
                        m_propertyInitializedFlags[name] = true;
                    }
                    else
                    {
                        // if the current value is still valid, leave it alone.
                        // if it's out of range some way, assign the default.
                        var objectValue = GetProperty(name);
                        if (!ValidatorAttribute.ValidateProperty(this, name, objectValue))
                        {
                            m_propertyBag.SetProperty(name, value);
                            m_propertyInitializedFlags[name] = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns value of a property
        /// </summary>
        /// <param name="name">Property name</param>
        /// <returns>Value associated with the name</returns>
        public object GetProperty(string name)
        {
            CheckForDisposedObject();

            return m_propertyBag.GetProperty(name);
        }

        /// <summary>
        /// name must not be null; the comparison is exact and case-sensitive.
        /// </summary>
        public bool CheckUserModifiedProperty(string name)
        {
            CheckForDisposedObject();

            return name.Equals(ModifiedPropertyName);
        }

        [Browsable(false)]
        public string UserModifiedProperty
        {
            get
            {
                CheckForDisposedObject();

                return ModifiedPropertyName;
            }
        }

        public void ClearUserModifiedProperty()
        {
            CheckForDisposedObject();

            ModifiedPropertyName = null;
        }

        /// <summary>
        /// Empties the option set of every string enum property; non-enum values are untouched.
        /// </summary>
        public void ClearAllOptionSets()
        {
            CheckForDisposedObject();

            foreach (var nvPair in m_propertyBag.GetAllNameValuePairs())
            {
                var stringEnum = nvPair.Value as IStringEnum;
                if (stringEnum != null)
                {
                    stringEnum.OptionSet.Clear();
                }
            }
        }

        /// <summary>
        /// Marks every property in the bag as not applicable through SetAttribute, so names that
        /// are not MyProperties keys also get change notifications.
        /// </summary>
        public void ClearApplicableAttributes()
        {
            CheckForDisposedObject();

            foreach (var nvPair in m_propertyBag.GetAllNameValuePairs())
            {
                SetAttribute(nvPair.Key, ApplicableAttribute.GetInstance(false));
            }
        }

        /// <summary>
        /// Clears attributes of specified type from all properties
        /// </summary>
        /// <param name="attrType">Attribute type to clear</param>
        public void ClearAttributesOfType(Type attrType)
        {
            CheckForDisposedObject();

            foreach (var nvPair in m_propertyBag.GetAllNameValuePairs())
            {
                DynamicAttributeManager.RemoveAttributeType(nvPair.Key, attrType);
            }
        }

        /// <summary>
        /// Clears all attributes from the preset, returning it to its default state
        /// </summary>
        public void ClearAttributes()
        {
            CheckForDisposedObject();

            m_propertyBag.ResetAttributes();
        }

        /// <summary>
        /// Checks visibility for the specified properties
        /// </summary>
        /// <param name="items">Property names</param>
        /// <returns>True unless one of the properties is marked as not visible.</returns>
        public virtual bool IsVisible(params string[] items)
        {
            CheckForDisposedObject();

            var visibility = true;
            IDisplayVisibleAttribute visibilityAttribute;
            foreach (var propertyName in items)
            {
                visibilityAttribute = (IDisplayVisibleAttribute)GetAttribute(propertyName, typeof(IDisplayVisibleAttribute));
                if (visibilityAttribute != null && !visibilityAttribute.DisplayVisible)
                {
                    visibility = false;
                    break;
                }
            }
            return visibility;
        }

        /// <summary>
        /// Unlike IsVisible, a missing attribute means not applicable, so a property becomes
        /// applicable only once an ApplicableAttribute of true is set. An empty list returns true.
        /// </summary>
        public virtual bool IsApplicable(params string[] items)
        {
            CheckForDisposedObject();

            var applicability = true;
            ApplicableAttribute applicabilityAttribute;
            foreach (var itemName in items)
            {
                applicabilityAttribute = (ApplicableAttribute) GetAttribute(itemName, typeof (ApplicableAttribute));
                if (applicabilityAttribute == null || !applicabilityAttribute.Applicable)
                {
                    applicability = false;
                    break;
                }
            }
            return applicability;
        }

        /// <summary>
        /// Changes applicability for the specified property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="applicable">True if property is applicable</param>
        public void SetApplicable(string propertyName, bool applicable)
        {
            CheckForDisposedObject();

            SetAttribute(propertyName, new ApplicableAttribute(applicable));
        }

        /// <summary>
        /// Configures the property display enabled attribute status based on the property's IStringEnum property's OptionSet count
        /// </summary>
        public void AutoConfigurePropertyDisplayEnabledAttributeStatus()
        {
            CheckForDisposedObject();

            foreach (KeyValuePair<string, object> entry in m_propertyBag.GetAllNameValuePairs())
            {
                AutoConfigurePropertyDisplayEnabledAttributeStatus(entry.Key);
            }
        }

        /// <summary>
        /// Configures the property display enabled attribute status based on the specified property's IStringEnum property's OptionSet count
        /// </summary>
        /// <param name="propertyName">The property name for a property that is an IStringEnum type</param>
        public void AutoConfigurePropertyDisplayEnabledAttributeStatus(string propertyName)
        {
            CheckForDisposedObject();

            if (IsApplicable(propertyName))
            {
                var enumProperty = GetProperty(propertyName) as IStringEnum;
                if (enumProperty != null)
                {
                    if (enumProperty.OptionSet.Count == 1)
                    {
                        SetDisplayEnabled(propertyName, false);
                    }
                    else if (enumProperty.OptionSet.Count > 1)
                    {
                        SetDisplayEnabled(propertyName, true);
                    }
                }
            }
        }

        /// <summary>
        /// Records the first modified property of the cycle and marks the property initialized,
        /// without storing a value, running rules or raising events.
        /// </summary>
        public void PropertyChanged(string name)
        {
            CheckForDisposedObject();

            if (ModifiedPropertyName == null)
            {
                ModifiedPropertyName = name;
            }
            m_propertyInitializedFlags[name] = true;
        }

        /// <summary>
        /// Plain casts: a value of another type throws InvalidCastException, and a null value
        /// throws NullReferenceException when unboxed.
        /// </summary>
        public virtual Int32 GetInt32(string propertyName)
        {
            CheckForDisposedObject();

            return (Int32)m_propertyBag.GetProperty(propertyName);
        }

        public virtual IntegerPropertyValidatorAttribute GetIntegerPropertyValidatorAttribute(string propertyName)
        {
            return (IntegerPropertyValidatorAttribute)GetAttribute(propertyName, typeof(IntegerPropertyValidatorAttribute));
        }

        public virtual bool GetBoolean(String propertyName)
        {
            CheckForDisposedObject();

            return (bool)m_propertyBag.GetProperty(propertyName);
        }

        public virtual Double GetDouble(string propertyName)
        {
            CheckForDisposedObject();

            return (double)m_propertyBag.GetProperty(propertyName);
        }

        public virtual DecimalPropertyValidatorAttribute GetDecimalPropertyValidatorAttribute(string propertyName)
        {
            return (DecimalPropertyValidatorAttribute)GetAttribute(propertyName, typeof(DecimalPropertyValidatorAttribute));
        }

        /// <summary>
        /// Returns a list of property names from the IWaveform.
        /// These entries will have their descriptor objects added to the report list as if they were in the property bag.
        /// </summary>
        public virtual List<string> GetPropertiesNotInPropertyBag()
        {
            return new List<string>();
        }
        /// <summary>
        /// Rows from object properties come first, then each bag category. A category gets a header
        /// row (display name, empty) when it has a display name, then rows for its applicable and
        /// visible properties, then a blank divider row. A category with no shown properties loses
        /// its header again, and one without a display name gets rows but no header.
        /// </summary>
        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            CheckForDisposedObject();

            var results = new List<KeyValuePair<string, string>>();

            // Add any IWaveform properties
            PropertyDescriptor[] descriptors = GetTypeConverterForCurrentType().GetProperties(this).Cast<PropertyDescriptor>().ToArray();
            foreach (var prop in GetPropertiesNotInPropertyBag())
            {
                PropertyDescriptor descriptor = descriptors.First(pd => pd.Name == prop);
                AddPropertiesToReport(results, descriptor);
            }

            // Add any property bag properties
            foreach(string category in this.m_propertyBag.MyProperties.Keys)
            {
                // Even if the category has no visible rows,
                // we want to keep it in the result set so that
                // the category displayname is kept and it can be re-displayed
                // later if a property value changes.
                var displayName = GetDisplayName(category);
                var categoryAdded = false;
                if (displayName != null)
                {
                    results.Add(new KeyValuePair<string, string>(displayName.DisplayName, string.Empty));
                    categoryAdded = true;
                }

                // the nonApplicableCategory will allow us to remove the category from the results
                // if there are no visible rows in this category
                var nonApplicableCategory = true;
                foreach (var entry in m_propertyBag.GetAllNameValuePairsByCategory(category))
                {
                    if (!IsApplicable(entry.Key))
                    {
                        continue;
                    }
                    if (!IsVisible(entry.Key))
                    {
                        continue;
                    }
                    if (nonApplicableCategory)
                    {
                        nonApplicableCategory = false;
                    }

                    var properties = GenerateReportEntriesForProperty(entry.Key, entry.Value);
                    if (properties != null)
                    {
                        results.AddRange(properties);
                    }
                } // foreach nvPair in Category

                // With no rows added since the header, the last row in the list is that header, so
                // RemoveAt drops exactly it.
                if (nonApplicableCategory && results.Count > 0 && categoryAdded != false)
                {
                    // this category has no visible rows and we added a category header to the list, so this
                    // header needs to be removed
                    results.RemoveAt(results.Count - 1);
                }
                else if (!nonApplicableCategory)
                {
                    // this category has visible rows, so add a dividing line after the category contents
                    results.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
                }

            } // foreach category

            return results;
        }

        /// <summary>
        /// Generate the entries that will be added to the report for the given property value.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="propertyValue">value of the property</param>
        protected virtual List<KeyValuePair<string, string>> GenerateReportEntriesForProperty(
            string propertyName, 
            object propertyValue)
        {
            List<KeyValuePair<string, string>> results = new List<KeyValuePair<string, string>>();
            var displayName = GetDisplayName(propertyName);
            var paramDisplayName = displayName == null ? propertyName : displayName.DisplayName;

            if (propertyValue is IStringEnum)
            {
                IStringEnum option = (IStringEnum)propertyValue;
                var displayValue = option.GetResource(option.Value);
                if (displayValue == null)
                {
                    displayValue = option.Value;
                }
                results.Add(new KeyValuePair<string, string>(paramDisplayName, displayValue));
            }
            else if (propertyValue is IReportable)
            {
                IReportable value = (IReportable)propertyValue;
                // for each sub value in the reportable grab the value
                results.AddRange(value.NameValuePairs);

            }
            else if (propertyValue is bool)
            {
                results.Add(new KeyValuePair<string, string>(paramDisplayName, (bool)propertyValue ? "Enabled" : "Disabled"));
            }
            else if (propertyValue != null)
            {
                results.Add(new KeyValuePair<string, string>(paramDisplayName, propertyValue.ToString()));
            }

            return results;
        }
        /// <summary>
        /// The first IReportableAttribute decides, with invisible hiding the row. The label comes
        /// from the "{Name}_Report" resource, else the descriptor's display name, and the value is
        /// converted with the descriptor's converter.
        /// </summary>
        protected void AddPropertiesToReport(List<KeyValuePair<string, string>> rows,
                                             PropertyDescriptor descriptor)
        {
            var browsable = descriptor.IsBrowsable;
            if (browsable)
            {   // to test for browsability, look at the BrowsableAttribute, then the ReportableAttributes
                foreach (Attribute attribute in descriptor.Attributes)
                {
                    if (attribute is IReportableAttribute)
                    {
                        browsable = ((IReportableAttribute)attribute).DisplayMode != DisplayMode.invisible;
                        break;
                    }
                }
                if (browsable)
                {
                    var displayName = ResourceManager.GetString(descriptor.Name + REPORT_NAME_LOOKUP_POSTFIX);
                    if (displayName == null)
                    {
                        displayName = descriptor.DisplayName;
                    }
                    rows.Add(new KeyValuePair<string, string>(displayName, descriptor.Converter.ConvertToString(descriptor.GetValue(this))));
                }
            }
        }

        public virtual String GetString(String propertyName)
        {
            CheckForDisposedObject();

            return (string)m_propertyBag.GetProperty(propertyName);
        }

        public virtual StringPropertyValidatorAttribute GetStringPropertyValidatorAttribute(string propertyName)
        {
            return (StringPropertyValidatorAttribute)GetAttribute(propertyName, typeof(StringPropertyValidatorAttribute));
        }

        public virtual IStringEnum GetStringEnum(string propertyName)
        {
            CheckForDisposedObject();

            return (IStringEnum)m_propertyBag.GetProperty(propertyName);
        }

        public virtual IDataTableProperty GetDataTableProperty(string propertyName)
        {
            CheckForDisposedObject();

            return (IDataTableProperty)m_propertyBag.GetProperty(propertyName);
        }
        
        #endregion

        #region Protected MEthods
        /// <summary>
        /// Installs the rules engine for the sorted group and runs its initialization rules, or
        /// falls back to a fresh default engine when no rule set matches.
        /// </summary>
        private void ExecuteInitializationRules(IEnumerable<IStation> sortedStations)
        {
            CheckForDisposedObject();

            m_executingInitializationRules = true;
            InitializeDisplayData();

            // try to set the rules by the radioid prefix, as this is the detectable type, not the awf name
            RulesEngineManager = GetRulesForStationGroup(sortedStations);
            // A non-null modified name makes SetProperty calls made during these rules keep this
            // name, so they neither record themselves nor take a snapshot; ExecuteRules clears it
            // afterwards.
            ModifiedPropertyName = "RulesEngineManager";

            if (RulesEngineManager != null)
            {
                ExecutingRules = true;
                try
                {
                    RulesEngineManager.ExecuteInitializationRules();
                }
                finally
                {
                    // cleared even if a rule throws, so later rule runs are not skipped
                    ExecutingRules = false;
                }
            }
            else
            {
                RulesEngineManager = new RulesEngineManager(this);
                RulesEngineManager.ExecuteInitializationRules();
            }
            m_executingInitializationRules = false;
        }

        /// <summary>
        /// Display data is applied both to the bag's top-level keys and to every property.
        /// RefreshProperties.All is set so a property grid refreshes the whole object after any
        /// change.
        /// </summary>
        protected override void InitializeDisplayData()
        {
            base.InitializeDisplayData();

            if (m_propertyBag != null)
            {
                foreach (var key in this.m_propertyBag.MyProperties.Keys)
                {
                    SetDisplayData(key);
                }
                foreach (var pair in m_propertyBag.GetAllNameValuePairs())
                {
                    SetDisplayData(pair.Key);

                    SetAttribute(pair.Key, new RefreshPropertiesAttribute(RefreshProperties.All));
                }
            }
        }

        /// <summary>
        /// Reads the "_Name", "_Order" and "_Description" resources for the property; missing
        /// resources, or order -1, leave the attributes unset.
        /// </summary>
        protected virtual void SetDisplayData(string propertyName)
        {
            CheckForDisposedObject();

            var name = GetResourceName(propertyName);
            if (name != null)
            {
                SetAttribute(propertyName, new DisplayNameAttribute(name));
            }

            var order = GetResourceOrder(propertyName);
            if (order != -1)
            {
                SetAttribute(propertyName, new DisplayOrderAttribute(order));
            }

            var description = GetResourceDescription(propertyName);
            if (description != null)
            {
                SetAttribute(propertyName, new DescriptionAttribute(description));
            }
        }

        protected virtual string GetResourceName(string propertyName)
        {
            CheckForDisposedObject();

            return ResourceManager.GetString(GetType().Name + '_' + propertyName + "_Name");
        }

        /// <summary>
        /// A missing resource gives -1, but text that does not parse gives 0, because TryParse
        /// writes 0 on failure.
        /// </summary>
        protected virtual int GetResourceOrder(string propertyName)
        {
            CheckForDisposedObject();

            var result = -1;
            var order = ResourceManager.GetString(GetType().Name + '_' + propertyName + "_Order");
            if (order != null)
            {
                Int32.TryParse(order, out result);
            }
            return result;
        }

        protected virtual string GetResourceDescription(string propertyName)
        {
            CheckForDisposedObject();

            return ResourceManager.GetString(GetType().Name + '_' + propertyName + "_Description");
        }

        /// <summary>
        /// Computed from the associated network on first use; OnStationTypeGroupChanged clears the
        /// cache.
        /// </summary>
        protected virtual string GetStationIDs()
        {
            if (m_cachedStationIDs == null)
            {
                m_cachedStationIDs = GetStationIDs(GetAssociatedNetwork().MemberStations);
            }
            return m_cachedStationIDs;
        }

        /// <summary>
        /// Collects the distinct radio IDs of known station types, sorts them and joins them.
        /// Stations with IDs "BB", "AA", "BB" give "AABB"; unknown types are ignored, and no known
        /// stations give "".
        /// </summary>
        protected virtual string GetStationIDs(IEnumerable<IStation> stations)
        {
            List<string> memberStationIDs = new List<string>();
            string radioTypeID;
            foreach (IStation member in stations)
            {
                if (m_radioTypeMap.ContainsKey(member.GetType()))
                {
                    radioTypeID = m_radioTypeMap[member.GetType()];
                    if (!memberStationIDs.Contains(radioTypeID))
                    {
                        memberStationIDs.Add(radioTypeID);
                    }
                }
            }
            memberStationIDs.Sort();
            return String.Join(String.Empty, memberStationIDs.ToArray());
        }

        /// <summary>
        /// Requires an exact key match, so with no known stations it looks up "" and usually
        /// returns null.
        /// </summary>
        protected IRulesEngineManager GetRulesForStationGroup(IEnumerable<IStation> stations)
        {
            CheckForDisposedObject();

            RulesEngineManager rulesEngineManager = null;
            var stationIDs = GetStationIDs(stations);
            if (m_ruleNameToRulesMap.ContainsKey(stationIDs))
            {
                rulesEngineManager = m_ruleNameToRulesMap[stationIDs];
            }

            return rulesEngineManager;
        }

        /// <summary>
        /// Returns the specific rules engine manager for the set of plugins
        /// </summary>
        /// <param name="station">The station whose plugin specific rules for the preset you want</param>
        public IRulesEngineManager GetRulesForStation(IStation station)
        {
            CheckForDisposedObject();

            var stations = new List<IStation>();
            stations.Add(station);
            return GetRulesForStationGroup(stations);
        }

        /// <summary>
        /// Both caches are cleared before filling, so properties added after the snapshot read as
        /// not shown before the rules.
        /// </summary>
        private void CacheApplicableAttributes()
        {
            CheckForDisposedObject();

            m_applicableCache.Clear();
            m_visibleCache.Clear();
            foreach (var nvPair in m_propertyBag.GetAllNameValuePairs())
            {
                m_applicableCache.Add(nvPair.Key, IsPropertyApplicable(nvPair.Key));
                m_visibleCache.Add(nvPair.Key, IsVisible(nvPair.Key));
            }
        }

        /// <summary>
        /// Uses the IApplicableAttribute interface, unlike IsApplicable, which looks up the
        /// concrete ApplicableAttribute type; a missing attribute means not applicable.
        /// </summary>
        private bool IsPropertyApplicable(String propertyName)
        {
            CheckForDisposedObject();

            var attr = (IApplicableAttribute)this.GetAttribute(propertyName, typeof(IApplicableAttribute));
            return attr != null && attr.Applicable;
        }

        /// <summary>
        /// A property missing from the snapshot reads as not applicable before the rules, so in
        /// ExecuteRules it appears as newly shown.
        /// </summary>
        private bool IsPropertyApplicableCache(String propertyName)
        {
            CheckForDisposedObject();

            var result = false;
            if (m_applicableCache.ContainsKey(propertyName))
            {
                result = m_applicableCache[propertyName];
            }
            return result;
        }

        protected virtual bool IsVisibleCache(String propertyName)
        {
            CheckForDisposedObject();

            var result = false;
            if (m_visibleCache.ContainsKey(propertyName))
            {
                result = m_visibleCache[propertyName];
            }
            return result;
        }

        /// <summary>
        /// Compares string enums by their Value and lists element by element, recursively. Lists
        /// [1,2] and [1,2] are equal even as different instances, while [1,2] and [2,1] are not.
        /// Everything else falls back to Equals.
        /// </summary>
        private bool ObjectEquals(object o1, object o2)
        {
            var result = false;
            if (o1 == null && o2 == null)
            {
                result = true;
            }
            else if (o1 == null && o2 != null || o1 != null && o2 == null)
            {
                result = false;
            }
            else if (o1 is IStringEnum && o2 is IStringEnum)
            {
                result = ((IStringEnum)o1).Value.Equals(((IStringEnum)o2).Value);
            }
            else if (o1 is IList && o2 is IList)
            {
                IList list1 = (IList)o1;
                IList list2 = (IList)o2;
                if (list1.Count != list2.Count)
                {
                    result = false;
                }
                else
                {
                    result = true;
                    for (var i = 0; i < list1.Count; i++)
                    {
                        if (!ObjectEquals(list1[i], list2[i]))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                result = o1.Equals(o2);
            }
            return result;
        }

        /// <summary>
        /// Each plugin is stored under its type name, made unique through
        /// GenerateUniquePropertyName, and under its category when it has one.
        /// </summary>
        private void AddFeaturesToPropertyBag(IEnumerable<IPlugin> features)
        {
            CheckForDisposedObject();

            string pluginTypeName;
            string uniquePropertyName;
            string category;

            foreach (IPlugin plugin in features)
            {
                pluginTypeName = plugin.GetType().Name;
                uniquePropertyName = GenerateUniquePropertyName(pluginTypeName);
                category = GetPluginCategory(plugin);
                if (category == null)
                {
                    m_propertyBag.AddProperty(uniquePropertyName, plugin);
                }
                else
                {
                    m_propertyBag.AddProperty(uniquePropertyName, plugin, category);
                }
            }
        }

        /// <summary>
        /// The bag entry is found by reference rather than by name, because the stored name may
        /// carry a numeric suffix; plugins not found are skipped.
        /// </summary>
        private void RemoveOldFeaturesFromPropertyBag(IEnumerable<IPlugin> features)
        {
            CheckForDisposedObject();

            string pluginTypeName;
            string uniquePropertyName;
            foreach (var plugin in features)
            {
                pluginTypeName = plugin.GetType().Name;

                uniquePropertyName = null;
                foreach (var pair in m_propertyBag.GetAllNameValuePairs())
                {
                    if (ReferenceEquals(pair.Value, plugin))
                    {
                        uniquePropertyName = pair.Key;
                        break;
                    }
                }
                if (uniquePropertyName != null)
                {
                    m_propertyBag.RemoveDeprecatedProperty(uniquePropertyName);
                }
            }
        }
        #endregion

        #region ISerializable
        /// <summary>
        /// A missing version reads as -1. Version 4 stores the station type group as type names,
        /// which OnDeserializationComplete rebinds. Version 3 stores it as a List&lt;Type&gt; under
        /// the same key, and versions 1 and 2 use older numeric keys. -1 builds a fresh instance
        /// like the default constructor, and any other version throws. In every accepted layout the
        /// rule and radio maps start empty and are refilled by LoadParamsAndRules.
        /// </summary>
        protected AbstractWaveformManager(SerializationInfo info, StreamingContext context): base(info, context)
        {
            int version = -1;
            try
            {
                version = info.GetValueManaged<Int32>(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException ex)
            {
                Trace.WriteLine(ex.Message);
            }

            // The current layout is also used when SerializationHelper reports version 4 as
            // supported for this type name.
            if (version == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_propertyBag = info.GetValueManaged<IDynamicPropertyBag>(AbstractWaveformManager.f.PropertyBag);
                m_propertyInitializedFlags = info.GetValueManaged<Dictionary<string, bool>>(AbstractWaveformManager.f.PropertyInitializationFlags);
                m_stationTypesAssembyTypeNames = info.GetValueManaged<Dictionary<string, string>>(AbstractWaveformManager.f.StationTypeGroup);
                m_stationTypeGroup = new List<Type>();
                // A new global configuration manager is created here instead of reading the one
                // GetObjectData writes under GlobalConfig.
                InitializeGlobalConfig();

                ModifiedPropertyName = null;
                m_ruleNameToRulesMap = new Dictionary<string, RulesEngineManager>();
                m_radioTypeMap = new Dictionary<Type, string>();
            }
            else if(version == 3 || Utility.SerializationHelper.IsVersionSupported(info, TYPE_NAME, 3))
            {
                m_propertyBag = info.GetValueManaged<IDynamicPropertyBag>(AbstractWaveformManager.f.PropertyBag);
                m_propertyInitializedFlags = info.GetValueManaged<Dictionary<string, bool>>(AbstractWaveformManager.f.PropertyInitializationFlags);
                m_stationTypeGroup = info.GetValueManaged<List<Type>>(AbstractWaveformManager.f.StationTypeGroup);
                InitializeGlobalConfig();

                ModifiedPropertyName = null;
                m_ruleNameToRulesMap = new Dictionary<string, RulesEngineManager>();
                m_radioTypeMap = new Dictionary<Type, string>();
            }
            else if (version == 2)
            {
                Dictionary<string, string> m_stationTypesAssembyTypeNames = info.GetValueManaged<Dictionary<string, string>>("3");
                Dictionary<string, List<Type>> m_radioTypeMap_savedData = info.GetValueManaged<Dictionary<string, List<Type>>>("5");
                m_propertyBag = info.GetValueManaged<IDynamicPropertyBag>("6"); var m_luggable = info.GetValueManaged<bool>("7");
                ModifiedPropertyName = null; var m_propertiesBeforeRules = info.GetValueManaged<Dictionary<string, object>>("9");
                m_propertyInitializedFlags = info.GetValueManaged<Dictionary<string, bool>>("10"); var m_atdSpecificTypeMapByPropertyName = info.GetValueManaged<Dictionary<string, Type>>("11");
                m_stationTypeGroup = info.GetValueManaged<List<Type>>(AbstractWaveformManager.f.StationTypeGroup);
                InitializeGlobalConfig();
                m_ruleNameToRulesMap = new Dictionary<string, RulesEngineManager>();
                m_radioTypeMap = new Dictionary<Type, string>();
            }
            else if (version == 1)
            {
                Dictionary<string, string> m_stationTypesAssembyTypeNames = info.GetValueManaged<Dictionary<string, string>>("3");
                Dictionary<string, List<Type>> m_radioTypeMap_savedData = info.GetValueManaged<Dictionary<string, List<Type>>>("5");
                m_propertyBag = info.GetValueManaged<IDynamicPropertyBag>("6");
                var m_luggable = info.GetValueManaged<bool>("7");
                ModifiedPropertyName = null;
                var m_propertiesBeforeRules = info.GetValueManaged<Dictionary<string, object>>("9");
                m_propertyInitializedFlags = info.GetValueManaged<Dictionary<string, bool>>("10");
                var m_atdSpecificTypeMapByPropertyName = info.GetValueManaged<Dictionary<string, Type>>("11");
                m_stationTypeGroup = info.GetValueManaged<List<Type>>(AbstractWaveformManager.f.StationTypeGroup);
                InitializeGlobalConfig();
                m_ruleNameToRulesMap = new Dictionary<string, RulesEngineManager>();
                m_radioTypeMap = new Dictionary<Type, string>();
            }
            else if (version == -1)
            {
                m_propertyBag = new DynamicPropertyBag(this);
                m_propertyBag.AddProperty(PRESET_TYPE_PROPERTY_NAME, String.Empty);
                SetConfigurationObjectType(typeof(AbstractWaveformManagerConfigOption));

                m_stationTypeGroup = new List<Type>();
                InitializeGlobalConfig();
                Initialize();
            }
            else
            {
                throw new UnsupportedObjectVersionException(this.GetType(), version);
            }
        }

        /// <summary>
        /// Writes the version, bag, initialized flags and global configuration, then the station
        /// type group as names. Two types from one assembly are saved as one entry whose value is
        /// "Ns.TypeA;Ns.TypeB".
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValueManaged(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            info.AddValueManaged(AbstractWaveformManager.f.PropertyBag, m_propertyBag);
            info.AddValueManaged(AbstractWaveformManager.f.PropertyInitializationFlags, m_propertyInitializedFlags);
            info.AddValueManaged(AbstractWaveformManager.f.GlobalConfig, m_globalConfigurationManager);

            // Types are saved as names so that they can be bound back even if assemblies were
            // loaded differently. The dictionary is keyed by assembly name; the names of the types
            // of one assembly are joined by ';'.
            m_stationTypesAssembyTypeNames = new Dictionary<string, string>();
            string assemblyName;
            string typeName;
            foreach (var stationType in m_stationTypeGroup)
            {
                assemblyName = stationType.Assembly.GetName().FullName;
                typeName = stationType.FullName;
                if (m_stationTypesAssembyTypeNames.ContainsKey(assemblyName))
                {
                    typeName = m_stationTypesAssembyTypeNames[assemblyName] + ";" + typeName;
                }
                m_stationTypesAssembyTypeNames[assemblyName] = typeName;
            }
            info.AddValueManaged(AbstractWaveformManager.f.StationTypeGroup, m_stationTypesAssembyTypeNames);
        }

        #region Deserialization events

        // when ALGO unpacks radios, it will not pass in the network until later; on the network interface we can see 
        // if this is waiting for the network or not
        protected override bool ExecuteRulesOnDeserialization
        {
            get
            {
                CheckForDisposedObject();

                return m_associatedNetwork == null;
            }
        }
        /// <summary>
        /// Finishes the bag's own deserialization first. Any feature whose category on this system
        /// differs from the one stored in the bag is then moved to its current category under the
        /// same property name.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            base.OnObjectDeserializationComplete();

            // property bag deserialization complete
            var callback = m_propertyBag as IDeserializationCallback;
            if (callback != null)
            {
                callback.OnDeserialization(null);
            }

            // if the plugin is in a different category on this system than the one it was imported with, the property bag is updated
            var featuresInPropertyBag = Features.Where(plugin => plugin is IWaveformFeature).Select(plugin => plugin as IWaveformFeature);
            string propertyName;
            string categoryName;
            foreach (var plugin in featuresInPropertyBag)
            {
                if (GetInfoFromPropertyBag(plugin, this.PropertyBag, out propertyName, out categoryName))
                {
                    var category = GetPluginCategory(plugin);
                    if (category != null && category != categoryName)
                    {
                        this.PropertyBag.RemoveDeprecatedProperty(propertyName);
                        this.PropertyBag.AddProperty(propertyName, plugin, category);
                    }
                }
            }
        }

        /// <summary>
        /// Searches each category bag for the plugin by reference and recurses into nested bags,
        /// returning the property name and the category where it was found.
        /// </summary>
        protected virtual bool GetInfoFromPropertyBag(IPlugin plugin, IDynamicPropertyBag bag, out string propertyName, out string categoryName)
        {
            propertyName = null;
            categoryName = null;
            var found = false;
            IDynamicPropertyBag property;
            foreach (var category in bag.MyProperties.Keys)
            {
                property = bag.MyProperties[category] as IDynamicPropertyBag;
                if (property != null)
                {
                    foreach (var key in property.MyProperties.Keys)
                    {
                        if (ReferenceEquals(property.MyProperties[key], plugin))
                        {
                            propertyName = key;
                            categoryName = category;
                            found = true;
                            break;
                        }
                        if (property.MyProperties[key] is IDynamicPropertyBag)
                        {
                            found = GetInfoFromPropertyBag(plugin, property.MyProperties[key] as IDynamicPropertyBag, out propertyName, out categoryName);
                            if (found && propertyName != null) break;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// The type saved by assembly and type name: loaded directly, else as the plugin's binders
        /// name it; null when none knows it.
        /// </summary>
        protected Type AttemptToBind(string assemblyName, string typeName)
        {
            return Type.GetType(typeName + ", " + assemblyName) ?? BindToType(assemblyName, typeName) ?? RebindToType(assemblyName, typeName);
        }

        /// <summary>
        /// Runs once. It connects the bag and its category bags to this display manager and loads
        /// params and rules, which adds missing properties and keeps restored values. It then
        /// rewires string enums and features, rebinds the saved station types, runs the base
        /// completion, initializes the global configuration, and finally re-runs the rules when a
        /// network is attached.
        /// </summary>
        public override void OnDeserializationComplete()
        {
            if (!m_isDeserializationComplete)
            {
                m_isDeserializationComplete = true;
                m_propertyBag.PropertyDisplayManager = this;
                LoadParamsAndRules(m_workingDirectory);

                foreach (var pair in m_propertyBag.MyProperties.Values)
                {
                    if (pair is IDynamicPropertyBag)
                    {
                        ((IDynamicPropertyBag)pair).PropertyDisplayManager = this;
                    }
                }

                foreach (var pair in m_propertyBag.GetAllNameValuePairs())
                {
                    if (pair.Value is IStringEnum)
                    {
                        ((IStringEnum)pair.Value).ResourceMgr = this.ResourceManager;
                    }
                    else if (pair.Value is IWaveformFeature)
                    {
                        var waveformFeature = (IWaveformFeature)pair.Value;
                        waveformFeature.ExtendedWaveform = this;
                    }
                }

                foreach (var pair in m_stationTypesAssembyTypeNames)
                {
                    var assemblyName = pair.Key;
                    // Each name is bound through AttemptToBind and added as is, so a type no
                    // binder knows adds a null entry to the group.
                    foreach (var typeName in pair.Value.Split(';'))
                    {
                        var type = AttemptToBind(assemblyName, typeName);
                        m_stationTypeGroup.Add(type);
                    }
                }
                base.OnDeserializationComplete();
                this.m_globalConfigurationManager.InitializePlugin();

                // system could be deserializing from a saved case output file so we need to
                // synch up the station type group so it matches the stations on the network
                if (m_associatedNetwork != null)
                {
                    var m_rollbackCheckHold = m_rollbackCheck;

                    // don't do a rollback check here. This is done in HandleStationAdded(...)
                    m_rollbackCheck = false;

                    OnStationTypeGroupChanged();

                    // restore rollbackcheck to its original value in case the network is deserializing at a later time
                    m_rollbackCheck = m_rollbackCheckHold;
                }
            }
        }
        #endregion

        #region Feature Management
        /// <summary>
        /// The feature is added to the base first, then shown in the bag under a unique name.
        /// </summary>
        public override void AddFeature(IPlugin feature)
        {
            base.AddFeature(feature);
            AddFeaturesToPropertyBag(new IPlugin[] { feature });
        }

        /// <summary>
        /// The base removal runs first, then the bag entry holding that same instance is removed.
        /// </summary>
        protected override void RemoveFeature(IPlugin feature)
        {
            base.RemoveFeature(feature);
            RemoveOldFeaturesFromPropertyBag(new IPlugin[] { feature });
        }
        #endregion

        #region INetwork members

        /// <summary>
        /// Passes the new platform services to every feature stored in the bag and to the global
        /// configuration manager.
        /// </summary>
        protected override void OnPlatformServicesChanged()
        {
            base.OnPlatformServicesChanged();

            foreach (var plugin in m_propertyBag.GetAllNameValuePairs())
            {
                if (plugin.Value is IWaveformFeature)
                {
                    var pluginImageCache = (IWaveformFeature)plugin.Value;
                    pluginImageCache.PlatformServices = m_platformServiceResolver;
                }
            }
            m_globalConfigurationManager.PlatformServices = PlatformServices;
        }

        #endregion

        #region Exportable To XML Members
        /// <summary>
        /// Writes a "Preset" element with a PresetType attribute, then one entry per applicable
        /// property. Exportable values write themselves into the preset element; other values
        /// become a child element named after the property key, so keys must be valid XML names.
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            CheckForDisposedObject();

            XmlElement presetElement = parentNode.OwnerDocument.CreateElement("Preset");
            parentNode.AppendChild(presetElement);

            // write out preset type and station types
            XmlAttribute presetTypeAttributeNode = parentNode.OwnerDocument.CreateAttribute(PRESET_TYPE_PROPERTY_NAME);
            presetTypeAttributeNode.Value = GetPropertyValue(PRESET_TYPE_PROPERTY_NAME);
            presetElement.Attributes.Append(presetTypeAttributeNode);
            
            // write out properties
            XmlElement propertyElement;
            foreach (var nvPair in m_propertyBag.GetAllNameValuePairs())
            {
                if (!IsApplicable(nvPair.Key))
                {
                    continue;
                }

                if (nvPair.Value is IExportableToXml)
                {
                    ((IExportableToXml)nvPair.Value).ToXml(presetElement);
                }
                else
                {
                    propertyElement = parentNode.OwnerDocument.CreateElement(nvPair.Key);
                    propertyElement.InnerText = GeneratePropertyXmlValue(nvPair.Key, nvPair.Value);
                    presetElement.AppendChild(propertyElement);
                }
            }

        }

        /// <summary>
        /// Converts through CultureHelper; a null value becomes an empty string.
        /// </summary>
        protected virtual string GeneratePropertyXmlValue(string propertyName, object propertyValue)
        {
            CheckForDisposedObject();

            var result = String.Empty;
            if (propertyValue != null)
            {
                result = CultureHelper.ToString(propertyValue);
            }
            return result;
        }
        #endregion

        #region IDisplayString Provider Members

        /// <summary>
        /// Lookup order: "{StationIDs}_{property}_{value}", for example "AABB_Mode_Fast", then
        /// "{property}_{value}", then each feature that provides display strings. The first
        /// non-null answer wins, and null means none was found.
        /// </summary>
        public virtual string GetDisplayString(string propertyName, string propertyValue)
        {
            CheckForDisposedObject();

            // see if there's a station type specific result
            var result = ResourceManager.GetString(string.Format("{0}_{1}_{2}", GetStationIDs(), propertyName, propertyValue));
            if (result == null)
            {
                // see if there's a global result for this preset
                result = ResourceManager.GetString(string.Format("{0}_{1}", propertyName, propertyValue));
            }
            if (result == null)
            {
                IDisplayStringProvider dsp;
                foreach (IPlugin plugin in Features)
                {
                    // if a preset attribute declares only a subset of values that this plugin recognizes, return the plugin value
                    dsp = plugin as IDisplayStringProvider;
                    if (dsp != null)
                    {
                        result = dsp.GetDisplayString(propertyName, propertyValue);
                        if (result != null)
                        {
                            break;
                        }
                    }

                } // foreach plugin
            }
            return result;
        }
        #endregion

        #endregion

    }
}
