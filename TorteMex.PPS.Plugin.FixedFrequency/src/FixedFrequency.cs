/*
 * Implements the fixed-frequency line-of-sight waveform plugin on top of AbstractWaveformManager.
 * It decides whether a station may join a network, requiring an installed AES-256 key when certain
 * station families would share a network and rejecting clashes with connectivity topologies. When
 * stations are added or removed, it registers or unregisters the network key and reruns rules when
 * membership crosses between 254 and 255. It imports settings from two XML forms and adjusts
 * deserialized state in a fixed order: the constructor reads the version,
 * PerformPostDeserializationModifications renames the key property,
 * OnObjectDeserializationComplete caches the home screen, and OnDeserializationComplete remaps it.
 * Comsec, wireless IP, telephony and baud-rate calls are forwarded to feature objects held in the
 * property bag.
 */
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using System.Xml;


namespace TorteMex.PPS.Plugin.FixedFrequency
{
    /// <summary>
    /// Fixed Frequency/LOS Waveform Plugin
    /// </summary>
    [Serializable]
    public class FixedFrequency : AbstractWaveformManager, IFixedFrequencyLOSWaveform, IComsecHelper, IWIPHelper, ITelephony2, ITelephony, IAdvancedBaudRate, IKeySlotConsumer, IImportableFromXML, IImportableFromInterchange
    {
        #region Constants

        /// <summary>
        /// Preset type name passed to the base constructor by the default constructor.
        /// </summary>
        private const string PRESET_TYPE = "Fixed Frequency/LOS";
        private const string ASSEMBLY_NAME = "TorteMex.PPS.Plugin.FixedFrequency";
        private const string SCHEMA_NAME = "FixedFrequency.xml";
        /// <summary>
        /// Radio identifiers used as switch cases in GetTransform: the six non-7800 IDs select the
        /// FIII transform, and the two 7800 IDs select the HCDR transform.
        /// </summary>
        private const int RADIO_ID_152_HH = 3;
        private const int RADIO_ID_310MHH = 6;
        private const int RADIO_ID_117GMP = 2;
        private const int RADIO_ID_7800MMP = 9;
        private const int RADIO_ID_152A = 14;
        private const int RADIO_ID_7800MHH = 16;
        private const int RADIO_ID_RF340MMP_CH1 = 30;
        private const int RADIO_ID_RF340MMP_CH2 = 31;
        /// <summary>
        /// Property-bag keys whose values are feature objects; the delegating members below fetch
        /// them by these names and cast them to the matching interface.
        /// </summary>
        private const string FEATURE_BAUD_RATE = "BaudRate";
        private const string FEATURE_COMSEC_HLPR = "ComsecHelper";
        private const string FEATURE_TELEPHONY = "Telephony";
        private const string FEATURE_WIRELESS_IP = "WirelessIP";
        /// <summary>
        /// Names of ordinary property-bag parameters read and written during deserialization and
        /// station handling.
        /// </summary>
        private const string PARAM_CHANNEL_ACCESS = "ChannelAccess";
        private const string PARAM_DIR_CALLING = "DirectedCalling";
        private const string PARAM_LEGACY_MODE = "LegacyMode";
        private const string PARAM_BRIDGING = "Bridging";
        /// <summary>
        /// Station and plugin friendly names. Callers compare them by exact equality, StartsWith or
        /// Contains, depending on the method, so the same constant can match differently in each
        /// place.
        /// </summary>
        private const string FRIENDLY_NAME_7800MMP = "RF-7800M-MP";
        private const string FRIENDLY_NAME_7800MHH = "RF-7800M-HH";
        private const string FRIENDLY_NAME_7800S = "RF-7800S";
        private const string FRIENDLY_NAME_7850A = "RF-7850A";
        /// <summary>
        /// Version prefixes matched with StartsWith against plugin versions. Any version beginning
        /// with this text counts as a match, for example "1.0.7".
        /// </summary>
        private const string FIRST_7800MMP_VERSION = "1.0.";
        private const string FIRST_7800MHH_VERSION = "1.0.";
        /// <summary>
        /// Property key of the home screen setting that OnDeserializationComplete remaps from the
        /// old status names to the page names.
        /// </summary>
        private const string DEFAULT_HOME_SCREEN = "DEFAULT_HOME_SCREEN";

        #endregion
        #region Fields

        /// <summary>
        /// GetObjectData writes SERIALIZATION_VERSION under this key, and the deserialization
        /// constructor reads it back and accepts only Version_1 or Version_2.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "FixedFrequencySerializationVersion";
        private const int SERIALIZATION_VERSION = 2;
        /// <summary>
        /// Each file name starts with a backslash because GetTransform appends it straight onto
        /// m_workingDirectory with no separator.
        /// </summary>
        private const string FIII_TRANSFORM_FILENAME = "\\FIII_FFLOS.xslt";
        private const string HCDR_TRANSFORM_FILENAME = "\\HCDR_FFLOS.xslt";

        /// <summary>
        /// Guard that lets the body of OnDeserializationComplete run only once per instance, even
        /// if the framework and PPS both invoke it.
        /// </summary>
        private bool m_HasOnDeserializationCompleteBeenInvoked = false;
        /// <summary>
        /// Home screen value captured on the first OnObjectDeserializationComplete pass, before
        /// OnDeserializationComplete maps it to PAGE1_STATUS or PAGE2_STATUS.
        /// </summary>
        private string oldDefaultHomeScreen = string.Empty;
        /// <summary>
        /// Stays -1 when the stream has no version entry. In that case the Version_1 property
        /// rename in PerformPostDeserializationModifications does not fire.
        /// </summary>
        private int m_deserializedVersion = -1;

