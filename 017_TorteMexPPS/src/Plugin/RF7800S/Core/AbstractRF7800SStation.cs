/*
 * Shared base for RF-7800S radio stations in a plan. It owns five sub-configurations: general
 * settings, headset audio, USB host, role IDs and net switches. It registers them with the base
 * station after every construction path. Joining or leaving a network drives three linked effects:
 * a suitable encryption key is found or generated, a net switch slot is assigned or released, and
 * the running plan size held by PlanSizeData is raised or lowered. CanAddStationToNetwork runs the
 * same size and key checks in advance. Versioned binary serialization, XML export and import, and
 * a validate-then-LaunchProgrammer programming path complete the type, while a static flag shared
 * by all instances defers size recalculation for the oldest saved plans until deserialization
 * finishes.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Workflow.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using WarningDialogOptions = TorteMex.PPS.Plugin.Core.AbstractWaveformManagerConfigOption.WarningDialogOptions;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Subclasses supply LaunchProgrammer. The default and copy constructors fill every
    /// sub-configuration field, and the serialization path fills any still-null field in
    /// OnObjectDeserializationComplete before registering them.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Name={Name} Type={FriendlyName}")]
    public abstract class AbstractRF7800SStation :
        AbstractStation,
        IImportableFromXML,
        INetSwitchTDMASynch,
        IAbstractRF7800SStation,
        IProgrammable,
        ISupportKeys
    {
        /// <summary>
        /// Resource key whose string becomes the configuration's RoleIDNamePrefix when none is set
        /// in InitializePlugin, and unconditionally on a factory reset.
        /// </summary>
        protected const string DEFAULT_ROLE_ID_PREFIX_RESOURCE_KEY = "DefaultRoleIDNamePrefix";
        private const string TYPE_NAME = "AbstractRF7800SStation";
        /// <summary>
        /// Key under which GetObjectData stores the version number; the serialization constructor
        /// reads it first to choose which fields to load.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "AbstractRF7800SStationSerializationVersion";
        /// <summary>
        /// Version written by GetObjectData; stations loaded with a lower version get a
        /// deprecated-properties warning in OnDeserializationComplete.
        /// </summary>
        private const int SERIALIZATION_VERSION = 5;
        private const string SERIALIZATION_HEADSET_AUDIO = "HeadsetAudio";
        private const string SERIALIZATION_GENERAL_SETTINGS = "GeneralSettings";
        private const string SERIALIZATION_USB_HOST = "USBHost";
        private const string SERIALIZATION_ROLE_IDS_LIST = "RoleIDsList";
        private const string SERIALIZATION_NET_SWITCHES = "NetSwitches";
        private const string SERIALIZATION_ASCII_REMOTE = "AsciiRemote";

        /// <summary>
        /// Sub-configurations, each constructed with this station as its owner and registered
        /// through AddSubConfigurations.
        /// </summary>
        protected GeneralSettings m_general;
        protected USBHostConfiguration m_USBHost;
        protected Headset m_headsetAudio;
        protected RoleIDList m_roleIDs;
        protected NetSwitches m_netSwitches;
        /// <summary>
        /// When true, OnContainingNetworkRemoved keeps the net switches bound to the removed
        /// network instead of deleting them.
        /// </summary>
        protected bool m_modifyingNetSwitches;


        /// <summary>
        /// Whether the ASCII remote interface is enabled. It is exported as the enable attribute of
        /// the ascii-remote element for non-leader radios. Version 1 and 2 saved data carry no
        /// value for it, so such stations keep this default of true.
        /// </summary>
        protected bool m_asciiRemote = true;
        protected bool m_showProgrammingDialog = true;
        /// <summary>
        /// Static flags shared by all stations in the process. KEY_GENERATION_CHECKED makes the
        /// assembly scan in CheckKeyGenerationAvailable run only on the first
        /// CanAddStationToNetwork call, and TEKGEN_LOADED records its outcome.
        /// </summary>
        protected static bool TEKGEN_LOADED = false;
        protected static bool KEY_GENERATION_CHECKED = false;
        /// <summary>
        /// Scratch data passed to the validation manager; Program clears it before each plan
        /// validation.
        /// </summary>
        protected Dictionary<string, Object> m_validationData = new Dictionary<string, object>();
        /// <summary>
        /// Version read during deserialization. It stays -1 when the station was not deserialized
        /// or the stored data lacks a version entry, which also counts as older than
        /// SERIALIZATION_VERSION in OnDeserializationComplete.
        /// </summary>
        private int serializationVersion = -1;

        #region Xml String for Port 2 Settings
        /// <summary>
        /// Element and attribute names used by ToXml and FromXml for the per-station config block,
        /// the password and the ascii-remote setting.
        /// </summary>
        private const string XML_CONFIG_NODE = "config";
        private const string XML_RADIO_PASSWORD = "RF7800SPassword";
        private const string XML_ASCII_REMOTE_NODE = "ascii-remote";

        private const string XML_ENABLE_ATTR = "enable";
        private const string XML_ID_ATTR = "id";
        #endregion // Xml string for Port 2 settings

        /// <summary>
        /// Results of the most recent plan validation run by Program; hidden from the property
        /// grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TorteMex.PPS.CPA.Contracts.IValidationResults PlanValidationResults
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsLeaderRadio
        {
            // A leader radio is recognised only by a FriendlyName ending in "-LR". Leader radios
            // are offered no AES128 key type, do not count AES128 keys as usable, and export no
            // ascii-remote element.
            get { return FriendlyName.EndsWith("-LR"); }
        }

        #region constructors
        /// <summary>
        /// Builds a fresh station. Initialize must create the sub-configurations first, because
        /// AddSubConfigurations registers whatever the fields hold at that moment.
        /// </summary>
        public AbstractRF7800SStation()
            : base()
        {
            Initialize();
            AddSubConfigurations();
        }

        /// <summary>
        /// Copy constructor: each sub-configuration is rebuilt through its own copy constructor
        /// from the other station's counterpart, with the new station as owner, and then
        /// registered.
        /// </summary>
        public AbstractRF7800SStation(AbstractRF7800SStation other)
            : base(other)
        {
            m_general = new GeneralSettings(this, other.m_general);
            m_USBHost = new USBHostConfiguration(this, other.m_USBHost);
            m_headsetAudio = new Headset(this, other.m_headsetAudio);
            m_roleIDs = new RoleIDList(this, other.m_roleIDs);
            m_netSwitches = new NetSwitches(this, other.m_netSwitches);
            m_asciiRemote = other.m_asciiRemote;
            AddSubConfigurations();
        }

        #endregion // constructors

        #region helper functions
        /// <summary>
        /// Creates empty sub-configurations owned by this station and sets the configuration option
        /// type that GetConfigurationObject results are cast to elsewhere in this class.
        /// </summary>
        private void Initialize()
        {
            // Create top-level children
            m_general = new GeneralSettings(this);
            m_USBHost = new USBHostConfiguration(this);
            m_headsetAudio = new Headset(this);
            m_roleIDs = new RoleIDList(this);
            m_netSwitches = new NetSwitches(this);
            m_configurationObjectType = typeof(AbstractRF7800SConfigurationOption);
        }

        /// <summary>
        /// Registers the five sub-configurations with the base station. Called at the end of both
        /// public constructors and in OnObjectDeserializationComplete, once all fields are
        /// non-null.
        /// </summary>
        private void AddSubConfigurations()
        {
            AddSubConfiguration(m_general);
            AddSubConfiguration(m_headsetAudio);
            AddSubConfiguration(m_netSwitches);
            AddSubConfiguration(m_roleIDs);
            AddSubConfiguration(m_USBHost);
        }

        /// <summary>
        /// Estimates how much adding this station to the network would grow the radio plan and asks
        /// PlanSizeData whether that growth fits; on failure it also shows a warning box and
        /// returns false.
        /// </summary>
        protected bool IsPlanSizeOkToAddNetwork(INetwork network)
        {
            bool result = true;

            int estimatedSizeAdded = 0;
            // If a new network, adding net switch
            if (ContainingNetworks.Count() == 0)
            {
                // The station's own size is charged only when it belongs to no network yet,
                // matching OnContainingNetworkAdded, which adds it when the network count becomes
                // one.
                estimatedSizeAdded += (PlanSizeData.GetEstimatedStationSize(this) + PlanSizeData.NET_SWITCH);
            }
            // h/m/l radios for CL don't have predefined waveform
            bool waveformAlreadyLoadedIfRequired = true;
            // The waveform and a 256-bit key are charged only when no member has "RF-7800S" in its
            // FriendlyName, since such a member already caused the waveform to be counted.
            // Example: joining, as its first network, a network with no RF-7800S members estimates
            // station size + NET_SWITCH + waveform size + KEY_256_BIT.
            foreach (IStation station2 in network.MemberStations)
            {
                if (station2.FriendlyName.Contains("RF-7800S"))
                {
                    waveformAlreadyLoadedIfRequired = false;
                    break;
                }
            }
            if (waveformAlreadyLoadedIfRequired)
            {
                estimatedSizeAdded += PlanSizeData.GetEstimatedWaveformSize(network);
                estimatedSizeAdded += PlanSizeData.KEY_256_BIT;
            }
            if (!PlanSizeData.IsIncreaseOk(estimatedSizeAdded))
            {
                result = false;
                // The station is named in the message only when it is a clone; otherwise the
                // message says "new".
                MessageBox.Show(string.Format(ResourceManager.GetString("CannotAddStationToNetworkWarning"), IsClone ? Name : "new", network.Name),
                    ResourceManager.GetString("CannotAddStationToNetworkTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return result;
        }

        /// <summary>
        /// Asks the key manager whether an AES256 key could be generated. When it cannot, the
        /// failure text is posted as error notifications and the result is false.
        /// </summary>
        private bool CanGenerateKey(INetwork network)
        {
            // Verify that a key can be generated
            string message = String.Empty;
            TEKType desiredType        = TEKType.AES256;

            bool keyGenerated = PlatformServices.KeyManager.CanGenerateKey(desiredType, ref message, "");
            if (!keyGenerated)
            {
                // Splitting on the characters of Environment.NewLine treats each one as a
                // separator, and RemoveEmptyEntries drops the empty pieces this creates. So
                // "A\r\nB" yields just "A" and "B", one notification each.
                string[] strList = message.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in strList)
                {
                    PlatformServices.UserNotificationService.AddNotification(this,
                        String.Format(CoreResource.ResourceManager.GetString("CannotBeAddedToNetwork"),
                        IsTemplate ? string.Format(CoreResource.ResourceManager.GetString("ANew"), FriendlyName) : string.Format(CoreResource.ResourceManager.GetString("TheStation"), Name),
                        network.Name, s),
                    UserNotificationMessageType.Error);
                }
                // With a passphrase in use, two more notifications name the key type and point the
                // user to the key manager, offering import or generation depending on
                // KeyGenerationInstalled.
                if (PlatformServices.KeyManager.IsPassphraseInUse)
                {
                    string keyType = desiredType.ToString();
                    PlatformServices.UserNotificationService.AddNotification(this, String.Format(CoreResource.ResourceManager.GetString("StationCannotBeAddedToNetwork"),
                        FriendlyName, network.Name, keyType), UserNotificationMessageType.Error);
                    PlatformServices.UserNotificationService.AddNotification(this, String.Format(CoreResource.ResourceManager.GetString("PleaseUseKeyManager"),
                        new object[] {
                            FriendlyName, 
                            PlatformServices.KeyManager.KeyGenerationInstalled ? CoreResource.ResourceManager.GetString("ImportOrGenerate") : CoreResource.ResourceManager.GetString("Import"),
                            keyType, 
                            network.Preset.FriendlyName
                        }), UserNotificationMessageType.Error);
                }
            }

            return keyGenerated;
        }

        /// <summary>
        /// Scans the assemblies loaded in the current application domain for one named TEKGEN and
        /// marks the check as done. Both results live in static fields, so the outcome applies to
        /// every station.
        /// </summary>
        protected void CheckKeyGenerationAvailable()
        {
            TEKGEN_LOADED = false;
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.GetName().Name == "TEKGEN")
                {
                    TEKGEN_LOADED = true;
                    break;
                }
            }
            KEY_GENERATION_CHECKED = true;
        }

        /// <summary>
        /// Validation filter passed to ValidatePlan in Program: a result set is kept only when it
        /// holds at least one warning, advisory or message.
        /// </summary>
        protected bool FilterValidationResults(IValidationResults results)
        {
            int total = results.TotalWarnings + results.TotalAdvisories + results.TotalMessages;

            return total > 0;
        }

        #endregion // Helper Methods


        #region properties
        [DisplayOrder(10)]
        [Reportable(DisplayMode.Detailed)]
        public GeneralSettings General
        {
            get
            {
                return m_general;
            }
        }
        [Reportable(DisplayMode.Detailed)]
        [DisplayOrder(20)]
        public virtual Headset Headset
        {
            get { return m_headsetAudio; }
        }
        [Reportable(DisplayMode.Detailed)]
        [Editor(typeof(NetSwitchesTypeEditor), typeof(UITypeEditor))]
        [DisplayOrder(40)]
        public NetSwitches NetworkSwitches
        {
            get { return m_netSwitches; }
        }

        [Editor(typeof(RoleIDsTypeEditor), typeof(UITypeEditor))]
        [DisplayOrder(50)]
        [Reportable(DisplayMode.Detailed)]
        public RoleIDList RoleIDs
        {
            get { return m_roleIDs; }
            set { m_roleIDs = value; }
        }
        [DisplayOrder(60)]
        [Editor(typeof(USBHostTypeEditor), typeof(UITypeEditor))]
        [Reportable(DisplayMode.Detailed)]
        public USBHostConfiguration USBHost
        {
            get { return m_USBHost; }
        }
        [TypeConverter(typeof(BooleanTypeConverter))]
        [DisplayOrder(70)]
        public bool AsciiRemote
        {
            get { return m_asciiRemote; }
            set { m_asciiRemote = value; }
        }
        [DisplayOrder(80)]
        [TypeConverter(typeof(PasswordConverter))]
        [Editor(typeof(PasswordEditor), typeof(UITypeEditor))]
        public string Password
        {
            get { return PasswordData.Password; }
            set
            {
                // Assigns only on change, so setting the same password leaves PasswordData
                // untouched.
                if (value != PasswordData.Password)
                {
                    PasswordData.Password = value;
                }
            }
        }
        /// <summary>
        /// Hidden switch read by OnContainingNetworkRemoved; while it is true, removing the station
        /// from a network keeps its net switches.
        /// </summary>
        [Browsable(false)]
        public bool ModifyingNetSwitches {
            get { return m_modifyingNetSwitches; }
            set { m_modifyingNetSwitches = value; }

        }
        #endregion // Properties

        #region Overidden methods from base classes

        /// <summary>
        /// After base initialisation, fills in the role ID prefix only when none is configured, so
        /// a user-set prefix survives, then runs the station's rules.
        /// </summary>
        public override void InitializePlugin()
        {
            base.InitializePlugin();
            AbstractRF7800SConfigurationOption config = (AbstractRF7800SConfigurationOption)GetConfigurationObject();
            if (config.RoleIDNamePrefix == null)
            {
                config.RoleIDNamePrefix = ResourceManager.GetString(DEFAULT_ROLE_ID_PREFIX_RESOURCE_KEY);
            }
            ExecuteRules();
        }

        /// <summary>
        /// Keeps the password, echelon, role-ID-in-use and plan-size helpers pointed at the current
        /// platform services, so their lookups use the new services.
        /// </summary>
        protected override void OnPlatformServicesChanged()
        {
            base.OnPlatformServicesChanged();
            PasswordData.Services = PlatformServices;
            EchelonData.Services = PlatformServices;
            RoleIDsInUseData.Services = PlatformServices;
            PlanSizeData.Services = PlatformServices;
        }

        /// <summary>
        /// Unlike InitializePlugin, overwrites the prefix unconditionally, and also resets the
        /// advanced headset properties option to No.
        /// </summary>
        public override void RestoreFactoryDefaults()
        {
            base.RestoreFactoryDefaults();
            AbstractRF7800SConfigurationOption config = (AbstractRF7800SConfigurationOption)GetConfigurationObject();
            config.ShowAdvancedHeadsetProperties = WarningDialogOptions.No;
            config.RoleIDNamePrefix = ResourceManager.GetString(DEFAULT_ROLE_ID_PREFIX_RESOURCE_KEY);
        }

        /// <summary>
        /// Runs after the station joins a network and applies the effects that
        /// CanAddStationToNetwork checked for: a usable key, a net switch and growth of the plan
        /// size.
        /// </summary>
        protected override void OnContainingNetworkAdded(INetwork network)
        {
            base.OnContainingNetworkAdded(network);
            // Key handling is skipped for IIntLANWaveform presets; for every other preset, a
            // missing resolver or key manager raises InvalidOperationException.
            if (!(network.Preset is IIntLANWaveform))
            {
                bool nextNewKeyRequired = true;
                // Generate a default key when no suitable key exists yet
                if (m_platformServiceResolver != null && m_platformServiceResolver.KeyManager != null)
                {
                    List<string> existingKeys = new List<string>();
                    foreach (ITEK key in m_platformServiceResolver.KeyManager.Keys)
                    {
                        // Because && binds tighter than ||, AES128 counts only for non-leader
                        // radios, while AES256, CITADEL128 and CITADEL256 count for all radios.
                        // The first usable key ends the search.
                        if (key.KeyType == TEKType.AES256 || key.KeyType == TEKType.CITADEL128 ||
                            key.KeyType == TEKType.CITADEL256 || key.KeyType == TEKType.AES128 && !IsLeaderRadio)
                        {
                            nextNewKeyRequired = false;
                            break;
                        }
                        existingKeys.Add(key.Name);
                    }
                    if (nextNewKeyRequired)
                    {
                        // No usable key was found, so an AES256 key that never expires
                        // (DateTime.MaxValue) is generated, and the user is told its name.
                        ITEK generatedKey = m_platformServiceResolver.KeyManager.GenerateKey(
                            TEKType.AES256, false, DateTime.MaxValue,
                            ResourceManager.GetString("GeneratedKeyDescription"), "");
                        m_platformServiceResolver.UserNotificationService.AddNotification(this,
                            string.Format(ResourceManager.GetString("DefaultKeyGeneratedMessage"), generatedKey.Name),
                            UserNotificationMessageType.Information);
                    }
                }
                else
                {
                    throw new InvalidOperationException("Platform Services or Key Manager are null");
                }
            }
            IAbstractWaveform2 waveform = network.Preset as IAbstractWaveform2;
            // only add a net switch if the network has a network-based preset type
            if (waveform != null && waveform.RequiresPreset)
            {
                // Takes the lowest free switch number from 1 to MAX_NET_SWITCHES, and adds no
                // switch when every number is taken. Example: with switches 1 and 3 in use, the
                // new switch gets number 2.
                for (int netSwitchNum = 1; netSwitchNum <= NetSwitches.MAX_NET_SWITCHES; ++netSwitchNum)
                {
                    if (m_netSwitches.GetNetSwitch(netSwitchNum) == null)
                    {
                        NetSwitchSetting newSetting = new NetSwitchSetting(netSwitchNum, network);
                        m_netSwitches.AddNetSwitch(newSetting);
                        break;
                    }
                }
            }
            // The waveform size is added only when this station is the network's first RF-7800S
            // member; later RF-7800S members add nothing for it.
            bool waveformAlreadyLoadedIfRequired = true;
            foreach (IStation station2 in network.MemberStations)
            {
                if (station2 != this && station2.FriendlyName.Contains("RF-7800S"))
                {
                    waveformAlreadyLoadedIfRequired = false;
                    break;
                }
            }
            if (waveformAlreadyLoadedIfRequired)
            {
                PlanSizeData.IncreasePlanSize(PlanSizeData.GetEstimatedWaveformSize(network));
            }
            // When first network only, increase by estimated station size
            if (ContainingNetworks.Count() == 1)
            {
                PlanSizeData.IncreasePlanSize(PlanSizeData.GetEstimatedStationSize(this));
            }
        }

        /// <summary>
        /// Reverses the net switch and plan size effects of OnContainingNetworkAdded when the
        /// station leaves a network.
        /// </summary>
        protected override void OnContainingNetworkRemoved(INetwork network)
        {
            base.OnContainingNetworkRemoved(network);
            if (!m_modifyingNetSwitches) // remove net switches when removing station from network
            {
                // Only switches whose Network is the very same object as the removed network are
                // dropped.
                foreach (NetSwitchSetting setting in m_netSwitches.NetSwitchList)
                {
                    if (object.ReferenceEquals(setting.Network, network))
                    {
                        m_netSwitches.RemoveNetSwitch(setting);
                    }
                }
            }
            // When the network is left empty, or with this station as its only remaining member,
            // the size of the key named by the preset's KeyName property is released and the
            // waveform size is subtracted.
            if (network.MemberStations.Count() == 0 || (network.MemberStations.Count() == 1 && network.MemberStations.Contains(this)))
            {
                string keyName = network.Preset.GetPropertyValue("KeyName");
                foreach (ITEK key in m_platformServiceResolver.KeyManager.Keys)
                {
                    if (key.Name == keyName)
                    {
                        KeyRemoved(key);
                        break;
                    }
                }
                PlanSizeData.DecreasePlanSize(PlanSizeData.GetEstimatedWaveformSize(network));
            }
            if (ContainingNetworks.Count() == 0) // decrease by estimated station size when removed from last network
            {
                PlanSizeData.DecreasePlanSize(PlanSizeData.GetEstimatedStationSize(this));
            }
        }

        /// <summary>
        /// Runs before a station joins a network; on refusal it returns false and puts a resource
        /// string in reason. After the base check, the checks run in order: plan size, net name,
        /// key availability, then a free net switch.
        /// </summary>
        public override bool CanAddStationToNetwork(INetwork network, ITopology context, ref string reason)
        {
            bool result = base.CanAddStationToNetwork(network, context, ref reason);
            if (result)
            {
                // Check key manager for keys available to be added to the
                // network. This communicates the ability for keys to be
                // added to the individual stations, which will be 
                // validated separately when added. We are not going to 
                // prevent them from being added to the network at this 
                // time.
                //
                if (!KEY_GENERATION_CHECKED)
                {
                    CheckKeyGenerationAvailable();
                }
                if (!IsPlanSizeOkToAddNetwork(network))
                {
                    result = false;
                    reason = ResourceManager.GetString("ExceedsRadioCapacity");
                }
                // Any net name that starts with a number causes all sorts of problems on the 7800
                if (result)
                {
                    // Only the first character is tested: "1ST" is refused while "A1" passes.
                    if (char.IsDigit(network.Name.ToCharArray()[0]))
                    {
                        result = false;
                        reason = ResourceManager.GetString("NetNameStartsWithNumber");
                    }
                    else
                    {
                        // From here, result starts false and becomes true only when a usable key
                        // exists or one could be generated, using the same AES128-for-non-leaders
                        // rule as OnContainingNetworkAdded.
                        result = false;
                        foreach (ITEK key in m_platformServiceResolver.KeyManager.Keys)
                        {
                            if (key.KeyType == TEKType.AES256 || key.KeyType == TEKType.CITADEL128 ||
                                key.KeyType == TEKType.CITADEL256 || key.KeyType == TEKType.AES128 && !IsLeaderRadio)
                            {
                                result = true;
                                break;
                            }
                        }
                        if (!result)
                        {
                            // CanGenerateKey posts its own notifications on failure; reason is not
                            // set in that case.
                            result = CanGenerateKey(network);
                        }
                        // A free net switch is required only when the station is not already in
                        // this network, since joining may claim one.
                        if (result && !ContainingNetworks.Contains(network))
                        {
                             if (!NetworkSwitches.UnassignedNetSwitchExists)
                             {
                                 result = false;
                                 reason = ResourceManager.GetString("AllSwitchesInUse");
                             }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Network names on this radio: letters and digits only, upper case, 1 to 20 characters;
        /// the preset argument does not change the outcome.
        /// </summary>
        public override void GetNetworkNameRestrictions(IWaveform preset, out string allowedCharacters, out CharacterCasing casing, out int minLength, out int maxLength)
        {
            allowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            casing = CharacterCasing.Upper;
            minLength = 1;
            maxLength = 20;
        }

        // methods
        virtual public void Abort()
        {
        }

        /// <summary>
        /// Reports the programming run to the status recipient as canceled for the given assets.
        /// </summary>
        protected virtual void Abort(IEnumerable<IProgrammable> assets, IProgrammingStatus statusRecipient)
        {
            statusRecipient.ProgrammingCompleted(ProgrammingResult.Canceled, assets);
        }

        /// <summary>
        /// Programming proceeds only when the station is in at least one network whose preset
        /// requires a preset. Otherwise, or when no RF-7800S station is among the assets, a warning
        /// notification is added instead.
        /// </summary>
        virtual public void Program(IEnumerable<IProgrammable> assets, XmlDocument planData, IProgrammingStatus statusRecipient)
        {
            if (ContainingNetworks.Count(network => network.Preset is IAbstractWaveform2 && ((IAbstractWaveform2)network.Preset).RequiresPreset) >= 1)
            {
                List<IStation> stationList = new List<IStation>();
                foreach (IProgrammable p in assets)
                {
                    // Only assets that are RF-7800S stations are passed on; the first one supplies
                    // the platform services used to validate the whole plan.
                    if (p is AbstractRF7800SStation)
                    {
                        stationList.Add(p as IStation);
                    }
                }
                IAbstractStation station = stationList.FirstOrDefault(station1 => station1 is IAbstractStation) as IAbstractStation;
                if (station != null)
                { 
                    // Before attempting to program, carry out plan validation

                    m_validationData.Clear();
                    PlanValidationResults = station.PlatformServices.ValidationManager.ValidatePlan(new TorteMex.PPS.CPA.Contracts.ValidationResultsFilterDelegate(this.FilterValidationResults), m_validationData);

                    // With no advisories or warnings, the programmer launches without asking;
                    // otherwise the user must answer Yes. Plain messages kept by the filter do not
                    // trigger the prompt.
                    DialogResult result = DialogResult.Yes;
                    int total = PlanValidationResults.TotalAdvisories + PlanValidationResults.TotalWarnings;
                    if (total > 0)
                    {
                        result = MessageBox.Show(String.Format(CoreResource.ValidationAnomalies, total), CoreResource.PlanValidation,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    }
                    if (result == DialogResult.Yes)
                    {
                        LaunchProgrammer(planData, statusRecipient, stationList);
                    }
                }
                else
                {
                    PlatformServices.UserNotificationService.AddNotification(this, CoreResource.RadioMustBeInNetwork, UserNotificationMessageType.Warning);
                }
            }
            else
            {
                PlatformServices.UserNotificationService.AddNotification(this, CoreResource.RadioMustBeInNetwork, UserNotificationMessageType.Warning);
            }
            Abort(assets, statusRecipient);
        }

        /// <summary>
        /// Hidden flag for whether a programming options dialog is shown; it defaults to true.
        /// </summary>
        [Browsable(false)]
        public bool ShowProgrammingOptionsDialog
        {
            get { return m_showProgrammingDialog; }
            set { m_showProgrammingDialog = value; }
        }
        #endregion // plugin overrides

        #region serialization
        /// <summary>
        /// Serialization constructor that picks a read path by stored version, newest first.
        /// Sub-configurations left null here are created, and all are registered, in
        /// OnObjectDeserializationComplete.
        /// </summary>
        protected AbstractRF7800SStation(SerializationInfo info, StreamingContext context)
            :base(info, context)
        {
            try
            {
                // A missing version entry throws SerializationException. It is only traced, which
                // leaves -1 and selects the template branch below.
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }

            // Versions 5 and 4 read the same fields with object as the declared type, and version
            // 3 reads them with their concrete types. Versions 1 and 2 carry no AsciiRemote value
            // and keep its default. Any other number throws UnsupportedObjectVersionException.
            // IsVersionSupported also lets data that advertises a version take that branch when
            // its own number differs.
            if (serializationVersion == SERIALIZATION_VERSION || info.IsVersionSupported(TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_general = (GeneralSettings)info.GetValue(SERIALIZATION_GENERAL_SETTINGS, typeof(object));
                m_headsetAudio = (Headset)info.GetValue(SERIALIZATION_HEADSET_AUDIO, typeof(object));
                m_USBHost = (USBHostConfiguration)info.GetValue(SERIALIZATION_USB_HOST, typeof(object));
                m_roleIDs = (RoleIDList)info.GetValue(SERIALIZATION_ROLE_IDS_LIST, typeof(object));
                m_netSwitches = (NetSwitches)info.GetValue(SERIALIZATION_NET_SWITCHES, typeof(object));
                m_asciiRemote = info.GetBoolean(SERIALIZATION_ASCII_REMOTE);
            }
            else if (serializationVersion == 4 || info.IsVersionSupported(TYPE_NAME, 4))
            {
                m_general = (GeneralSettings)info.GetValue(SERIALIZATION_GENERAL_SETTINGS, typeof(object));
                m_headsetAudio = (Headset)info.GetValue(SERIALIZATION_HEADSET_AUDIO, typeof(object));
                m_USBHost = (USBHostConfiguration)info.GetValue(SERIALIZATION_USB_HOST, typeof(object));
                m_roleIDs = (RoleIDList)info.GetValue(SERIALIZATION_ROLE_IDS_LIST, typeof(object));
                m_netSwitches = (NetSwitches)info.GetValue(SERIALIZATION_NET_SWITCHES, typeof(object));
                m_asciiRemote = info.GetBoolean(SERIALIZATION_ASCII_REMOTE);
            }
            else if (serializationVersion == 3)
            {
                m_general = (GeneralSettings)info.GetValue(SERIALIZATION_GENERAL_SETTINGS, typeof(GeneralSettings));
                m_headsetAudio = (Headset)info.GetValue(SERIALIZATION_HEADSET_AUDIO, typeof(Headset));
                m_USBHost = (USBHostConfiguration)info.GetValue(SERIALIZATION_USB_HOST, typeof(USBHostConfiguration));
                m_roleIDs = (RoleIDList)info.GetValue(SERIALIZATION_ROLE_IDS_LIST, typeof(RoleIDList));
                m_netSwitches = (NetSwitches)info.GetValue(SERIALIZATION_NET_SWITCHES, typeof(NetSwitches));
                m_asciiRemote = info.GetBoolean(SERIALIZATION_ASCII_REMOTE);
            }
            else if (serializationVersion == 2)
            {
                m_general = (GeneralSettings)info.GetValue(SERIALIZATION_GENERAL_SETTINGS, typeof(GeneralSettings));
                m_headsetAudio = (Headset)info.GetValue(SERIALIZATION_HEADSET_AUDIO, typeof(Headset));
                m_USBHost = (USBHostConfiguration)info.GetValue(SERIALIZATION_USB_HOST, typeof(USBHostConfiguration));
                m_roleIDs = (RoleIDList)info.GetValue(SERIALIZATION_ROLE_IDS_LIST, typeof(RoleIDList));
                m_netSwitches = (NetSwitches)info.GetValue(SERIALIZATION_NET_SWITCHES, typeof(NetSwitches));
            }
            else if (serializationVersion == 1)
            {
                // this is a loaded station: PlanSize calc deferred to OnDeserializationComplete
                s_recalcPlanSize = true;

                m_general = (GeneralSettings)info.GetValue(SERIALIZATION_GENERAL_SETTINGS, typeof(GeneralSettings));
                m_headsetAudio = (Headset)info.GetValue(SERIALIZATION_HEADSET_AUDIO, typeof(Headset));
                m_USBHost = (USBHostConfiguration)info.GetValue(SERIALIZATION_USB_HOST, typeof(USBHostConfiguration));
                m_roleIDs = (RoleIDList)info.GetValue(SERIALIZATION_ROLE_IDS_LIST, typeof(RoleIDList));
                m_netSwitches = (NetSwitches)info.GetValue(SERIALIZATION_NET_SWITCHES, typeof(NetSwitches));
            }
            else if (serializationVersion == -1)
            {
                // creating a template station, no serialization
            }
            else
            {
                throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Writes version 5 and advertises version 4 as supported, then stores the five
        /// sub-configurations and the ASCII remote flag under the same keys the constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddSupportedVersion(TYPE_NAME, 4);
            info.AddValue(SERIALIZATION_GENERAL_SETTINGS, m_general, typeof(object));
            info.AddValue(SERIALIZATION_HEADSET_AUDIO, m_headsetAudio, typeof(object));
            info.AddValue(SERIALIZATION_USB_HOST, m_USBHost, typeof(object));
            info.AddValue(SERIALIZATION_ROLE_IDS_LIST, m_roleIDs, typeof(object));
            info.AddValue(SERIALIZATION_NET_SWITCHES, m_netSwitches, typeof(object));
            info.AddValue(SERIALIZATION_ASCII_REMOTE, m_asciiRemote);
        }

        /// <summary>
        /// Completes a deserialized or template station. Any sub-configuration still null is
        /// created empty and the configuration type gets its default. Only then are the children
        /// registered, base completion run and rules executed, so the rules see fully populated
        /// children.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            // create top-level objects if nothing deserialized (template object)
            if (m_general == null)
            {
                m_general = new GeneralSettings(this);
            }
            if (m_USBHost == null)
            {
                m_USBHost = new USBHostConfiguration(this);
            }
            if (m_headsetAudio == null)
            {
                m_headsetAudio = new Headset(this);
            }
            if (m_roleIDs == null)
            {
                m_roleIDs = new RoleIDList(this);
            }
            if (m_netSwitches == null)
            {
                m_netSwitches = new NetSwitches(this);
            }
            if (m_configurationObjectType == null)
            {
                m_configurationObjectType = typeof(AbstractRF7800SConfigurationOption);
            }
            AddSubConfigurations();
            base.OnObjectDeserializationComplete();
            ExecuteRules();
        }

        /// <summary>
        /// Plan-wide fix-up after loading. s_recalcPlanSize is static, so the first station to get
        /// here after a version 1 load rebuilds the size for the whole plan and clears the flag for
        /// the rest.
        /// </summary>
        public override void OnDeserializationComplete()
        {
            base.OnDeserializationComplete();
            if (s_recalcPlanSize)
            {
                // just calc total size, even if we go over. 
                if (PlanSizeData.CurrentPlanFileSize <= PlanSizeData.PLAN_OVERHEAD) // if plan overhead (no DP data or faults): add DP space to plan size and station count
                {
                    // Adds each network's waveform size once, at its first member with "RF-7800"
                    // in its FriendlyName, plus the size of the key named by its preset. The inner
                    // break stops further members of that network from being counted.
                    foreach (INetwork net in PlatformServices.DataManager.PlanNetworks)
                    {
                        foreach (IStation sta in net.MemberStations)
                        {
                            if (sta.FriendlyName.Contains("RF-7800"))
                            {
                                PlanSizeData.IncreasePlanSize(PlanSizeData.GetEstimatedWaveformSize(net));
                                string keyName = net.Preset.GetPropertyValue("KeyName");
                                foreach (ITEK key in PlatformServices.KeyManager.Keys)
                                {
                                    if (key.Name == keyName)
                                    {
                                        PlanSizeData.KeyAdded(key);
                                        break;
                                    }
                                }
                                break; // breaks out of foreach_Station
                            }
                        }
                    }
                    // Then each RF-7800S station that belongs to a network adds its station size,
                    // one NET_SWITCH per switch, and OVERRIDE_PTT for each switch that overrides
                    // PTT. Example: three switches, one overriding PTT, add station size + 3 ×
                    // NET_SWITCH + OVERRIDE_PTT.
                    foreach (IStation sta in PlatformServices.DataManager.PlanStations)
                    {
                        AbstractRF7800SStation station7800 = sta as AbstractRF7800SStation;
                        if (station7800 != null && station7800.ContainingNetworks.Count() > 0)
                        {
                            PlanSizeData.IncreasePlanSize(PlanSizeData.GetEstimatedStationSize(station7800));
                            foreach (NetSwitchSetting setting in station7800.NetworkSwitches.NetSwitchList)
                            {
                                PlanSizeData.IncreasePlanSize(PlanSizeData.NET_SWITCH);
                                if (setting.OverridePTT)
                                {
                                    PlanSizeData.IncreasePlanSize(PlanSizeData.OVERRIDE_PTT);
                                }
                            }
                        }
                    }
                    Trace.WriteLine(string.Format("RF-7800S Plan: Calculated older plan's size to {0}/{1}", PlanSizeData.CurrentPlanFileSize, PlanSizeData.CurrentKeyFileSize));
                    // IsIncreaseOk(0) tests whether the rebuilt total alone exceeds capacity; the
                    // plan still loads and only a warning is shown.
                    if (!PlanSizeData.IsIncreaseOk(0)) // report an out-of-capacity plan
                    {
                        MessageBox.Show(ResourceManager.GetString("ExceedsMaxPlanSizeWarning"), ResourceManager.GetString("ExceedsMaxPlanSizeTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                s_recalcPlanSize = false;
            }
            // Handle deprecated SA properties 
            if (serializationVersion < SERIALIZATION_VERSION)
            {
                // Applies to every non-template station loaded from data older than version 5,
                // including -1 when the version entry was absent.
                if (!IsTemplate)
                {
                    // Generate warning message to recommend that user review any new SA property settings
                    // enumerate the satellite networks
                    StringBuilder msg = new StringBuilder();
                    msg.Append(CoreResource.ResourceManager.GetString("DeprecatedSAProperties"));
                    // Collects this station's networks with ITGW2Waveform presets, comma-joined;
                    // the review sentence is added only when at least one exists, so networks SAT1
                    // and SAT2 end the message with "SAT1,SAT2.".
                    string[] answer = ContainingNetworks.Where(network => network.Preset is ITGW2Waveform).Select(net => net.Name).ToArray();
                    string affectedNetworks = string.Join(",", answer);
                    if (affectedNetworks.Length > 0)
                    {
                        msg.Append(CoreResource.ResourceManager.GetString("ReviewSAProperties"));
                        msg.Append(affectedNetworks);
                        msg.Append(".");
                    }
                    PlatformServices.UserNotificationService.AddNotification(this, msg.ToString(), UserNotificationMessageType.Warning);
                }
            }
        }

        /// <summary>
        /// Loads net switches from XML separately, since FromXml does not read them.
        /// </summary>
        public void NetSwitchesFromXml(XmlNode parentNode)
        {
            m_netSwitches.FromXml(parentNode);
        }
        #endregion // serialization

        #region IImportableFromXML members
        /// <summary>
        /// After the base export, finds this station's Station element by Name and appends the
        /// RF-7800S data to it; when no such element exists, nothing more is written.
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            base.ToXml(parentNode);

            XmlNode stationNode = parentNode.SelectSingleNode(string.Format("Station[Name='{0}']", this.Name));
            if (stationNode != null)
            {
                // Export the Password. This value is encrypted, so we use
                // it directly rather than translating.
                XmlDocument doc = parentNode.OwnerDocument;
                XmlElement passwordNode = doc.CreateElement(XML_RADIO_PASSWORD);
                passwordNode.InnerText = this.Password;
                stationNode.AppendChild(passwordNode);

                // RoleIDLists are child elements of Station node
                m_roleIDs.ToXml(stationNode);

                // The config element gets the station name as its id, and its children are
                // appended in a fixed order: headset, general, ascii-remote, USB host, net
                // switches, then features.
                XmlElement configNode = doc.CreateElement(XML_CONFIG_NODE);
                XmlAttribute configNodeIdAttribute = doc.CreateAttribute(XML_ID_ATTR);
                configNodeIdAttribute.Value = m_name;
                configNode.Attributes.Append(configNodeIdAttribute);
                m_headsetAudio.ToXml(configNode);
                m_general.ToXml(configNode);

                if (!IsLeaderRadio)
                {
                    XmlElement remoteNode = doc.CreateElement(XML_ASCII_REMOTE_NODE);
                    XmlAttribute enableAttr = doc.CreateAttribute(XML_ENABLE_ATTR);
                    enableAttr.Value = BooleanTranslator.BooleanToTrueFalse(m_asciiRemote);
                    remoteNode.Attributes.Append(enableAttr);
                    configNode.AppendChild(remoteNode);
                }

                m_USBHost.ToXml(configNode);
                m_netSwitches.ToXml(configNode);

                // Allow features to export independently
                foreach (IPlugin feature in Features)
                {
                    // A feature is exported only when it is both IExportableToXml and an
                    // AbstractStationFeature; others are skipped without notice.
                    IExportableToXml featureToXml = feature as IExportableToXml;
                    AbstractStationFeature asf = featureToXml as AbstractStationFeature;

                    if (asf != null)
                    {
                        featureToXml.ToXml(configNode);
                    }
                }

                stationNode.AppendChild(configNode);
            }
        }

        /// <summary>
        /// Reads a Station element back. It returns true only when Name, the password element,
        /// config and ascii-remote all exist and each sub-import succeeds. A missing part lowers
        /// the result but does not stop the remaining steps. The station name is upper-cased on
        /// import.
        /// </summary>
        public virtual bool FromXml(XmlNode node)
        {
            bool retval = true;
            XmlNode nameNode = node.SelectSingleNode("Name");
            retval &= (nameNode != null);
            if (nameNode != null)
            {
                this.Name = nameNode.InnerText.ToUpper();
            }
            XmlNode passwordNode = node.SelectSingleNode(XML_RADIO_PASSWORD);
            retval &= (passwordNode != null);
            // The password is assigned only when it differs from the current one.
            if (passwordNode != null && Password != passwordNode.InnerText)
            {
                Password = passwordNode.InnerText;
            }

            XmlNode configNode = node.SelectSingleNode(XML_CONFIG_NODE);
            retval &= (configNode != null);
            if (configNode != null)
            {
                retval &= m_headsetAudio.FromXml(configNode);
                retval &= m_general.FromXml(configNode);
                XmlNode remoteNode = configNode.SelectSingleNode(XML_ASCII_REMOTE_NODE);
                retval &= (remoteNode != null);
                if (remoteNode != null)
                {
                    m_asciiRemote = BooleanTranslator.TrueFalseToBoolean(remoteNode.Attributes[XML_ENABLE_ATTR].Value);
                }
                // Role IDs and net switches are not read here; net switches come in through
                // NetSwitchesFromXml.
                retval &= m_USBHost.FromXml(configNode);
            }
            return retval;
            
        }
        #endregion // IImportableFromXML Members

        #region INetSwitchTDMASynch Members

        /// <summary>
        /// Passes TDMA consistency checking of the named net's switches to NetSwitches, with fix
        /// passed through unchanged.
        /// </summary>
        public List<string[]> CheckNetSwitchesAgainstTDMA(string netName, string tdma, bool fix)
        {
            return m_netSwitches.CheckNetSwitchesAgainstTDMA(netName, tdma, fix);
        }

        #endregion

        #region IKeyManaged Members

        /// <summary>
        /// Key addition and removal only adjust the key size accounting in PlanSizeData;
        /// OnContainingNetworkRemoved calls KeyRemoved when it releases a network's key.
        /// </summary>
        public void KeyAdded(TorteMex.PPS.CPA.Contracts.ITEK key)
        {
            PlanSizeData.KeyAdded(key);
        }

        public void KeyRemoved(TorteMex.PPS.CPA.Contracts.ITEK key)
        {
            PlanSizeData.KeyRemoved(key);
        }

        [Browsable(false)]
        public virtual List<ISupportedKeyType> SupportedKeyTypes
        {
            // Builds a new list on each read. Leader radios get three types (AES256, CITADEL128,
            // CITADEL256), and other radios also get AES128 first. Each type receives the same
            // empty preset list.
            get
            {
                List<ISupportedKeyType> retList = new List<ISupportedKeyType>();
                SupportedKeyType supportedKeyType = null;
                List<string> ckPresets = new List<string>();

                if (!IsLeaderRadio)
                {
                    supportedKeyType = new SupportedKeyType(TEKType.AES128, "AES128", "AES 128", "AES",
                        SupportedKeyState.Allowed, 128, 16, 2, "0123456789ABCDEF");
                    supportedKeyType.AddSupportedItems(ckPresets);
                    retList.Add(supportedKeyType);
                }

                supportedKeyType = new SupportedKeyType(TEKType.AES256, "AES256", "AES 256", "AES", SupportedKeyState.Allowed, 
                    256, 16, 2, "0123456789ABCDEF");
                supportedKeyType.AddSupportedItems(ckPresets);
                retList.Add(supportedKeyType);
                
                supportedKeyType = new SupportedKeyType(TEKType.CITADEL128, "CITADEL128", "Citadel 128", "CIT", SupportedKeyState.Allowed, 
                    128, 16, 1, "0123456789ABCDEF");
                supportedKeyType.AddSupportedItems(ckPresets);
                retList.Add(supportedKeyType);
                
                supportedKeyType = new SupportedKeyType(TEKType.CITADEL256, "CITADEL256", "Citadel 256", "CIT", SupportedKeyState.Allowed, 
                    256, 16, 2, "0123456789ABCDEF");
                supportedKeyType.AddSupportedItems(ckPresets);
                retList.Add(supportedKeyType);
                return retList;
            }
        }

        #endregion // IKeyMananged

        /// <summary>
        /// When the type converter is a SimpleConverter that supports properties, every browsable
        /// property is marked reportable in detailed mode before the base builds the name-value
        /// pairs.
        /// </summary>
        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            Type type = this.GetType();

            TypeConverter converter = this.GetTypeConverterForCurrentType();

            if (converter is SimpleConverter && converter.GetPropertiesSupported())
            {
                SimpleConverter propertiesConverter = (SimpleConverter)converter;

                foreach (PropertyDescriptor descriptor in propertiesConverter.GetListProperties(null, this, new BrowsableAttribute(true)))
                {

                    this.SetAttribute(descriptor.Name, new ReportableAttribute(DisplayMode.Detailed));
                }
            }
            return base.GenerateReportableNameValuePairs();
        }


        #region ISupportKeys

        /// <summary>
        /// Implemented by each concrete station. Program calls it only after plan validation shows
        /// no anomalies or the user accepts them, passing the RF-7800S stations found among the
        /// assets.
        /// </summary>
        abstract public void LaunchProgrammer(XmlDocument planData, IProgrammingStatus statusRecipient, IEnumerable<IStation> stationList);

        #endregion

        #region Recalc Plan Size flag used for early version plan migration
        /// <summary>
        /// Set by the version 1 serialization path and cleared by the first
        /// OnDeserializationComplete call; because it is static, it spans all stations loaded
        /// together.
        /// </summary>
        static bool s_recalcPlanSize = false;
        #endregion // Recalc Plan Size flag used for early version plan migration
    }
}
