/*
 * Defines a waveform preset built on AbstractWaveformManager. It looks up properties in the
 * property bag first and then in attached features, registers and unregisters a crypto key as
 * stations join or leave its network, checks connectivity across plan topologies, and rebuilds the
 * situational-awareness reporting-group choices from the data/voice feature. Rules, rollback and
 * XML import are passed on to features: rules and rollback go to the first IDataVoice feature, and
 * XML import goes to every IImportableFromXML feature. The m_rulesOnDataVoiceRan flag stops
 * ExecuteRules from running the data/voice rules a second time when GetCustomChanges has already
 * run them. Serialization writes a version number. Deserialization accepts version 1, version 2 or
 * no version, and converts version 1 relay and rebroadcast settings into TDMA frame types once
 * deserialization completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Plugin.TGW2.Core;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.TGW2
{
    /// <summary>
    /// TGW2 Waveform Class
    /// </summary>
    [Serializable]
    public class TGW2 : AbstractWaveformManager, ITGW2Waveform
    {
        #region program parameters

        /// <summary>
        /// Preset type handed to the base constructor for every new instance.
        /// </summary>
        private const String PRESET_TYPE = "TGW2";
        private const String ASSEMBLY_NAME = "TorteMex.PPS.Plugin.TGW2";
        /// <summary>
        /// Stored value of an enabled general parameter; compared against the auto-report settings
        /// and against the relay settings read during version 1 migration.
        /// </summary>
        public const string GENERAL_PARAM_ENABLED = "GeneralParamEnabled";
        public const string GENERAL_PARAM_DISABLED = "GeneralParamDisabled";
        /// <summary>
        /// Display string that the data/voice feature returns for an enabled RxPriorityVoice; the
        /// comparison is exact, so any other spelling counts as disabled.
        /// </summary>
        private const string TRUE_DISPLAY_VALUE = "Enabled";
        private const string FALSE_DISPLAY_VALUE = "Disabled";
        private const string FEATURE_WIRELESS_IP = "WirelessIP";
        /// <summary>
        /// Talk groups 1 through this value are probed in the TDMA frame value when the
        /// reporting-group option lists are rebuilt.
        /// </summary>
        private const int NUMBER_TEAM_RADIO_TALK_GROUPS = 6;
        private const string PRIORITY_VOICE = "Priority Voice";
        private const string DATA = "Data";
        private const string TALK_ = "Talk ";
        private const string DATA_VOICE = "Data/Voice";
        private const string TDMA_FRAME = "TDMAFrame";
        private const string RX_PRIORITY_VOICE = "RxPriorityVoice";
        private const string ALL = "All";
        private const string NONE = "None";
        private const string SA = "SA";
        private const string AUTO_REPORT_ON_CHANGE_IN_DISTANCE = "AutoReportOnChangeInDistance";
        private const string AUTO_REPORT_ON_CHANGE_IN_TIME = "AutoReportOnChangeInTime";
        private const string AUTO_REPORTING_GROUP = "AutoReportingGroup";
        private const string VOICE_REPORTING_GROUP = "VoiceReportingGroup";
        private const string AUDIO_REPORTING_GROUP = "AudioTalkGroup";
        /// <summary>
        /// Set by GetCustomChanges when it runs the data/voice rules and cleared at the start of
        /// ExecuteRules, so those rules run once per ExecuteRules call even when base.ExecuteRules
        /// reaches GetCustomChanges.
        /// </summary>
        private bool m_rulesOnDataVoiceRan;

        // members for serialization
        private const String SERIALIZATION_IDENTIFIER = "SPRWidebandSerializationVersion";
        /// <summary>
        /// Version written by GetObjectData; the deserialization constructor accepts this value,
        /// version 1, and a missing version.
        /// </summary>
        private const int SERIALIZATION_VERSION = 2;
        /// <summary>
        /// Stays -1 when the stream holds no version entry; both the constructor and
        /// OnDeserializationComplete read -1 as an older format that needs no migration.
        /// </summary>
        private int serializationVersion = -1;
        public static readonly string DEFAULT_SUBNET = "192.168.100.0";
        public static readonly string DEFAULT_MASK = IPAddresses._255_255_255_0.ToString();
        #endregion

        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public TGW2()
            : base(PRESET_TYPE)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">The preset that gets copied.</param>
        public TGW2(TGW2 other)
            : base(other)
        {
        }

        #endregion

        #region basic functions & implemented interfaces

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override Object Clone()
        {
            return new TGW2(this);
        }

        /// <summary>
        /// Returns the value associated with the given property name from the property bag or the features.
        /// </summary>
        public override string GetPropertyValue(string propertyName)
        {
            string val = null;
            object v = m_propertyBag.GetProperty(propertyName);

            // Because val is still null here, the property-bag value wins whenever the bag returns
            // non-null; the features are searched only when the bag has no value.
            if (val == null && v != null)
            {
                val = v.ToString();
            }
            else
            {
                // Features are tried in order and the first non-empty answer wins; an empty string
                // from a feature counts as not found.
                foreach (IPlugin feature in Features)
                {
                    if (feature is IWaveformFeature)
                    {
                        IWaveformFeature wFeature = feature as IWaveformFeature;
                        string fVal = wFeature.GetPropertyValue(propertyName);

                        if (!String.IsNullOrEmpty(fVal))
                        {
                            val = fVal;
                            break;
                        }
                    }
                }
            }

            // Falls back to the base lookup when neither the bag nor any feature supplied a value.
            if (val == null)
                val = base.GetPropertyValue(propertyName);
            return val;
        }

        /// <summary>
        /// Handles situations when a station is added to a network.
        /// </summary>
        /// <param name="sender">The network that was modified.</param>
        /// <param name="station">The station added to the network.</param>
        protected override void HandleStationAdded(INetwork sender, IStation station)
        {
            // Captures the crypto algorithm and key name before the base handling runs, so that
            // any change it makes can be detected afterwards; a missing property is recorded as an
            // empty string.
            string resetOldCryptoAlgorithm = m_propertyBag.HasProperty("CryptoAlgorithm") ? GetStringEnum("CryptoAlgorithm").Value : String.Empty;
            string resetOldKeyName = m_propertyBag.HasProperty("KeyName") ? GetStringEnum("KeyName").Value : String.Empty;

            base.HandleStationAdded(sender, station);

            List<IStation> stations = new List<IStation>(sender.MemberStations);
            int count = stations.Count;

            // The first station to join registers the key; later stations never register it again.
            if (count == 1)
            {
                RegisterKey();
            }
            else 
            {
                // Only an RF-7800S-LR joining an already populated network triggers
                // KeyNameChanged, and only when the algorithm or key name now differs from the
                // values captured before the base handling.
                if (station.FriendlyName == "RF-7800S-LR")
                {
                    if (resetOldCryptoAlgorithm != GetStringEnum("CryptoAlgorithm").Value || resetOldKeyName != GetStringEnum("KeyName").Value)
                    {
                        KeyNameChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Handles situations when a station is removed from a network.
        /// </summary>
        /// <param name="sender">The network that was modified.</param>
        /// <param name="station">The station removed from the network.</param>
        protected override void HandleStationRemoved(INetwork sender, IStation station)
        {
            base.HandleStationRemoved(sender, station);

            List<IStation> stations = new List<IStation>(sender.MemberStations);
            int count = stations.Count;

            // Unregisters the key when the last station leaves, mirroring the registration done
            // when the first station is added.
            if (count == 0)
            {
                UnregisterKey();
            }
        }

        /// <summary>
        /// Called to initialize all property editors for relevant properties on this instance.
        /// </summary>
        protected override void InitializePropertyEditors()
        {
            // The base attributes are applied first, so the attributes set below are added on top
            // of them.
            base.InitializePropertyEditors();

            // apply attributes
            SetAttribute("PrimaryFrequency", new PropertyEditorAttribute("DecimalPropertyEditor"));
            // Editors are referenced by name string and viewers by type, which is why each
            // property gets a separate pair of calls.
            SetAttribute("PrimaryFrequency", new PropertyViewerAttribute(typeof(DecimalPropertyViewer)));
            SetAttribute("AudioPromptInterval", new PropertyEditorAttribute("HoursMinutesSecondsPropertyEditor"));
            SetAttribute("AudioPromptInterval", new PropertyViewerAttribute(typeof(HoursMinutesSecondsPropertyViewer)));
            // AudioPromptInterval also gets HoursMinutesSecondsTypeConverter, so its value
            // converts through that converter as well as being edited and viewed in
            // hours-minutes-seconds form.
            SetAttribute("AudioPromptInterval", new TypeConverterAttribute(typeof(HoursMinutesSecondsTypeConverter)));
            SetAttribute("AudioPromptRange", new PropertyEditorAttribute("IntegerPropertyEditor"));
            SetAttribute("AudioPromptRange", new PropertyViewerAttribute(typeof(IntegerPropertyViewer)));
            SetAttribute("MacAddress", new PropertyEditorAttribute("HexAStringPropertyEditor"));
            SetAttribute("MacAddress", new PropertyViewerAttribute(typeof(HexadecimalStringPropertyViewer)));
            SetAttribute("MacMask", new PropertyEditorAttribute("HexAStringPropertyEditor"));
            SetAttribute("MacMask", new PropertyViewerAttribute(typeof(HexadecimalStringPropertyViewer)));
            SetAttribute("InVolAdjust", new PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("InVolAdjust", new PropertyViewerAttribute(typeof(DecimalPropertyViewer)));
            SetAttribute("OutVolAdjust", new PropertyEditorAttribute("DecimalPropertyEditor"));
            SetAttribute("OutVolAdjust", new PropertyViewerAttribute(typeof(DecimalPropertyViewer)));
        }

        /// <summary>
        /// Performs a connectivity check when the given station is added to the given network.
        /// </summary>
        ///
        /// <param name="context">The <see cref="ITopology"/> instance containing the network.</param>
        /// <param name="network">The <see cref="INetwork"/> being checked.</param>
        /// <param name="station">The <see cref="IStation"/> being added.</param>
        /// <param name="reason">A reason for the failure, if there is a failure.</param>
        ///
        /// <returns>True if the check passed; false otherwise.</returns>
        protected override bool PerformConnectivityCheckForStationAddedToNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            // The check passes unless one of the two passes below finds a conflict; each pass sets
            // reason from resource strings.
            bool ret = true;

            // First pass, run only when the context is a connectivity view. The station fails if
            // it already belongs to another network in that view whose preset is not an
            // IIntLANWaveform.
            if (context != null && context.IsConnectivity)
            {
                foreach (INetwork stationNetwork in station.ContainingNetworks)
                {
                    if (!(stationNetwork.Preset is IIntLANWaveform) && context.Networks.Contains(stationNetwork))
                    {
                        ret = false;
                        reason = ResourceManager.GetString("ReasonConnectivityView");
                        break;
                    }
                }
            }

            // Second pass, run only if the first passed. It applies the same rule to every other
            // plan topology that is a connectivity view and already holds both this station and
            // this network, and names the conflicting topology in the reason.
            if (ret)
            {
                foreach (ITopology topology in PlatformServices.DataManager.PlanTopologies)
                {
                    if (topology.Stations.Contains(station) && topology.Networks.Contains(network) && topology.IsConnectivity && !ReferenceEquals(topology, context))
                    {
                        List<Type> otherPreset = new List<Type>();
                        otherPreset.Add(network.Preset.GetType());

                        foreach (INetwork stationNetwork in station.ContainingNetworks)
                        {
                            if (!(stationNetwork.Preset is IIntLANWaveform) && topology.Networks.Contains(stationNetwork))
                            {
                                ret = false;
                                reason = String.Format(ResourceManager.GetString("ReasonOtherConnectivityView"), topology.Name);
                                break;
                            }
                        }

                        if (!ret)
                        {
                            // Stops at the first conflicting topology, so the reason names that
                            // topology only.
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        public override void ExecuteRules()
        {
            // Cleared before the base rules run; GetCustomChanges sets it if the base rules reach
            // it.
            m_rulesOnDataVoiceRan = false;
            base.ExecuteRules();

            // If GetCustomChanges ran during base.ExecuteRules, the flag is true and the
            // data/voice rules are skipped here. Otherwise only the first IDataVoice feature runs
            // its rules.
            if (!m_rulesOnDataVoiceRan)
            {
                foreach (IPlugin plugin in Features)
                {
                    IDataVoice dataVoiceFeature = plugin as IDataVoice;
                    if (dataVoiceFeature != null)
                    {
                        dataVoiceFeature.ExecuteRules();
                        break;
                    }
                }
            }
        }
        #endregion

        #region Rollback-related methods

        /// <summary>
        /// Gets custom changes for this object.
        /// </summary>
        ///
        /// <returns>The set of custom changes.</returns>
        protected override List<string[]> GetCustomChanges()
        {
            List<string[]> ret = new List<string[]>();

            foreach (IPlugin plugin in Features)
            {
                IDataVoice dataVoiceFeature = plugin as IDataVoice;
                if (dataVoiceFeature != null)
                {
                    // Runs the rules before collecting changes so the list reflects current state,
                    // and sets the flag so ExecuteRules does not repeat them.
                    dataVoiceFeature.ExecuteRules();
                    m_rulesOnDataVoiceRan = true;

                    // Changes come only from the first IDataVoice feature; with no such feature an
                    // empty list is returned.
                    ret = dataVoiceFeature.GetChanges(String.Empty);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Called as part of the rollback command to give custom properties a chance to undo themselves if required.
        /// </summary>
        /// <param name="doRollback">Whether or not this preset actually rolled back - may be false to indicate that we're restoring a previous rollback.</param>
        protected override void OnCustomRollback(bool doRollback)
        {
            foreach (IPlugin plugin in Features)
            {
                IDataVoice dataVoiceFeature = plugin as IDataVoice;
                if (dataVoiceFeature != null)
                {
                    // Passes rollback to the first IDataVoice feature, giving it doRollback
                    // unchanged so it can tell a real undo from the restoring of an earlier
                    // rollback.
                    dataVoiceFeature.HandleRollback(doRollback);
                    break;
                }
            }
        }
        #endregion

        # region ITGW2Waveform members
        /// <summary>
        /// This and the following members pass the work to the object stored under the ComsecHelper
        /// property, cast to IComsecHelper.
        /// </summary>
        public void BuildAlgorithmList(Boolean useNone)
        {
            ((IComsecHelper)GetProperty("ComsecHelper")).BuildAlgorithmList(false);
        }

        public void BuildKeyList()
        {
            ((IComsecHelper)GetProperty("ComsecHelper")).BuildKeyList();
        }

        public void BuildTypeList()
        {
            ((IComsecHelper)GetProperty("ComsecHelper")).BuildTypeList();
        }

        public void SetValidAlgorithms(params string[] list)
        {
            ((IComsecHelper)GetProperty("ComsecHelper")).SetValidAlgorithms(list);
        }

        /// <summary>
        /// Called from HandleStationAdded and OnDeserializationComplete when the crypto algorithm
        /// or key name has changed.
        /// </summary>
        public void KeyNameChanged()
        {
            ((IComsecHelper)GetProperty("ComsecHelper")).KeyNameChanged();
        }

        public void UnregisterKey()
        {
            // Tests the ComsecHelper property for null before casting, since these two run on
            // every station add and remove.
            if (GetProperty("ComsecHelper") != null)
            {
                ((IComsecHelper)GetProperty("ComsecHelper")).UnregisterKey();
            }
        }

        public void RegisterKey()
        {
            if (GetProperty("ComsecHelper") != null)
            {
                ((IComsecHelper)GetProperty("ComsecHelper")).RegisterKey();
            }
        }

        public void CheckSituationalAwareness()
        {
           
            // Nothing is rebuilt unless a feature whose FriendlyName is "Data/Voice" exists and
            // implements IWaveformFeature.
            IWaveformFeature dataVoiceFeature = Features.FirstOrDefault(feature => feature.FriendlyName == DATA_VOICE) as IWaveformFeature;
            if (dataVoiceFeature != null)
            {
                // The auto-reporting group is rebuilt only when distance or time auto-reporting is
                // enabled; otherwise its options are left as they were.
                if (GetStringEnum(AUTO_REPORT_ON_CHANGE_IN_DISTANCE).Value.Equals(GENERAL_PARAM_ENABLED) ||
                    GetStringEnum(AUTO_REPORT_ON_CHANGE_IN_TIME).Value.Equals(GENERAL_PARAM_ENABLED))
                {
                    IStringEnum autoGroup = GetStringEnum(AUTO_REPORTING_GROUP);
                    autoGroup.OptionSet.Clear();
                    // Contains is a substring test, so talk group n is offered whenever its digit
                    // appears anywhere in the TDMA frame value.
                    for (int cnt = 1; cnt <= NUMBER_TEAM_RADIO_TALK_GROUPS; cnt++)
                        if (dataVoiceFeature.GetPropertyValue(TDMA_FRAME).Contains(cnt.ToString()))
                            autoGroup.OptionSet.Add(TALK_ + cnt.ToString());
                    if (dataVoiceFeature.GetPropertyValue(TDMA_FRAME).Contains("D"))
                        autoGroup.OptionSet.Add(DATA);
                    if (dataVoiceFeature.GetPropertyValue(RX_PRIORITY_VOICE) == TRUE_DISPLAY_VALUE)
                        autoGroup.OptionSet.Add(PRIORITY_VOICE);
                    // SA is always appended last, so the default is the first entry: the lowest
                    // talk group found, otherwise Data, Priority Voice or SA. For example, a frame
                    // value containing 1, 3 and D with priority voice enabled yields Talk 1, Talk
                    // 3, Data, Priority Voice, SA, with Talk 1 as the default.
                    autoGroup.OptionSet.Add(SA);

                    if (autoGroup.OptionSet.Count > 0)
                       autoGroup.Default = autoGroup.OptionSet[0];
                }

                // The voice group is rebuilt whenever the data/voice feature exists, whatever the
                // auto-report settings.
                IStringEnum voiceGroup = GetStringEnum(VOICE_REPORTING_GROUP);
                voiceGroup.OptionSet.Clear();
                for (int cnt = 1; cnt <= NUMBER_TEAM_RADIO_TALK_GROUPS; cnt++)
                    if (dataVoiceFeature.GetPropertyValue(TDMA_FRAME).Contains(cnt.ToString()))
                        voiceGroup.OptionSet.Add(TALK_ + cnt.ToString());

                // All is offered only when at least one talk group was found; None is always
                // offered.
                if (voiceGroup.OptionSet.Count > 0)
                   voiceGroup.OptionSet.Add(ALL);
              
                voiceGroup.OptionSet.Add(NONE);
                                
                if (dataVoiceFeature.GetPropertyValue(RX_PRIORITY_VOICE) == TRUE_DISPLAY_VALUE)
                    voiceGroup.OptionSet.Add(PRIORITY_VOICE);

                // For the same 1, 3, D example the options become Talk 1, Talk 3, All, None,
                // Priority Voice, with All as the default; with no talk groups the default is
                // None.
                if (voiceGroup.OptionSet.Contains(ALL))
                    voiceGroup.Default = ALL;
                else
                    voiceGroup.Default = NONE;
                     
                // The audio group lists the talk groups found, then None, then Priority Voice if
                // enabled, and always defaults to None.
                IStringEnum audioGroup = GetStringEnum(AUDIO_REPORTING_GROUP);
                audioGroup.OptionSet.Clear();

                for (int cnt = 1; cnt <= NUMBER_TEAM_RADIO_TALK_GROUPS; cnt++)
                    if (dataVoiceFeature.GetPropertyValue(TDMA_FRAME).Contains(cnt.ToString()))
                        audioGroup.OptionSet.Add(TALK_ + cnt.ToString());

                audioGroup.OptionSet.Add(NONE);
                
                if (dataVoiceFeature.GetPropertyValue(RX_PRIORITY_VOICE) == TRUE_DISPLAY_VALUE)
                    audioGroup.OptionSet.Add(PRIORITY_VOICE);

                audioGroup.Default = NONE;
            }
        }
        #endregion

        #region serialization members
        /// <summary>
        /// Constructor used during deserialization.
        /// </summary>
        /// <param name="info">The data needed to deserialize the object.</param>
        /// <param name="context">the streaming context for the serialization</param>
        protected TGW2(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // A stream without the version entry throws SerializationException, which is logged
            // here, leaving serializationVersion at -1.
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
            // Versions 1 and 2 and the missing-version marker -1 are accepted; any other number
            // throws UnsupportedObjectVersionException.
            switch (serializationVersion)
            {
                case 1:
                    //Does nothing, just serialize again with new version
                    break;
                case 2:
                    break;
                case -1:
                    //Older versions don't save the serialization info
                    break;
                default:
                    throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Populates the serialization information
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">the streaming context for the serialization</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Always records the current version, so saving a preset loaded from version 1 writes
            // it as version 2.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
        }

        /// <summary>
        /// Listens for new objects of this type being deserialized and acts accordingly
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            // True only on the first completion, so the feature re-registration below runs once
            // per object.
            bool origVal = !IsObjectDeserializationComplete;
            base.OnObjectDeserializationComplete();
            if (origVal)
            {
                var features = Features.Where(plugin => plugin is IWaveformFeature).Select(plugin => plugin as IWaveformFeature);

                foreach (IWaveformFeature feature in features)
                {
                    string newPropertyName;
                    string featureCategory;
                    // When GetInfoFromPropertyBag locates the feature, the entry under the
                    // returned newPropertyName can be removed as deprecated and the feature object
                    // added back under that name, depending on the category comparison.
                    if (GetInfoFromPropertyBag(feature, base.PropertyBag, out newPropertyName, out featureCategory))
                    {
                        string nominalCategory = GetPluginCategory(feature);
                        if (nominalCategory == null && nominalCategory != featureCategory)
                        {
                            base.PropertyBag.RemoveDeprecatedProperty(newPropertyName);
                            base.PropertyBag.AddProperty(newPropertyName, feature);
                        }

                    }
                }
            }
        }

        public override void OnDeserializationComplete()
        {
            // Same run-once guard as above. The crypto values are captured before base completion
            // so that any change it makes can be reported.
            bool origVal = !IsDeserializationComplete;
            string resetOldCryptoAlgorithm = m_propertyBag.HasProperty("CryptoAlgorithm") ? GetStringEnum("CryptoAlgorithm").Value : String.Empty;
            string resetOldKeyName = m_propertyBag.HasProperty("KeyName") ? GetStringEnum("KeyName").Value : String.Empty;

            base.OnDeserializationComplete();
            if (origVal)
            {
                // Migration runs only for stored version 1, since the constructor rejects every
                // other value between -1 and 2.
                if (serializationVersion < 2 && serializationVersion > -1)
                {
                    // Only the first IDataVoice2 feature is migrated.
                    foreach (IPlugin plugin in Features)
                    {
                        IDataVoice2 dataVoice = plugin as IDataVoice2;
                        if (dataVoice != null)
                        {
                            //Handle TGW1 data voice settings
                            
                            string relayNetwork = GetPropertyValue("RelayNetwork");
                            // Each old value is read through GetPropertyValue before its entry is
                            // removed, because after removal it could no longer be read.
                            base.PropertyBag.RemoveDeprecatedProperty("RelayNetwork");

                            string activeRelay = GetPropertyValue("ActiveRelay");
                            base.PropertyBag.RemoveDeprecatedProperty("ActiveRelay");

                            string rebroadcast = GetPropertyValue("Rebroadcast");
                            base.PropertyBag.RemoveDeprecatedProperty("Rebroadcast");
                            base.PropertyBag.RemoveDeprecatedProperty("RebroadcastNetwork");

                            // A warning is always added when migrating, so the user reviews the
                            // converted data/voice settings.
                            PlatformServices.UserNotificationService.AddNotification(this, ResourceManager.GetString("DataVoiceSettings_NeedAttention"), UserNotificationMessageType.Warning);
                            // TDD is the baseline. An enabled RelayNetwork gives RelaySatellite,
                            // with active rebroadcast following ActiveRelay. Otherwise an enabled
                            // Rebroadcast gives Simplex. For example, RelayNetwork enabled and
                            // ActiveRelay disabled gives RelaySatellite with
                            // SetActiveRebroadcast(false).
                            dataVoice.SetSlotFrameType(TDMAFrame.TDMAFrameType.TDD);
                            if (relayNetwork == GENERAL_PARAM_ENABLED)
                            {
                                dataVoice.SetSlotFrameType(TDMAFrame.TDMAFrameType.RelaySatellite);
                                if (activeRelay == GENERAL_PARAM_ENABLED)
                                {
                                    dataVoice.SetActiveRebroadcast(true);
                                }
                                else
                                {
                                    dataVoice.SetActiveRebroadcast(false);
                                }
                            }
                            else if (rebroadcast == GENERAL_PARAM_ENABLED)
                            { 
                                dataVoice.SetSlotFrameType(TDMAFrame.TDMAFrameType.Simplex);
                            }
                            break;
                        }
                    }
                }

                // If any RF-7800S-LR is in the associated network and completion changed the
                // algorithm or key name, the key is rechecked and the user is told the old and new
                // values.
                if (GetAssociatedNetwork().MemberStations.Any(station => station.FriendlyName == "RF-7800S-LR"))
                {
                    if (resetOldCryptoAlgorithm != GetStringEnum("CryptoAlgorithm").Value || resetOldKeyName != GetStringEnum("KeyName").Value)
                    {
                        KeyNameChanged();
                        //display message for the effect of changing crypto_algorithm/keyname properties to other stations
                        PlatformServices.UserNotificationService.AddNotification(this, String.Format(ResourceManager.GetString("NetworkKeyChanged"), ResourceManager.GetString(resetOldCryptoAlgorithm), resetOldKeyName, ResourceManager.GetString(GetStringEnum("CryptoAlgorithm").Value), GetStringEnum("KeyName").Value), UserNotificationMessageType.Information);
                    }
                }
            }
        }

        #endregion

        #region report generation

        /// <summary>
        /// Parses an xml node for data pertinent to this object
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool FromXml(XmlNode node)
        {
            bool ret = true;
            foreach (XmlNode child in node.ChildNodes)
            {
                //Currently, any child node that matches a currently existing configurable property on this ItemPreset
                //is considered valid and legit to parse.
                if (base.PropertyBag.HasProperty(child.Name))
                {
                    // The runtime type of the current property value decides how the text is
                    // parsed.
                    Type propType = ((object)GetProperty(child.Name)).GetType();
                    if (propType == typeof(StringEnum))
                    {

                        // The text is added as an option before being set as the value, so an
                        // imported value outside the current option set is still accepted.
                        GetStringEnum(child.Name).OptionSet.Add(child.InnerText);
                        GetStringEnum(child.Name).Value = child.InnerText;
                    }
                    else
                    {
                        // Looks up a public static TryParse(string, out T) on the value's type,
                        // such as Int32.TryParse. On success the parsed value is read from
                        // parameters[1]; on failure the property is left unchanged.
                        BindingFlags tryParseStaticPublic = BindingFlags.Static | BindingFlags.Public;
                        Type[] tryParseArgs = new Type[] { typeof(string), propType.MakeByRefType() };
                        MethodInfo tryParseMethod = propType.GetMethod("TryParse", tryParseStaticPublic, null, tryParseArgs, null);
                        if (tryParseMethod != null)
                        {
                            Object[] parameters = new Object[] { child.InnerText, null };
                            bool succeeded = (bool)tryParseMethod.Invoke(null, parameters);
                            if (succeeded)
                            {
                                Object val = parameters[1];
                                SetProperty(child.Name, val);
                            }
                        }
                        else if (propType == typeof(string))
                        {
                            SetProperty(child.Name, child.InnerText);
                        }
                    }
                }
            }

            foreach (IPlugin plugin in Features)
            {
                IImportableFromXML importable = plugin as IImportableFromXML;
                if (importable != null)
                {
                    // Each importable feature receives the whole node, not only the children that
                    // matched properties above.
                    importable.FromXml(node);
                }
            }

            // Rules run after every property and feature import, so derived options reflect the
            // imported values.
            ExecuteRules();
            return ret;
        }

        /// <summary>
        /// Generates a series of key-value pairs appropriate for inclusion in reports
        /// </summary>
        /// <param name="propertyName">The property under evaluation</param>
        /// <param name="propertyValue">The value of the property under evaluation</param>
        /// <returns>a list of report-ready key-value pairs</returns>
        protected override List<KeyValuePair<string, string>> GenerateReportEntriesForProperty(string propertyName, object propertyValue)
        {
            List<KeyValuePair<string, string>> ret = new List<KeyValuePair<string, string>>();
            DisplayNameAttribute displayNameAttribute = GetDisplayName(propertyName);
            string formattedName = (displayNameAttribute == null) ? propertyName : displayNameAttribute.DisplayName;

            if (GetAttribute(propertyName, typeof(HoursMinutesSecondsPropertyValidatorAttribute)) is HoursMinutesSecondsPropertyValidatorAttribute)
            {
                // Properties carrying the hours-minutes-seconds validator are read as an int count
                // of seconds; for example 3725 becomes 01:02:05. The cast needs the value to be a
                // boxed int.
                TimeSpan ts = new TimeSpan(0, 0, (int)propertyValue);
                String hms = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                ret.Add(new KeyValuePair<string, string>(formattedName, hms));
            }
            else
            {
                // All other properties use the base formatting, so this override changes only the
                // time-interval case.
                ret = base.GenerateReportEntriesForProperty(propertyName, propertyValue);
            }
            return ret;
        }

        /// <summary>
        /// Generates a series of name-value pairs suitable for use in report generation and
        /// resembling the structure used when registering reportable entries.
        /// </summary>
        /// <returns>A list of report-ready key-value pairs.</returns>
        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            values = base.GenerateReportableNameValuePairs();

            // core stuff
            foreach (IPlugin plugin in Features.Where(feature => (!(feature is IComsecHelper))))
            {
                // Finds the first category whose name-value pairs hold this exact plugin object,
                // compared by reference; null means the feature is not stored as a value in the
                // property bag.
                string registeredKey = ((Dictionary<string, object>.KeyCollection)m_propertyBag.MyProperties.Keys).FirstOrDefault(category => m_propertyBag.GetAllNameValuePairsByCategory(category).Any(pair => ReferenceEquals(pair.Value, plugin)));
                AbstractWaveformFeature coreFeature = plugin as AbstractWaveformFeature;
                // Only features not stored in the bag and deriving from AbstractWaveformFeature
                // append their own pairs, after the base entries.
                if (registeredKey == null && coreFeature != null)
                {
                    values.AddRange(coreFeature.GenerateReportableNameValuePairs());
                }
            }

            return values;
        }

        #endregion
    }
}