        #endregion
        #region Construction / Initialization
        
        /// <summary>
        /// Default plugin constructor. Derivations of the Plugin class must implement 
        /// a public default constructor.
        /// 
        /// This method calls base constructor to register plugin with the PPS framework.
        /// </summary>
        public FixedFrequency()
            : base(PRESET_TYPE)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">The object to clone</param>
        public FixedFrequency( FixedFrequency other )
            : base ( other )
        {
            // Note: Data members will be copied by framework clone method
        }

        #endregion

        #region IPlugin members


        /// <summary>
        /// Creates a copy of an existing FixedFrequency object.  
        /// </summary>
        /// <returns>Object - a clone of the FixedFrequency object</returns>
        public override object Clone()
        {
            // Builds the clone through the copy constructor, so the copy is a FixedFrequency and
            // keeps this class's overrides.
            return new FixedFrequency(this);
        }

        #endregion IPlugin members

        #region Serialization & Deserialization Handlers

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FixedFrequency( SerializationInfo info, StreamingContext context ) : base (info, context)
        {
            // A stream written without the version entry makes GetInt32 throw
            // SerializationException. The catch below logs it and leaves m_deserializedVersion at
            // -1, so such streams still load.
            try
            {
                m_deserializedVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
                // Only the two known versions pass. A stream stamped with any other number, such
                // as 3, is rejected with UnsupportedObjectVersionException.
                if (m_deserializedVersion != (int)SerializationVersion.Version_1 && m_deserializedVersion != (int)SerializationVersion.Version_2)
                    throw new UnsupportedObjectVersionException(this.GetType(), m_deserializedVersion);
            }
            catch (SerializationException e)
            {
                // Silently ignore version info (which was added later)
                // unless triggered by an unsupported version
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// GetObjectData member of the ISerializable interface.
        /// Called by the .Net Framework when the waveform is serialized.
        /// This method adds extra data that is needed to support 
        /// unforeseen versions of this waveform in the future.
        /// </summary>
        /// <param name="info">
        /// The SerializationInfo object that will hold the data members for serialization.
        /// This object is created by the .Net framework.
        /// </param>
        /// <param name="context">
        /// The StreamingContext object. Again, this object is created by the .Net framework.
        /// </param>
        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {         
            // call the abstract waveform implemenation first so plugins
            // can override & ignore accordingly.
            base.GetObjectData( info, context );

            // serialize the serialization version
            info.AddValue( SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION );
        }
        #endregion

        #region Object Manipulators

        /// <summary>
        /// Checks whether the station may be added to the network, requiring an AES-256 key
        /// where a 7800M station and a 7800S station share the network.
        /// </summary>
        public override bool CanAddStationToNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            // The base rules decide first. The AES check below runs only when the base allows the
            // station, so a base rejection keeps the base's reason.
            bool ok = base.CanAddStationToNetwork(network, station, context, ref reason);

            if (ok)
            {
                bool aesKeyNeeded = false;
                // Both flags look at installed product-identifier plugins, not at the station. If
                // both match, the 7800MMP branch wins because of the else-if below.
                bool is7800MMPPlugin = IsProductIdentifierPlugin(FRIENDLY_NAME_7800MMP, FIRST_7800MMP_VERSION);
                bool is7800MHHPlugin = IsProductIdentifierPlugin(FRIENDLY_NAME_7800MHH, FIRST_7800MHH_VERSION);

                if (is7800MMPPlugin)
                {
                    // True when the station's name equals the given family name and the network
                    // already holds a member whose name contains the 7800S name, or the reverse
                    // case (see IsAESKeyNeeded).
                    aesKeyNeeded = IsAESKeyNeeded(station, network, FRIENDLY_NAME_7800MMP);
                }
                else if (is7800MHHPlugin)
                {
                    aesKeyNeeded = IsAESKeyNeeded(station, network, FRIENDLY_NAME_7800MHH);
                }

                if (aesKeyNeeded)
                {
                    bool keyFound = false;
                    // Any AES256 key held by the key manager satisfies the rule. The loop does not
                    // look at which key this network is actually configured with.
                    foreach (ITEK key in this.PlatformServices.KeyManager.Keys)
                    {
                        if (key.KeyType == TEKType.AES256)
                        {
                            keyFound = true;
                        }
                    }

                    if (!keyFound)
                    {
                        if (is7800MMPPlugin)
                        {
                            // The rejection message depends on which product-identifier plugin
                            // matched, so the user is told which station pairing needs the key.
                            reason = ResourceManager.GetString("AES256KeyRequired");
                        }
                        else if (is7800MHHPlugin)
                        {
                            reason = ResourceManager.GetString("AES256KeyRequired_7800MHH_7800S");
                        }
                        // Turning ok to false is the only way this override adds a rejection on
                        // top of the base result.
                        ok = false;
                    }
                }
            }

            return ok;
        }

        /// <summary>
        /// True if any installed product-identifier plugin has a friendly name starting with the
        /// given prefix and a version starting with the given prefix. For example, version "1.0.3"
        /// matches "1.0." but "1.1.0" does not.
        /// </summary>
        private bool IsProductIdentifierPlugin(string pluginFriendlyName, string firstPluginVersion)
        {
            return PlatformServices.PluginStore.ProductIdentifierPlugins.Any(plugin =>
                ((IPlugin)plugin).FriendlyName.StartsWith(pluginFriendlyName) &&
                ((IPlugin)plugin).Version.StartsWith(firstPluginVersion));
        }

        /// <summary>
        /// Example: adding a station named exactly the 7800MMP name to a network whose members
        /// include a name containing the 7800S name returns true. Adding a station whose name
        /// starts with the 7800S name to a network with a member containing the 7800MMP name also
        /// returns true. Every other station returns false.
        /// </summary>
        private bool IsAESKeyNeeded(IStation station, INetwork network, string stationFriendlyName)
        {
            bool needed = false;
            if (station.FriendlyName == stationFriendlyName)
            {
                needed = DoesNetworkContainStationType(network, FRIENDLY_NAME_7800S);
            }
            else if (station.FriendlyName.StartsWith(FRIENDLY_NAME_7800S))
            {
                needed = DoesNetworkContainStationType(network, stationFriendlyName);
            }
            return needed;
        }

        private bool DoesNetworkContainStationType(INetwork network, string friendlyName)
        {
            // Substring match, so any member whose friendly name contains the given name counts,
            // including names with suffixes.
            return network.MemberStations.Any(memberStation => memberStation.FriendlyName.Contains(friendlyName));
        }

        /// <summary>
        /// Skipped entirely for stations that report doing their own connectivity check. Otherwise
        /// it first checks the topology the add is happening in, then every other connectivity
        /// topology in the plan that holds both this station and this network. It stops at the
        /// first conflict it finds.
        /// </summary>
        protected override bool PerformConnectivityCheckForStationAddedToNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            bool ok = true;

            if (!AbstractWaveform.DoesStationPerformOwnConnectivityCheck(station))
            {
                //if the view associated is nothing then we are check connectivity at geographic where we allow all types
                //if we are given a topology check it to see what kind it is
                if (context != null && context.IsConnectivity)
                {
                    // Within a connectivity view, a station may belong to only one network shown
                    // in that view. Networks whose preset is an IIntLANWaveform are exempt from
                    // this rule.
                    foreach (INetwork containingNetwork in station.ContainingNetworks)
                    {
                        if (!(containingNetwork.Preset is IIntLANWaveform) &&
                            context.Networks.Contains(containingNetwork))
                        {
                            ok = false;
                            reason = ResourceManager.GetString("ReasonConnectivityView");
                            break;
                        }
                    }
                }

                List<Type> networkType = new List<Type>();
                if (ok)
                {
                    // The context topology is skipped by reference because the block above already
                    // checked it. Only connectivity topologies that contain both the station and
                    // the network are examined.
                    foreach (ITopology topology in PlatformServices.DataManager.PlanTopologies)
                    {
                        if (topology.Stations.Contains(station) &&
                            topology.Networks.Contains(network) &&
                            topology.IsConnectivity &&
                            !object.ReferenceEquals(topology, context))
                        {
                            //keep track of the network type
                            networkType = new List<Type>();
                            networkType.Add(network.Preset.GetType());

                            foreach (INetwork containingNetwork in station.ContainingNetworks)
                            {
                                if (!(containingNetwork.Preset is IIntLANWaveform) &&
                                    topology.Networks.Contains(containingNetwork))
                                {
                                    ok = false;
                                    // The reason names the conflicting topology. The break leaves
                                    // the inner loop, and the check after it leaves the outer
                                    // loop, so only the first conflict is reported.
                                    reason = string.Format(ResourceManager.GetString("ReasonOtherConnectivityView"), topology.Name);
                                    break;
                                }
                            }

                            //If the station is involved in another topology and has problems there dont 
                            //bother checking the rest
                            if (!ok)
                                break;

                        }
                    }
                }
            }

            return ok;
        }

