/*
 * Loads a settings file once, through a lazily created singleton, and keeps in-memory caches of
 * credentials, boolean preferences, module descriptions and the active module chosen for each
 * application type. Changes are written back through the Configuration object. The private
 * constructor fills these caches in a fixed order: credentials, preferences, type-name conversion
 * maps, modules, active module names, then plugins. The order matters because each step looks up
 * maps built before it. Modules of PLUGIN type are loaded by reflection, and the first plugin
 * instance created is reused by every later call to GetPluginFromPath. The preference, module and
 * active-module setters raise PreferencesModified after writing; the credential setters raise no
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Configuration
{

    public class ConfigurationManager
    {
        /// <summary>
        /// Application file names that make the constructor move a module's ApplicationPath under
        /// the Program Files (x86) directory.
        /// </summary>
        private const string SOLBENIA_APP = "GarleNexDT.dll";
        private const string TACIP_APP = "RF-6705.exe";

        #region fields

        public static readonly string DisabledPortName = "*Disabled*";
        public static readonly string DisabledModuleName = "*Disabled*";

        /// <summary>
        /// Node paths are built by concatenation, e.g. ConfigCredentialKeyPath + "TACIP" +
        /// ConfigUsernameNode gives "Credentials/Credential:key:TACIP/Username".
        /// </summary>
        public static readonly string ConfigCredentialKeyPath = "Credentials/Credential:key:";
        public static readonly string ConfigPrefParameterNamePath = "Preferences/Parameter:name:";
        public static readonly string ConfigModuleNamePath = "Modules/Module:name:";
        public static readonly string ConfigModuleActiveTypePath = "Modules/Active:AppType:";

        public static readonly string ConfigUsernameNode = "/Username";
        public static readonly string ConfigPasswordNode = "/Password";
        public static readonly string ConfigHashtypeNode = "/HashType";

        public static readonly string ConfigApplicationPathNode = "/ApplicationPath";
        public static readonly string ConfigIconPathNode = "/IconPath";
        public static readonly string ConfigCommandLineNode = "/CommandLine";
        public static readonly string ConfigDisplayNameNode = "/DisplayedName";
        public static readonly string ConfigPreferencesNode = "/Preferences";
        public static readonly string ConfigTypeNode = "/Type";
        public static readonly string ConfigApplicationTypeNode = "/AppType";

        /// <summary>
        /// Default and fallback name for an application type's active module; it matches no loaded
        /// module unless one is actually named "None".
        /// </summary>
        public static readonly string ConfigNoneString = "None";
        public static readonly string ConfigAutoFillString = "AutoFill";
        public static readonly string ConfigAutoUpdateString = "AutoUpdate";
        public static readonly string ConfigDownloadFillString = "DownloadFill";
        public static readonly string ConfigDownloadKeyfileString = "DownloadKeyFile";
        public static readonly string ConfigUpdateCallsignString = "UpdateCallSign";
        public static readonly string ConfigUpdateStationTypeString = "UpdateStationType";
        public static readonly string ConfigUseLastKEKString = "UseLastKek";
        public static readonly string ConfigNoFWVersionCheck = "NoFWVersionCheck";

        /// <summary>
        /// Configuration XML file node name strings
        /// these strings must match config XML file node names
        /// </summary>
        public static readonly string ConfigCredentialsString = "Credentials";
        /// <summary>
        /// These three strings are passed together to GetConfigItems to list every credential key
        /// or module name in the file.
        /// </summary>
        public static readonly string ConfigCredentialString = "Credential";
        public static readonly string ConfigKeyString = "key";
        public static readonly string ConfigModulesString = "Modules";
        public static readonly string ConfigModuleString = "Module";
        public static readonly string ConfigNameString = "name";

        /// <summary>
        /// Created once under instanceLock by GetInstance.
        /// </summary>
        private static ConfigurationManager theManager = null;
        /// <summary>
        /// Static cache of the first plugin created by GetPluginFromPath; later calls return this
        /// same object whatever path they are given.
        /// </summary>
        private static ISusSAPlugIn solbenia = null;
        private static object instanceLock = new object();
        private Configuration config;
        #endregion fields

        #region Events
        public event EventHandler<PreferencesModifiedEventArgs> PreferencesModified;
        #endregion

        /// <summary>
        /// The constructor runs inside the lock, so the first caller pays for reading the file and
        /// loading plugins, and concurrent first callers still share one instance.
        /// </summary>
        public static ConfigurationManager GetInstance()
        {
            lock (instanceLock)
            {
                if (theManager == null)
                {
                    theManager = new ConfigurationManager();
                }
            }
            return theManager;
        }

        #region public methods
        /// <summary>
        /// Determines if manager has a key for the specified credential
        /// </summary>
        /// <param name="key">string name of the credential key eg "TACIP"</param>
        /// <returns></returns>
        public bool HasKey(string key)
        {
            // Checks only the cache, so a key removed by ClearCredential reports false even though
            // its username and hash type nodes are still in the file.
            return credentials.ContainsKey(key);
        }

        /// <summary>
        /// Gets the specified credential if it exists
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Credential GetCredential(string key)
        {
            // Returns null for an unknown key rather than throwing.
            Credential cred = null;

            if (credentials.ContainsKey(key))
            {
                cred = credentials[key];
            }

            return cred;
        }

        /// <summary>
        /// Gets the list of keys present in the credentials section
        /// </summary>
        /// <returns></returns>
        public List<string> GetKeys()
        {
            // Returns a copy, so callers may change the list without touching the cache.
            List<string> listKeys = new List<string>();
            foreach (string key in credentials.Keys)
            {
                listKeys.Add(key);
            }

            return listKeys;
        }

        /// <summary>
        /// Replaces the whole cached entry and writes all three nodes; SavePassword writes only the
        /// password node.
        /// </summary>
        public void SaveCredential(string key, Credential cred)
        {
            //save in the cached copy
            credentials[key] = cred;
            
            //save in the saved configuration
            config.SetConfigItemString(ConfigCredentialKeyPath + key + ConfigUsernameNode, cred.Username);
            config.SetConfigItemString(ConfigCredentialKeyPath + key + ConfigPasswordNode, cred.Password);
            config.SetConfigItemString(ConfigCredentialKeyPath + key + ConfigHashtypeNode, cred.HashType);
        }

        /// <summary>
        /// Only the password node is written, but the cache takes the whole Credential, so the
        /// cached username and hash type can differ from the file until the next start.
        /// </summary>
        public void SavePassword(string key, Credential cred)
        {
            //save in the cached copy
            credentials[key] = cred;

            //save in the saved configuration
            config.SetConfigItemString(ConfigCredentialKeyPath + key + ConfigPasswordNode, cred.Password);
        }

        public void ClearCredential(string key)
        {
            // The username and hash type nodes stay in the file and only the password is blanked,
            // so on the next start the key is loaded again with an empty password.
            credentials.Remove(key);
            config.SetConfigItemString(ConfigCredentialKeyPath + key + ConfigPasswordNode, string.Empty);
        }

        public List<UserPreferences> GetPreferences()
        {
            // Holds the eight preferences loaded by the constructor, plus any that
            // GetPreferenceBool or SetPreferenceBool have touched since.
            return new List<UserPreferences>(dictPrefToBool.Keys);
        }

        public string GetPreferenceString(UserPreferences p, string defaultVal)
        {
            // String preferences are not cached; each call reads the Configuration object.
            return config.GetConfigItemString(ConfigPrefParameterNamePath + PreferenceToString(p), defaultVal);
        }

        public void SetPreferenceString(UserPreferences p, string val)
        {
            config.SetConfigItemString(ConfigPrefParameterNamePath + PreferenceToString(p), val);
            // Listeners receive COMPORT for every string preference change, whichever preference
            // was set.
            FirePreferencesModifiedEvent(PreferenceTypes.COMPORT);
        }

        /// <summary>
        /// An unmapped preference is read from the file the first time it is asked for, so a value
        /// that SetPreferenceBool saved in an earlier session is kept; a missing one is false.
        /// </summary>
        public bool GetPreferenceBool(UserPreferences p)
        {
            bool val = false;
            if (dictPrefToBool.ContainsKey(p))
            {
                val = dictPrefToBool[p];
            }
            else
            {
                val = config.GetConfigItemBool(ConfigPrefParameterNamePath + PreferenceToString(p), false);
                // Caches the value so later calls skip the file read.
                dictPrefToBool[p] = val;
            }
            
            return val;
        }

        public void SetPreferenceBool(UserPreferences p, bool val)
        {
            // Only this preference is changed; the UPDATESTATIONTYPE/UPDATECALLSIGN pairing
            // applies only when the constructor loads the file.
            dictPrefToBool[p] = val;
            config.SetConfigItemBool(ConfigPrefParameterNamePath + PreferenceToString(p), val);
            FirePreferencesModifiedEvent(PreferenceTypes.USERPREFERENCE);
        }

        public ModuleInfo GetModuleInfo(string modName)
        {
            ModuleInfo mi = null;

            if (modInfos.ContainsKey(modName))
            {
                mi = modInfos[modName];
            }

            return mi;
        }

        /// <summary>
        /// Overwrites any module with the same ModuleName. The plugin loaded for an application
        /// type is not reloaded here, even if this module is active.
        /// </summary>
        public void SaveModuleInfo(ModuleInfo mi)
        {
            string name = mi.ModuleName;

            //save in the cached copy
            modInfos[name] = mi;

            //save to the Config Xml file
            string path = ConfigModuleNamePath + name;
            config.SetConfigItemString(path + ConfigApplicationPathNode, mi.ApplicationPath);
            config.SetConfigItemString(path + ConfigIconPathNode, mi.IconPath);
            config.SetConfigItemString(path + ConfigCommandLineNode, mi.CommandLine);
            config.SetConfigItemString(path + ConfigDisplayNameNode, mi.DisplayedName);
            config.SetConfigItemString(path + ConfigPreferencesNode, mi.Preferences);
            // An unmapped type would be written as an empty string, which ModTypeFromAscii reads
            // back as INTERNAL.
            config.SetConfigItemString(path + ConfigTypeNode, ModTypeToAscii(mi.ModType));
            config.SetConfigItemString(path + ConfigApplicationTypeNode, AppTypeToAscii(mi.AppType));

            FirePreferencesModifiedEvent(PreferenceTypes.MODULEPREFERENCE);
        }

        public List<string> GetModuleNames()
        {
            List<string> moduleNames = new List<string>();

            foreach (string modName in modInfos.Keys)
            {
                moduleNames.Add(modName);
            }

            return moduleNames;
        }

        public List<ModuleInfo> GetModuleInfos()
        {
            List<ModuleInfo> moduleInfos = new List<ModuleInfo>();

            foreach (ModuleInfo mi in modInfos.Values)
            {
                moduleInfos.Add(mi);
            }

            return moduleInfos;
        }

        public ModuleInfo GetActiveModule(ApplicationType at)
        {
            // If the active name is "None", or empty for an unknown type, GetModuleInfo finds no
            // module and this returns null.
            return GetModuleInfo(GetActiveModuleName(at));
        }

        public string GetActiveModuleName(ApplicationType at)
        {
            // After construction every type in dictAppTypeToAscii has an entry, so an empty result
            // means the type is outside that map.
            string moduleName = string.Empty;

            if (dictActiveModFromAppType.ContainsKey(at))
            {
                moduleName = dictActiveModFromAppType[at];
            }
            return moduleName;
        }

        /// <summary>
        /// The file and plugin are only updated when the type has no entry or names a different
        /// module; the pushed preferences and the event happen on every call.
        /// </summary>
        public void SetActiveModule(ApplicationType at, string s)
        {
            // True when the type has no entry yet or names a different module; a repeated call
            // with the same name skips the file write and the plugin reload.
            bool bUpdateConfigFile = !dictActiveModFromAppType.ContainsKey(at) || dictActiveModFromAppType[at] != s;

            //save ActiveModule in the configuration manager
            if (bUpdateConfigFile)
            {
                dictActiveModFromAppType[at] = s;
                config.SetConfigItemString(ConfigModuleActiveTypePath + AppTypeToAscii(at), s);
                // Must follow the dictionary update, because LoadActiveModule finds the module
                // through GetActiveModule.
                LoadActiveModule(at);
            }

            //push the module preferences (not changeable per <state,module>, just set without Inform function call
            ISusSAPlugIn plugin = GetPlugin(at);
            // A name that is not a loaded module is still stored and written above; only the
            // preference push is skipped.
            ModuleInfo mi = GetModuleInfo(s);
            if (plugin != null && mi != null)
            {
                plugin.PreferenceData = mi.Preferences;
            }
            FirePreferencesModifiedEvent(PreferenceTypes.ACTIVEMODULE);
        }

        public List<ApplicationType> GetAppTypes()
        {
            List<ApplicationType> appTypes = new List<ApplicationType>();

            // Lists the three types registered in the constructor: KEYTOOLS, REMOTEACCESS and
            // INTERNAL.
            foreach (ApplicationType at in dictAppTypeToAscii.Keys)
            {
                appTypes.Add(at);
            }
            return appTypes;
        }

        public ISusSAPlugIn GetPlugin(ApplicationType at)
        {
            ISusSAPlugIn plugin = null;
            if (dictPluginFromAppType.ContainsKey(at))
            {
                plugin = dictPluginFromAppType[at];
            }

            return plugin;

        }

        /// <summary>
        /// Static, and it shares the solbenia instance, so results do not depend on which
        /// ConfigurationManager asks.
        /// </summary>
        public static ISusSAPlugIn GetPluginFromPath(string appPath)
        {
            ISusSAPlugIn plugin = null;

            try
            {
                // A relative name such as "x.dll" becomes ApplicationHelper.ApplicationPath
                // followed by a separator and "x.dll".
                if (!Path.IsPathRooted(appPath))
                {
                    //Not full path so prepend app path.
                    appPath = ApplicationHelper.ApplicationPath + Path.DirectorySeparatorChar + appPath;
                }

                Assembly assemb;
                try
                {
                    // If the file is not found, the fallback retries with the same file name in
                    // the directory of the executing assembly.
                    assemb = Assembly.LoadFrom(appPath);
                }
                catch (FileNotFoundException)
                {
                    //Failed, try to get app path from executing assembly code base.
                    string executingPath = Assembly.GetExecutingAssembly().GetName().CodeBase;
                    if (executingPath.IndexOf("file:///") == 0)
                    {
                        //Remove protocol to get absolute path
                        executingPath = executingPath.Remove(0, 8);
                    }

                    executingPath = Path.GetDirectoryName(executingPath);
                    executingPath += Path.DirectorySeparatorChar + Path.GetFileName(appPath);
                    assemb = Assembly.LoadFrom(executingPath);
                }

                // Stops at the first type that directly lists ISusSAPlugIn among its interfaces;
                // an assembly without such a type gives null.
                foreach (Type at in assemb.GetTypes())
                {
                    foreach (Type interfaceType in at.GetInterfaces())
                    {
                        if (interfaceType == typeof(ISusSAPlugIn))
                        {
                            //if the instance of this plugin has not been created create it before returning
                            if (solbenia == null)
                            {
                                plugin = (ISusSAPlugIn)Activator.CreateInstance(at);
                                solbenia = plugin;
                            }
                            else
                            {
                                //return the module singleton
                                plugin = solbenia;
                            }
                            // Leaves only the interface loop; the check below leaves the type
                            // loop.
                            break;
                        }
                    }

                    //if we found a plugin break out    
                    if (plugin != null)
                        break;
                }
            }
            catch (Exception)
            {
            }

            return plugin;
        }

        public void FirePreferencesModifiedEvent()
        {
            // Public form for callers that changed several settings; listeners receive MULTIPLE.
            FirePreferencesModifiedEvent(PreferenceTypes.MULTIPLE);
        }
        
        
        /// <summary>
        /// call when closing to perform shutdown on objects cached in the ConfigurationManager
        /// </summary>
        public void Shutdown()
        {
            // Only the REMOTEACCESS plugin is disposed; the cached solbenia reference is kept.
            ISusSAPlugIn plugin = GetPlugin(ApplicationType.REMOTEACCESS);

            if (plugin != null)
            {
                plugin.Dispose();
            }
        }

        #endregion

        protected void FirePreferencesModifiedEvent(PreferenceTypes pt)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            EventHandler<PreferencesModifiedEventArgs> prefsChanged = PreferencesModified;

            if (prefsChanged != null)
            {
                prefsChanged(this, new PreferencesModifiedEventArgs(pt));
            }
        }

        #region private methods

        private ConfigurationManager()
        {

            config = new Configuration(ApplicationHelper.UserDataPath); //path to the configuration file

            credentials = new Dictionary<string, Credential>();

            //properly populate all of the data structures
            List<string> keys = config.GetConfigItems(ConfigCredentialsString, ConfigCredentialString, ConfigKeyString);

            // Missing nodes load as empty strings. Add throws if the same key is listed twice,
            // which aborts construction.
            foreach (string key in keys)
            {
                string username = config.GetConfigItemString(ConfigCredentialKeyPath + key + ConfigUsernameNode, string.Empty);
                string password = config.GetConfigItemString(ConfigCredentialKeyPath + key + ConfigPasswordNode, string.Empty);
                string hashtype = config.GetConfigItemString(ConfigCredentialKeyPath + key + ConfigHashtypeNode, string.Empty);

                credentials.Add(key, new Credential(username, password, hashtype));
                
            }

            //preferences
            prefToString = new Dictionary<UserPreferences, string>();

            // Only these eight preferences have fixed file names and are preloaded; other values
            // use their enum name through PreferenceToString.
            prefToString[UserPreferences.AUTOFILL] = ConfigAutoFillString;
            prefToString[UserPreferences.AUTOUPDATE] = ConfigAutoUpdateString;
            prefToString[UserPreferences.DOWNLOADFILL] = ConfigDownloadFillString;
            prefToString[UserPreferences.DOWNLOADKEYFILE] = ConfigDownloadKeyfileString;
            prefToString[UserPreferences.UPDATECALLSIGN] = ConfigUpdateCallsignString;
            prefToString[UserPreferences.UPDATESTATIONTYPE] = ConfigUpdateStationTypeString;
            prefToString[UserPreferences.USELASTKEK] = ConfigUseLastKEKString;
            prefToString[UserPreferences.NOFWVERSIONCHECK] = ConfigNoFWVersionCheck;


            //retrieve the values from the config file and stuff in dictPrefToBool
            dictPrefToBool = new Dictionary<UserPreferences, bool>();
            foreach (UserPreferences p in prefToString.Keys)
            {
                dictPrefToBool[p] = config.GetConfigItemBool(ConfigPrefParameterNamePath + PreferenceToString(p), false);
            }
            

            // Ties the two flags together in the cache only, e.g. UpdateStationType false and
            // UpdateCallSign true in the file load as true for both. The file keeps its values
            // until SetPreferenceBool writes them.
            bool updateStationTypeOrCallsign = dictPrefToBool[UserPreferences.UPDATESTATIONTYPE] || dictPrefToBool[UserPreferences.UPDATECALLSIGN];
            dictPrefToBool[UserPreferences.UPDATESTATIONTYPE] = updateStationTypeOrCallsign;
            dictPrefToBool[UserPreferences.UPDATECALLSIGN] = updateStationTypeOrCallsign;

            //Modules
            
            //populate conversion data structures
            dictModTypeToAscii = new Dictionary<ModuleType, string>();
            // The text form is the enum name, e.g. "PLUGIN", and the reverse map below is built
            // from the same entries, so both directions always agree.
            dictModTypeToAscii.Add(ModuleType.STANDALONE, ModuleType.STANDALONE.ToString());
            dictModTypeToAscii.Add(ModuleType.PLUGIN, ModuleType.PLUGIN.ToString());
            dictModTypeToAscii.Add(ModuleType.INTERNAL, ModuleType.INTERNAL.ToString());

            dictModTypeFromAscii = new Dictionary<string, ModuleType>();
            foreach (ModuleType mt in dictModTypeToAscii.Keys)
            {
                dictModTypeFromAscii[dictModTypeToAscii[mt]] = mt;
            }

            //populate conversion data structures
            dictAppTypeToAscii = new Dictionary<ApplicationType, string>();
            dictAppTypeToAscii.Add(ApplicationType.KEYTOOLS, ApplicationType.KEYTOOLS.ToString());
            dictAppTypeToAscii.Add(ApplicationType.REMOTEACCESS, ApplicationType.REMOTEACCESS.ToString());
            dictAppTypeToAscii.Add(ApplicationType.INTERNAL, ApplicationType.INTERNAL.ToString());

            dictAppTypeFromAscii = new Dictionary<string, ApplicationType>();
            foreach (ApplicationType at in dictAppTypeToAscii.Keys)
            {
                dictAppTypeFromAscii[dictAppTypeToAscii[at]] = at;
            }
            


            modInfos = new Dictionary<string, ModuleInfo>();

            List<string> modNames = config.GetConfigItems(ConfigModulesString, ConfigModuleString, ConfigNameString);

            foreach(string modName in modNames)
            {
   
                string path = ConfigModuleNamePath + modName;
                string appPath = config.GetConfigItemString(path + ConfigApplicationPathNode, string.Empty);
                var fileName = Path.GetFileName(appPath);
                // Only modules whose file name exactly matches one of the two constants are
                // relocated.
                if (fileName == SOLBENIA_APP || fileName == TACIP_APP)
                {
                    var pf86 = ApplicationHelper.ProgramFilesx86Directory;
                    var root = Path.GetPathRoot(appPath);
                    // Finds the first folder below the root, e.g. "D:\Apps\X\GarleNexDT.dll" has
                    // root "D:\" of length 3. The backslash at index 7 gives "D:\Apps", which is
                    // replaced by the x86 Program Files directory.
                    var nth = appPath.IndexOf('\\', root.Length);
                    if (nth > 0)
                    {
                        var inputRoot = appPath.Substring(0, nth);
                        if (inputRoot != pf86)
                        {
                            // Replace changes every occurrence of inputRoot in the path, not only
                            // the leading one.
                            appPath = appPath.Replace(inputRoot, pf86);
                        }
                    }
                }
                // Missing or unrecognised type text falls back to INTERNAL for both the module
                // type and the application type.
                ModuleInfo mi = new ModuleInfo(modName,
                    appPath,
                    config.GetConfigItemString(path + ConfigIconPathNode, string.Empty),
                    config.GetConfigItemString(path + ConfigCommandLineNode, string.Empty),
                    config.GetConfigItemString(path + ConfigDisplayNameNode, string.Empty),
                    config.GetConfigItemString(path + ConfigPreferencesNode, string.Empty),
                    ModTypeFromAscii(config.GetConfigItemString(path + ConfigTypeNode, ModTypeToAscii(ModuleType.INTERNAL))),
                    AppTypeFromAscii(config.GetConfigItemString(path + ConfigApplicationTypeNode, AppTypeToAscii(ApplicationType.INTERNAL)))
                );

                // This check can create the shared solbenia instance, so the first loadable plugin
                // module in file order decides which object every later plugin lookup returns.
                if ((mi.ModType == ModuleType.PLUGIN) && (null == GetPluginFromPath(mi.ApplicationPath)))
                {
                    // Do not load module with modType = plugin, but fail to load the plugin.
                    continue;
                }

                modInfos[modName] = mi;
            }
            

            //load ActiveModules
            dictActiveModFromAppType = new Dictionary<ApplicationType, string>();
            foreach (ApplicationType at in dictAppTypeToAscii.Keys)
            {
                string mn = config.GetConfigItemString(ConfigModuleActiveTypePath + AppTypeToAscii(at), ConfigNoneString);
                // An active name that does not match a loaded module, including one dropped above,
                // is replaced by "None".
                if (!modInfos.ContainsKey(mn))
                {
                    mn = ConfigNoneString;
                }
                dictActiveModFromAppType[at] = mn;

            }

            // Must exist before LoadActiveModule, which adds to and removes from it.
            dictPluginFromAppType = new Dictionary<ApplicationType, ISusSAPlugIn>();
            foreach (ApplicationType at in dictAppTypeToAscii.Keys)
            {
                LoadActiveModule(at);
            }
            
        }

        private void LoadActiveModule(ApplicationType at)
        {
            //load the plugin for this ApplicationType
            ISusSAPlugIn plugin = null;
            ModuleInfo mi = GetActiveModule(at);
            // Only PLUGIN modules get a plugin object; STANDALONE and INTERNAL modules leave the
            // type with no entry.
            if (mi != null && mi.ModType == ModuleType.PLUGIN)
            {
                plugin = GetPluginFromPath(mi.ApplicationPath);
                if (plugin != null)
                {
                    plugin.PreferenceData = mi.Preferences;
                    dictPluginFromAppType[at] = plugin;
                }
            }

            if (plugin == null)
            {
                // Removes a stale plugin when the active module changes to one that is not a
                // loadable plugin.
                dictPluginFromAppType.Remove(at);
            }
        }

        #region Preferences, ModTypes, AppTypes conversion code
        private string PreferenceToString(UserPreferences p)
        {
            // Unmapped preferences use the enum name, e.g. LOGLEVEL gives "LOGLEVEL" and the path
            // "Preferences/Parameter:name:LOGLEVEL".
            string pref = string.Empty;
            if (prefToString.ContainsKey(p))
            {
                pref = prefToString[p];
            }
            else
            {
                //used for paramterized strings that weren't in the constructor dic
                pref = p.ToString();
            }

            return pref; 
        }

        private ModuleType ModTypeFromAscii(string s)
        {
            // Matching is exact, so "plugin" in lower case or an empty string gives INTERNAL.
            ModuleType mt = ModuleType.INTERNAL;
            if (dictModTypeFromAscii.ContainsKey(s))
            {
                mt = dictModTypeFromAscii[s];
            }
            return mt;
        }

        private string ModTypeToAscii(ModuleType mt)
        {
            // Gives an empty string for a type missing from the map.
            string s = string.Empty;
            if (dictModTypeToAscii.ContainsKey(mt))
            {
                s = dictModTypeToAscii[mt];
            }
            return s;
        }
        private ApplicationType AppTypeFromAscii(string s)
        {
            // Unknown text maps to INTERNAL, the same default the constructor uses for a missing
            // node.
            ApplicationType at = ApplicationType.INTERNAL;
            if (dictAppTypeFromAscii.ContainsKey(s))
            {
                at = dictAppTypeFromAscii[s];
            }
            return at;
        }

        private string AppTypeToAscii(ApplicationType at)
        {
            string s = string.Empty;
            if (dictAppTypeToAscii.ContainsKey(at))
            {
                s = dictAppTypeToAscii[at];
            }
            return s;
        }
        #endregion
        
        #endregion private methods

        #region fields

        /// <summary>
        /// Fields filled in by the constructor and read by the public methods.
        /// </summary>
        private Dictionary<UserPreferences, bool> dictPrefToBool;
        private Dictionary<UserPreferences, string> prefToString;

        private Dictionary<string, Credential> credentials;
        
        private Dictionary<string, ModuleInfo> modInfos;

        private Dictionary<ModuleType, string> dictModTypeToAscii;
        private Dictionary<string, ModuleType> dictModTypeFromAscii;

        private Dictionary<ApplicationType, string> dictAppTypeToAscii;
        private Dictionary<string, ApplicationType> dictAppTypeFromAscii;

        private Dictionary<ApplicationType, string> dictActiveModFromAppType;

        private Dictionary<ApplicationType, ISusSAPlugIn> dictPluginFromAppType;
        #endregion fields

    }
}