        protected override void HandleStationAdded(INetwork sender, IStation station)
        {

            //Get the key name and the algorithm for later checks

            String currentAlgorithm = m_propertyBag.HasProperty("CryptoAlgorithm") ? GetStringEnum("CryptoAlgorithm").Value : string.Empty;

            // Algorithm and key are captured before the base call. The comparison further down can
            // then tell whether either changed while the base handled the addition.
            String currentKey = m_propertyBag.HasProperty("KeyName") ? GetStringEnum("KeyName").Value : string.Empty;

            base.HandleStationAdded(sender, station);
            
            // The count is taken after the base call, so it already includes the station just
            // added.
            List<IStation> newStations = new List<IStation>(sender.MemberStations);
            int stationCount = newStations.Count;

            // The first station in the network registers the network key and skips the remaining
            // checks.
            if (stationCount == 1)
            {
                RegisterKey();
                return;
            }

            //Re-register the key if there is already a station of this type and there is a change to the key or algorithm
            if (station.FriendlyName.StartsWith(FRIENDLY_NAME_7800S) && ((currentAlgorithm != GetStringEnum("CryptoAlgorithm").Value) ||
                (currentKey != GetStringEnum("KeyName").Value)))
            {
                // Reached only when the added station's name starts with the 7800S name and the
                // algorithm or key differs from the captured values. The comsec helper is told the
                // key changed, and the size check below is skipped.
                KeyNameChanged();
                return;
            }

            // Rules rerun only when membership reaches exactly 255, mirroring the 254 check on
            // removal. For example, going from 254 to 255 triggers the rules, while going from 255
            // to 256 does not.
            if (stationCount == 255 && PropertyBag.HasProperty(PARAM_DIR_CALLING))
            {
                ExecuteRules();
            }
        }

        protected override void HandleStationRemoved(INetwork sender, IStation station)
        {
            base.HandleStationRemoved(sender, station);
            
            List<IStation> newStations = new List<IStation>(sender.MemberStations);
            int stationCount = newStations.Count;

            // Removing the last station releases the key that was registered when the first
            // station was added.
            if (stationCount == 0)
            {
                UnregisterKey();
                return;
            }

            // Counterpart of the 255 check in HandleStationAdded: dropping from 255 to 254 reruns
            // the directed-calling rules.
            if (stationCount == 254 && PropertyBag.HasProperty(PARAM_DIR_CALLING))
            {
                ExecuteRules();
            }
        }
        
        /// <summary>
        /// Base registration runs first. Then each numeric property gets a matching editor and
        /// viewer, and AudioPromptInterval also gets a type converter so it is handled as hours,
        /// minutes and seconds.
        /// </summary>
        protected override void InitializePropertyEditors()
        {
            base.InitializePropertyEditors();

            SetAttribute("TxFrequency", new Plugin.SPG.Editors.PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("TxFrequency", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.DecimalPropertyViewer)));

            SetAttribute("RxFrequency", new Plugin.SPG.Editors.PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("RxFrequency", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.DecimalPropertyViewer)));

            SetAttribute("CTCSSTxCustomTone", new Plugin.SPG.Editors.PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("CTCSSTxCustomTone", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.DecimalPropertyViewer)));

            SetAttribute("CTCSSRxCustomTone", new Plugin.SPG.Editors.PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("CTCSSRxCustomTone", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.DecimalPropertyViewer)));

            SetAttribute("AudioPromptInterval", new Plugin.SPG.Editors.PropertyEditorAttribute("HoursMinutesSecondsPropertyEditor"));
            SetAttribute("AudioPromptInterval", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.HoursMinutesSecondsPropertyViewer)));
            SetAttribute("AudioPromptInterval", new System.ComponentModel.TypeConverterAttribute(typeof(HoursMinutesSecondsTypeConverter)));

            SetAttribute("AudioPromptRange", new Plugin.SPG.Editors.PropertyEditorAttribute("IntegerPropertyEditor"));
            SetAttribute("AudioPromptRange", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.IntegerPropertyViewer)));
            
            SetAttribute("InVolAdjust", new Plugin.SPG.Editors.PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("InVolAdjust", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.DecimalPropertyViewer)));
            
            SetAttribute("OutVolAdjust", new Plugin.SPG.Editors.PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("OutVolAdjust", new Plugin.SPG.Viewers.PropertyViewerAttribute(typeof(Plugin.SPG.Viewers.DecimalPropertyViewer)));
        }

        /// <summary>
        /// Initialize this instance with data from the specified node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="nsmgr">The namespace manager.</param>
        /// <remarks>
        /// AI-18419
        /// The interchange will pass in a KeyNumber for any radio.  The FixedFrequency waveform needs to adapt accordingly.
        /// Therefore, it looks at the associated network's stations to determine if a 7800MMP is present and sets the values accordingly.
        /// <br>AI-18593</br>
        /// Morale Channel is set as "DATA" for a 7800MMP and "VOICE/DATA" otherwise.
        /// </remarks>
        public void FromXml(XmlNode parentNode, XmlNamespaceManager nsmgr)
        {

            // Exact-name test against the associated network's members. It decides both the
            // InfoType value and how Modulation text is mapped below.
            bool is7800MMP = GetAssociatedNetwork().MemberStations.Any(s => s.FriendlyName == FRIENDLY_NAME_7800MMP);

            // The warning option is saved and switched to disabled, so the many SetProperty calls
            // below raise no warning dialogs. It is restored at the end of the method.
            AbstractWaveformManagerConfigOption config = (AbstractWaveformManagerConfigOption)GetConfigurationObject();
            AbstractWaveformManagerConfigOption.WarningDialogOptions holdWarning = config.WarningDialogOption;
            config.WarningDialogOption = AbstractWaveformManagerConfigOption.WarningDialogOptions.DisableWarningDialogs;
            XmlNode node;

            //Set crypto mode
            node = parentNode.SelectSingleNode("int:CryptoMode", nsmgr);
            // Each block below runs only when its element is present. A missing element leaves the
            // existing property value unchanged.
            if (node != null)
            {
                StringEnum cm = new StringEnum();
                cm.ResourceMgr = ResourceManager;
                // "CITADEL" maps to CitadelI, and text equal to the localized CryptoNone string
                // maps to CryptoNone. Each StringEnum is given a single option, so only the
                // imported value can be selected.
                if (node.InnerText == "CITADEL")
                {
                    cm.OptionSet.Add("CitadelI");
                    cm.Value = "CitadelI";
                }
                else if (node.InnerText == ResourceManager.GetString("CryptoNone"))
                {
                    cm.OptionSet.Add("CryptoNone");
                    cm.Value = "CryptoNone";
                }

                // Actual loaded IL so dont allow movement
                SetProperty("CryptoAlgorithm", cm, true);
            }

            //Set Key
            node = parentNode.SelectSingleNode("int:KeyNumber", nsmgr);
            if (node != null)
            {
                StringEnum cm = new StringEnum();
                // The key name is taken verbatim as both the only option and the value.
                cm.OptionSet.Add(node.InnerText);
                cm.Value = node.InnerText;
                SetProperty("KeyName", cm);

            }

            //Set Rx Freq
            node = parentNode.SelectSingleNode("int:RXFreq", nsmgr);
            if (node != null)
            {
                // If the text does not parse, TryParse sets freq to 0 and 0 is still stored. For
                // example, an RXFreq of "abc" gives an RxFrequency of 0.
                double freq = 0;
                double.TryParse(node.InnerText, out freq);
                // Actual loaded IL so dont allow movement
                SetProperty("RxFrequency", freq, true);
            }
            //Set Tx Freq
            node = parentNode.SelectSingleNode("int:TXFreq", nsmgr);
            if (node != null)
            {
                double freq = 0;
                double.TryParse(node.InnerText, out freq);
                // Actual loaded IL so dont allow movement
                SetProperty("TxFrequency", freq, true);
            }

            // InfoType is always written, whether or not any element was present: "DATA" when a
            // 7800MMP member exists, "VOICE/DATA" otherwise.
            string info = "VOICE/DATA";
            if (is7800MMP)
            {
                info = "DATA";
            }

            StringEnum infoStr = new StringEnum();
            infoStr.ResourceMgr = ResourceManager;
            infoStr.OptionSet.Add(info);
            infoStr.Value = info;
            // Actual loaded IL so dont allow movement
            SetProperty("InfoType", infoStr, true);

            //Set export to interchange.
            StringEnum ssn = new StringEnum();
            ssn.ResourceMgr = ResourceManager;
            ssn.OptionSet.Add("GeneralParamEnabled"); // used for both General (Disabled) and Export (Enabled)
            ssn.Value = "GeneralParamEnabled"; // used for both General and Export
            SetProperty("ExportToInterchange", ssn);

            //Set modulation
            node = parentNode.SelectSingleNode("int:Modulation", nsmgr);
            // Non-7800MMP networks take the modulation text as AnalogModMode unchanged. 7800MMP
            // networks translate it into ModulationMode instead.
            if (node != null)
            {
                StringEnum str = new StringEnum();
                str.ResourceMgr = ResourceManager;
                //Set the modulation type if a 7800MMP type. Otherwise use the analog modulation as given
                if ( ! is7800MMP )
                {
                    str.OptionSet.Add(node.InnerText);
                    str.Value = node.InnerText;
                    // Actual loaded IL so dont allow movement
                    SetProperty("AnalogModMode", str, true);
                }
                else
                {
                    //Set string to one of two options. Set the other
                    //to a default.
                    string type = (node.InnerText == "AM" ? "ASK" : "FSK");

                    // "AM" becomes ASK, and any other text, such as "FM", becomes FSK. Only ASK
                    // also pins OptionCode to the single option "202", with its owner property and
                    // waveform set.
                    if (type == "ASK")
                    {
                        //These are on High Rate ASK Channels and note we don't check for a 
                        //connector here going the other direction.
                        StringEnum secFreq = new StringEnum();
                        secFreq.ResourceMgr = ResourceManager;
                        secFreq.OptionSet.AddOptions("202");
                        secFreq.Value = "202";
                        secFreq.OwnerPropertyName = "OptionCode";
                        secFreq.OwnerWaveform = this;
                        SetProperty("OptionCode", secFreq, true);
                    }

                    str.OptionSet.Add(type);
                    str.Value = type;
                    // Actual loaded IL so dont allow movement
                    SetProperty("ModulationMode", str, true);
                }

            }
            // Restores the warning option saved at the start of the method.
            config.WarningDialogOption = holdWarning;
        }
        #endregion

        #region Serialization  

        /// <summary>
        /// PerformPostDeserializationModifications is the first method called after this object has 
        /// been loaded from disk, and before the .Net Framework calls the IDeserializationCallback.OnDeserializationComplete method.
        /// PPS also calls return this method at the very end of the deserialization process, as the last
        /// step in the ApplyDeserializationData method used to call the waveform's OnDeserializationComplete method.
        /// </summary>
        protected override void PerformPostDeserializationModifications()
        {
            // Streams marked Version_1 rename KeyName to TekID, but only when the product named in
            // the check is installed. Streams with no version entry (-1) or Version_2 keep
            // KeyName.
            base.PerformPostDeserializationModifications();
            if (m_deserializedVersion == (int)SerializationVersion.Version_1 && IsProductInstalled("Falcon III CPA"))
                m_propertyBag.RenameProperty("KeyName", "TekID");
        }
        protected override void OnObjectDeserializationComplete()
        {
            // Read before the base call because the base sets IsObjectDeserializationComplete,
            // which would hide that this is the first pass.
            bool firstPassThrough = !IsObjectDeserializationComplete;
            base.OnObjectDeserializationComplete();
            //cache the default home screen property
            if(firstPassThrough)
            {
                // The cached value is compared later in OnDeserializationComplete to choose the
                // matching page-based home screen.
                StringEnum homeScreen = (StringEnum)GetProperty(DEFAULT_HOME_SCREEN);
                if (homeScreen != null)
                {
                    oldDefaultHomeScreen = homeScreen.Value;
                }
            }
        }

        public override void OnDeserializationComplete()
        {        
            // Captured before any base call because base.OnDeserializationComplete sets
            // IsDeserializationComplete, which would hide that this is the first pass.
            bool firstPassThrough = !IsDeserializationComplete;
            if (!m_HasOnDeserializationCompleteBeenInvoked)
            {
                m_HasOnDeserializationCompleteBeenInvoked = true;

                bool executeRules = false;
                bool resurrectMACA = false;

                // A stored ChannelAccessMACA2 value is noted before the base call, so it can be
                // restored as ChannelAccessMACA afterwards when that option exists.
                if (PropertyBag != null && PropertyBag.HasProperty(PARAM_CHANNEL_ACCESS))
                    if (PropertyBag.GetProperty(PARAM_CHANNEL_ACCESS).ToString() == "ChannelAccessMACA2")
                        resurrectMACA = true;

                // Algorithm and key are captured before the base call so a change made during it
                // can be detected and reported below.
                String currentAlgorithm = m_propertyBag.HasProperty("CryptoAlgorithm") ? GetStringEnum("CryptoAlgorithm").Value : string.Empty;

                String currentKey = m_propertyBag.HasProperty("KeyName") ? GetStringEnum("KeyName").Value : string.Empty;

                base.OnDeserializationComplete();

                if (PropertyBag != null && PropertyBag.HasProperty(PARAM_CHANNEL_ACCESS) && GetStringEnum(PARAM_CHANNEL_ACCESS).OptionSet.Contains("ChannelAccessMACA"))
                {
                    if (resurrectMACA == true)
                    {
                        // Reviving MACA also gives LegacyMode both options, sets it to disabled,
                        // and marks the rules to run once at the end.
                        GetStringEnum(PARAM_CHANNEL_ACCESS).Value = "ChannelAccessMACA";
                        GetStringEnum(PARAM_LEGACY_MODE).OptionSet.AddOptions("GeneralParamDisabled", "GeneralParamEnabled");
                        GetStringEnum(PARAM_LEGACY_MODE).Value = "GeneralParamDisabled";
                        executeRules = true;
                    }
                }

                //AI-35084
                //Check to see if DTE/PPP FOrward to ppp enabled and selected Dte/PPP
                string pppForwarding = string.Empty;
                // Only the first feature named DTE/PPP is read. When its ForwardToPPP text
                // converts to true, Bridging is set to PPP. Convert.ToBoolean accepts "true" or
                // "false" in any case and throws FormatException on other text.
                foreach(IPlugin feature in this.Features)
                {
                    if (feature.FriendlyName == "DTE/PPP")
                    {
                        IAbstractWaveformFeature pppFeature = feature as IAbstractWaveformFeature;
                        if (pppFeature != null)
                        {
                            pppForwarding = pppFeature.GetPropertyValue("ForwardToPPP");
                        }

                        break;
                    }
                }

                if (!string.IsNullOrEmpty(pppForwarding) && Convert.ToBoolean(pppForwarding))
                {
                    GetStringEnum(PARAM_BRIDGING).Value = "PPP";
                }

                // Telephony was removed - but it's back
                if (PropertyBag != null && PropertyBag.HasProperty( FEATURE_TELEPHONY))
                    executeRules = true;

                // Rules run at most once here, when MACA was revived or a Telephony property
                // exists.
                if (executeRules)
                {
                    ExecuteRules();
                }         
   
                //AI-35301  RF-7800S-LR plugin replace RF-7800S plugin
                //Re-register the key if there is already a station of this type and there is a change to the key or algorithm 
                if(GetAssociatedNetwork().MemberStations.Any(station => station.FriendlyName == "RF-7800S-LR"))
                {
                    // Reached only when the network has a member with the exact friendly name
                    // tested above. If the base call changed the algorithm or key, the helper is
                    // told, and a notification lists the old and new algorithm (localized) and key
                    // names.
                    if ((currentAlgorithm != GetStringEnum("CryptoAlgorithm").Value ||
                        (currentKey != GetStringEnum("KeyName").Value)))
                    {
                        KeyNameChanged();
                        //Add an alert
                        PlatformServices.UserNotificationService.AddNotification(this,
                        string.Format(this.ResourceManager.GetString("NetworkKeyChanged"),
                        ResourceManager.GetString(currentAlgorithm),
                        currentKey,
                        ResourceManager.GetString(GetStringEnum("CryptoAlgorithm").Value),
                        GetStringEnum("KeyName").Value),
                        UserNotificationMessageType.Message);
                    }
                }

                //First pass through where importing from hera, set the default homescreen property
                if (firstPassThrough)
                {
                    // On the first pass, SIMPLE_STATUS maps to PAGE1_STATUS and ADVANCED_STATUS
                    // maps to PAGE2_STATUS, but only when both page options exist. Any other
                    // cached value leaves the property as it is.
                    StringEnum homeScreen = (StringEnum)GetProperty(DEFAULT_HOME_SCREEN);
                    if (homeScreen != null)
                    {
                        if (homeScreen.OptionSet.Contains("PAGE1_STATUS") && homeScreen.OptionSet.Contains("PAGE2_STATUS"))
                        {
                            if (oldDefaultHomeScreen == "SIMPLE_STATUS")
                            {
                                homeScreen.Value = "PAGE1_STATUS";
                                SetProperty(DEFAULT_HOME_SCREEN, homeScreen);
                            }
                            else if (oldDefaultHomeScreen == "ADVANCED_STATUS")
                            {
                                homeScreen.Value = "PAGE2_STATUS";
                                SetProperty(DEFAULT_HOME_SCREEN, homeScreen);
                            }
                            return;
                        }
                    }
                }
            }         
        }
        #endregion

        #region IFixedFrequency LOS Waveform Members

        /// <summary>
        /// Gets the path of the transform used for the specified radio.
        /// </summary>
        /// <param name="radioId">The radio identifier.</param>
        /// <returns>The transform path, or an empty string if the radio has none.</returns>
        public string GetTransform( int radioId )
        {
            // Example: radioId RADIO_ID_7800MMP gives m_workingDirectory followed by
            // "\HCDR_FFLOS.xslt". An ID not listed in the switch gives an empty string, which
            // callers can use to tell that the radio has no transform.
            string result;
            switch (radioId)
            {
                case RADIO_ID_117GMP:
                case RADIO_ID_152_HH:
                case RADIO_ID_310MHH:
                case RADIO_ID_152A:
                case RADIO_ID_RF340MMP_CH1:
                case RADIO_ID_RF340MMP_CH2:
                    result = m_workingDirectory + FIII_TRANSFORM_FILENAME;
                    break;
                case RADIO_ID_7800MMP:
                case RADIO_ID_7800MHH:
                    result = m_workingDirectory + HCDR_TRANSFORM_FILENAME;
                    break;
                default:
                    result = string.Empty;
                    break;
            }
            return result;
        }

        #endregion

        #region IComsecHelper Members

        /// <summary>
        /// The feature is looked up fresh on every access. It is null when the property is absent
        /// or does not implement IComsecHelper, and then each forwarding method below does nothing.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private IComsecHelper ComsecHelper
        {
            get
            {
                return GetProperty(FEATURE_COMSEC_HLPR) as IComsecHelper;
            }
        }

        public void BuildAlgorithmList(bool useNone)
        {
            if (ComsecHelper != null)
            {
                ComsecHelper.BuildAlgorithmList(useNone);
            }
        }
        public void BuildKeyList()
        {
            if (ComsecHelper != null)
            {
                ComsecHelper.BuildKeyList();
            }
        }
        public void BuildTypeList()
        {
            if (ComsecHelper != null)
            {
                ComsecHelper.BuildTypeList();
            }
        }

        public void SetValidAlgorithms(params string[] list)
        {
            if (ComsecHelper != null)
            {
                ComsecHelper.SetValidAlgorithms(list);
            }
        }

        public void KeyNameChanged()
        {
            if (ComsecHelper != null)
            {
                ComsecHelper.KeyNameChanged();
            }
        }
        public void UnregisterKey()
        {
            if (ComsecHelper != null)
            {
                ComsecHelper.UnregisterKey();
            }
        }
        public void RegisterKey()
        {
            if (ComsecHelper != null)
            {
                ComsecHelper.RegisterKey();
            }
        }
        /// <summary>
        /// Unlike the other members of this group, this checks the key manager directly instead of
        /// the helper, and it stops at the first key of the requested type.
        /// </summary>
        public bool IsKeyTypeAvailable(TEKType keyType)
        {
            bool isKeyTypeAvailable = false;
            foreach (ITEK key in this.PlatformServices.KeyManager.Keys)
            {
                if (key.KeyType == keyType)
                {
                    isKeyTypeAvailable = true;
                    break;
                }
            }
            return isKeyTypeAvailable;
        }

        #endregion

        #region IWIPHelper Members
        /// <summary>
        /// Forwards straight to the wireless IP feature object stored in the property bag, with no
        /// null check.
        /// </summary>
        public void SetIPAddress(string iPAddress)
        {
            ((IWIPHelper)GetProperty(FEATURE_WIRELESS_IP)).SetIPAddress(iPAddress);
        }
        public void ShowIPProperties(bool showGateway, bool showIPAddress, bool showSubnetMask)
        {
            ((IWIPHelper)GetProperty(FEATURE_WIRELESS_IP)).ShowIPProperties(showGateway, showIPAddress, showSubnetMask);
        }

        #endregion

        #region ITelephony2 Members

        /// <summary>
        /// Telephony and Telephony2 read the same property through two interfaces. A feature
        /// implementing only ITelephony still serves the ITelephony methods, while the ITelephony2
        /// members fall back to defaults.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private ITelephony Telephony { get { return GetProperty(FEATURE_TELEPHONY) as ITelephony; } }

        [System.ComponentModel.Browsable(false)]
        private ITelephony2 Telephony2 { get { return GetProperty(FEATURE_TELEPHONY) as ITelephony2; } }


        [System.ComponentModel.Browsable(false)]
        public List<IStation> TelephonyGatewayCandidates
        {
            get
            {
                // When no ITelephony2 feature exists, the defaults are an empty list here, false
                // for TelephonyInUse and 0 for NetworkPhoneExtension.
                List<IStation> result = new List<IStation>();
                ITelephony2 telephonyFeature = Telephony2;
                if (telephonyFeature != null)
                {
                    result = telephonyFeature.TelephonyGatewayCandidates;
                }
                return result;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool TelephonyInUse
        {
            get
            {
                bool result = false;
                ITelephony2 telephonyFeature = Telephony2;
                if (telephonyFeature != null)
                {
                    result = telephonyFeature.TelephonyInUse;
                }
                return result;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int NetworkPhoneExtension
        {
            get
            {
                int result = 0;
                ITelephony2 telephonyFeature = Telephony2;
                if (telephonyFeature != null)
                {
                    result = telephonyFeature.NetworkPhoneExtension;
                }
                return result;
            }
        }

        /// <summary>
        /// Each ITelephony method below is a no-op when the Telephony feature is missing.
        /// </summary>
        public void BuildStationList()
        {
            if (Telephony != null)
            {
                Telephony.BuildStationList();
            }
        }
        
        public void SetTelephonyGatewayCandidateList(INetwork network)
        {
            ITelephony2 telephonyFeature = Telephony2;
            if (telephonyFeature != null)
            {
                telephonyFeature.SetTelephonyGatewayCandidateList(network);
            }
        }

        public void HandlePhoneNumberChanged()
        {
            if (Telephony != null)
            {
                Telephony.HandlePhoneNumberChanged();
            }
        }

        public void SaveGatewayStation()
        {
            if (Telephony != null)
            {
                Telephony.SaveGatewayStation();
            }
        }

        public void SetTelephonyInUse(bool inUse)
        {
            if (Telephony != null)
            {
                Telephony.SetTelephonyInUse(inUse);
            }
        }

        public void SetValidGatewayTypes(params string[] list)
        {
            if (Telephony != null)
            {
                Telephony.SetValidGatewayTypes(list);
            }
        }

        /// <summary>
        /// Reports false, meaning no clash, when no telephony feature is present.
        /// </summary>
        public bool DoesNumberExist(string proposedPhoneNumber)
        {
            bool returnValue = false;
            if (Telephony != null)
            {
                returnValue = Telephony.DoesNumberExist(proposedPhoneNumber);
            }
            return returnValue;
        }
        #endregion

        #region IAdvancedBaudRate Members

        /// <summary>
        /// Forwards to the baud-rate feature object, adding the given rates under the radio type
        /// name.
        /// </summary>
        public void AddBaudRates(string radioTypeName, params string[] items)
        {
            ((IAdvancedBaudRate)GetProperty(FEATURE_BAUD_RATE)).AddBaudRates(radioTypeName, items);
        }

        #endregion


        #region IHeterogeneousWaveform Members

        /// <summary>
        /// Initialize this instance with data from the specified XmlNode.
        /// </summary>
        /// <param name="node">The node.</param>
        public bool FromXml(XmlNode node)
        {
            // result is never reassigned, so this method always returns true.
            bool result = true; // True indicates ok to proceed

            // Each child element whose name matches an existing property is applied. Elements with
            // no matching property are ignored.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (PropertyBag.HasProperty(child.Name))
                {
                    //Dynamically fire Properties and Enums        
                    Type propertyType = GetProperty(child.Name).GetType();
                    // For StringEnum properties, the text is appended as an option and then
                    // selected, so values outside the current option set are accepted.
                    if (propertyType == typeof(StringEnum))
                    {
                        GetStringEnum(child.Name).OptionSet.Add(child.InnerText);
                        GetStringEnum(child.Name).Value = child.InnerText;
                    }
                    else //Standard Value Type Properties
                    {
                        // Reflection looks for a public static TryParse(string, out T) on the
                        // property's type, such as int or double. The parsed value comes back
                        // through parameters[1]. Unparsable text, such as "12x" for an int, leaves
                        // the property unchanged.
                        BindingFlags bFlags = BindingFlags.Public | BindingFlags.Static;
                        Type[] parameterList = { typeof(string), propertyType.MakeByRefType() };
                        MethodInfo mi = propertyType.GetMethod("TryParse", bFlags, null, parameterList, null);
                        if (mi != null)
                        {
                            object[] parameters = { child.InnerText, null };
                            bool success = (bool)mi.Invoke(null, parameters);
                            if (success)
                            {
                                object val = parameters[1];
                                SetProperty(child.Name, val);
                            }
                        }
                        else if (propertyType == typeof(string))
                        {
                            SetProperty(child.Name, child.InnerText);
                        }
                    }
                }
            }

            // Execute the rules after filling in the values.
            ExecuteRules();

            return result;
        }
        #endregion

        #region IReportable

        /// <summary>
        /// Properties that carry the hours-minutes-seconds validator are reported with their
        /// integer seconds formatted as HH:MM:SS. For example, 3725 becomes 01:02:05. Every other
        /// property uses the base report entries.
        /// </summary>
        protected override List<KeyValuePair<string, string>> GenerateReportEntriesForProperty(string propertyName, object propertyValue)
        {
            List<KeyValuePair<string, string>> names = new List<KeyValuePair<string, string>>();

            DisplayNameAttribute attribute = GetDisplayName(propertyName);
            // Falls back to the raw property name when no display-name attribute exists.
            string displayName = (attribute == null) ? propertyName : attribute.DisplayName;

            if (GetAttribute(propertyName, typeof(Plugin.SPG.Validation.HoursMinutesSecondsPropertyValidatorAttribute))
                is Plugin.SPG.Validation.HoursMinutesSecondsPropertyValidatorAttribute)
           {
                TimeSpan ts = new TimeSpan(0, 0, (int)propertyValue);
                string value = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                names.Add(new KeyValuePair<string, string>(displayName, value));
            }
            else
            {
                names = base.GenerateReportEntriesForProperty(propertyName, propertyValue);
            }

            return names;
        }

        #endregion IReportable

        #region IValidator
        public override void Validate(IValidatorStatus status)
        {
            base.Validate(status);

            // Sovereign key validation is skipped for templates. All other instances are validated
            // after the base checks.
            if (!IsTemplate)
            {
                SovereignKeyValidationHelper.Validate(this, status);
            }
        }
        #endregion IValidator

        public bool ContainsRF7850AMemberStation()
        {
            // Exact, case-sensitive name comparison, so only members named exactly the 7850A name
            // count.
            return GetAssociatedNetwork().MemberStations.Any(station => station.FriendlyName.Equals(FRIENDLY_NAME_7850A));
        }        
    }
}
