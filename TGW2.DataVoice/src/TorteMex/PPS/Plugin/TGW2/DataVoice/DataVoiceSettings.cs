/*
 * Holds the voice/data configuration of one TDMA network. That configuration is a six-character
 * slot frame, data sharing, burst size, reserved slots, ARQ, priority-voice and SA-scheduler
 * flags, and up to five PTT assignments, each exposed as a property-editor entry. Private helpers
 * rebuild the option lists of the StringEnum properties from the slot frame and NumberPTTs. A
 * snapshot copy in m_settingsCloned holds the last accepted values. HandlePropertyValueChanged
 * diffs against it through GetChanges, asks the user to confirm, then either refreshes the
 * snapshot or restores from it through HandleRollback. The same state is written to and read from
 * XML and from versioned binary serialization, and OnDeserializationComplete migrates older PTT
 * labels and frames.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Resources;
using System.Security.Permissions;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Xml;
using System.Text.RegularExpressions;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;
using TorteMex.PPS.Plugin.TGW2.Core;
using TDMAFrameType = TorteMex.PPS.Plugin.TGW2.Core.TDMAFrame.TDMAFrameType;

namespace TorteMex.PPS.Plugin.TGW2.DataVoice
{
    /// <summary>
    /// Settings owned by a DataVoice parent. The parent supplies the ResourceManager used for
    /// display names and warning texts, and Parent.ExtendedWaveform gives access to the network,
    /// its member stations and the warning-dialog option.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TorteMex.PPS.Core.SimpleConverter))]
    public class DataVoiceSettings : Configuration<DataVoice>
    {
        #region Constants
        /// <summary>
        /// Inner texts that ToXml writes into the Rebroadcast and RebroadcastNetwork elements.
        /// </summary>
        public const string GENERAL_PARAM_ENABLED = "GeneralParamEnabled";
        public const string GENERAL_PARAM_DISABLED = "GeneralParamDisabled";
        /// <summary>
        /// Default slot frame, one character per TDMA slot. The code reads digits as talk-group
        /// numbers and 'D' as dedicated-data slots, and counts 'R' and 'X' separately. Its Length
        /// of 6 also bounds the run searches in SetDataBurstSizeOptions.
        /// </summary>
        public const string DEFAULT_TDMA = "1122DD";
        public const string DEFAULT_TDMA_RANGE_EXTENSION = "111RRR";
        /// <summary>
        /// Default rebroadcast map, used when none was serialized. ToXml lowercases it and passes
        /// it through Transpose, so 'XXX123' becomes 'xxx123' and then '345xxx'.
        /// </summary>
        public const string DEFAULT_REBROADCAST_MAP = "XXX123";
        /// <summary>
        /// Data values that switch on dedicated-slot handling. Dedicated makes
        /// SetDataBurstSizeOptions and SetReservedSlotsOptions search for runs of 'D'. None makes
        /// ToXml skip the data-group element.
        /// </summary>
        public const string DATA_NONE = "None";
        public const string DATA_DEDICATED = "Dedicated";
        /// <summary>
        /// The trailing space lets SetPTTOptions append a talk-group digit directly, giving for
        /// example 'Talk over Talk 2' or 'GPS Only over Talk 2'.
        /// </summary>
        private const string TALK_OVER_TALK = "Talk over Talk ";
        private const string GPS_ONLY_OVER_TALK = "GPS Only over Talk ";
        private const string TALK_OVER_PRIORITY_VOICE = "Talk over Priority Voice";
        private const string GPS_ONLY_OVER_PRIORITY_VOICE = "GPS Only over Priority Voice";
        private const string NONE = "None";
        /// <summary>
        /// Labels returned by SlotFrameTypeToString; SLOT_TYPE_NONE itself is not used, NONE is
        /// returned instead.
        /// </summary>
        private const string SLOT_TYPE_NONE = "None";
        private const string SLOT_TYPE_VOICE = "Rebro Voice";
        private const string SLOT_TYPE_REBROADCAST = "Retrans V/D";
        private const string SLOT_TYPE_ACTIVE = "Active Retrans";
        /// <summary>
        /// Fill character Transpose uses for unassigned slots; '-' and ' ' in a map are turned into
        /// it before transposing.
        /// </summary>
        private const char NO_TDMA = 'x';
        /// <summary>
        /// The two values NumberPTTs takes here. With 5, talk groups 1-6 are offered and PTT3-PTT5
        /// stay applicable. With 2, only groups 1 and 2 are matched and SetPTTOptions marks
        /// PTT3-PTT5 not applicable.
        /// </summary>
        public const int PTT_SETTING_ONLY_TR = 5;
        public const int PTT_SETTINGS_IF_LR = 2;
        #endregion

        #region Enums
        /// <summary>
        /// Number of slots in a frame; ErrorsInTDMAAfterChange and Transpose index exactly this
        /// many characters.
        /// </summary>
        private const int TDMA_SLOTS = 6;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds fresh settings with five empty PTT entries, runs ExecuteRules and then takes the
        /// first snapshot.
        /// </summary>
        public DataVoiceSettings(DataVoice parent)
            : base(parent)
        {
            // m_PTT starts as an array of five nulls from its field initializer, so every entry
            // must be filled before any rule touches it.
            for (int i = 0; i < m_PTT.Length; ++i)
            {
                m_PTT[i] = new StringEnum();
            }
            // The setter only writes through to m_settingsCloned when the value differs. Because
            // m_numberPTTs already starts at PTT_SETTING_ONLY_TR, this leaves the snapshot, which
            // does not exist yet, untouched.
            NumberPTTs = PTT_SETTING_ONLY_TR;
            SlotFrameType = TDMAFrameType.None;
            ResourceManager = parent.ResourceManager;
            // Rules run before the snapshot is taken, so the snapshot already holds the derived
            // option lists and values; otherwise the first GetChanges would report them as edits.
            ExecuteRules();
            // Passing false stops the copy from creating its own snapshot, so the chain is exactly
            // one level deep.
            m_settingsCloned = new DataVoiceSettings(Parent, this, false);
        }
        /// <summary>
        /// Copy constructor used for snapshots and rollbacks. The StringEnum fields get separate
        /// objects constructed from the other instance's, while strings, flags and the frame type
        /// are assigned directly.
        /// </summary>
        public DataVoiceSettings(DataVoice parent, DataVoiceSettings other, bool clone)
            : base(parent, other)
        {
            ResourceManager = parent.ResourceManager;
            m_TDMAFrame = other.m_TDMAFrame;
            m_slotFrameType = other.m_slotFrameType;
            m_rebroadcastMap = other.m_rebroadcastMap;
            m_ActiveRebroadcast = other.m_ActiveRebroadcast;
            m_data = new StringEnum(other.m_data);
            m_rxPriorityVoice = other.m_rxPriorityVoice;
            m_saSchedulerRX = other.m_saSchedulerRX;
            m_dataBurstSize = new StringEnum(other.m_dataBurstSize);
            m_reservedSlots = new StringEnum(other.m_reservedSlots);
            m_ARQ = new StringEnum(other.m_ARQ);
            // All five PTT entries are copied regardless of NumberPTTs, so a snapshot keeps
            // PTT3-PTT5 even in two-PTT mode.
            for (int i = 0; i < PTT_SETTING_ONLY_TR; ++i)
            {
                m_PTT[i] = new StringEnum(other.m_PTT[i]);
            }
            m_numberPTTs = other.m_numberPTTs;
            // Rules are re-run on the copy so its option lists match its own frame and data
            // values.
            ExecuteRules();
			// Only a copy made with clone true gets a snapshot of its own; internal snapshot
			// copies pass false.
			if (clone)
			{
				m_settingsCloned = new DataVoiceSettings(Parent, this, false);
			}
        }
        /// <summary>
        /// Public copy constructor; always gives the new object its own snapshot.
        /// </summary>
        public DataVoiceSettings(DataVoice parent, DataVoiceSettings other)
            : this(parent, other, true)
        {
        }
        #endregion

        #region Properties

		/// <summary>
		/// Plain field access: setting it neither runs rules nor updates the snapshot, so callers
		/// that need new options must trigger that themselves.
		/// </summary>
		[Browsable(false)]
        public TDMAFrameType SlotFrameType
        {
            get { return m_slotFrameType; }
            set { m_slotFrameType = value; }
        }

		/// <summary>
		/// When true, SetPTTOptions, SetDataOptions and AssignDefaultTalkGroup overwrite current
		/// values with the freshly computed defaults instead of only adjusting defaults.
		/// </summary>
		[Browsable(false)]
		public bool HasSlotFrameTypeChanged 
		{
			get { return m_hasSlotFrameTypeChanged; }
			set { m_hasSlotFrameTypeChanged = value; }
		}

        /// <summary>
        /// Display text for the slot type. Rebroadcast splits into 'Active Retrans' or 'Retrans
        /// V/D' by ActiveRebroadcast, and None and any unlisted enum value both give 'None'.
        /// </summary>
        public string SlotFrameTypeToString()
        {
            string returnValue = string.Empty;

            switch (SlotFrameType)
            {
                case TDMAFrameType.None:
                    returnValue = NONE;
                    break;

                case TDMAFrameType.Voice:
                    returnValue = SLOT_TYPE_VOICE;
                    break;

                case TDMAFrameType.Rebroadcast:
                    if (ActiveRebroadcast)
                    {
                        returnValue = SLOT_TYPE_ACTIVE;
                    }
                    else
                    {
                        returnValue = SLOT_TYPE_REBROADCAST;
                    }
                    break;

                default:
                    returnValue = NONE;
                    break;
            }
            return returnValue;
        }

		/// <summary>
		/// Written through to the snapshot as well, so a change of PTT count is never reported by
		/// GetChanges nor undone by HandleRollback.
		/// </summary>
		[Browsable(false)]
        public int NumberPTTs
        {
            get { return m_numberPTTs; }
            set 
            {
                if (m_numberPTTs != value)
                {
                    m_numberPTTs = value;
                    m_settingsCloned.m_numberPTTs = value;
                }
            }
        }

        /// <summary>
        /// Changing the frame runs the full confirmation flow. HandlePropertyValueChanged may show
        /// the change dialog and, if the user declines, restore m_TDMAFrame from the snapshot
        /// before the lines below run.
        /// </summary>
        [DisplayOrder(10)]
        [Browsable(false)]
        public string TDMAFrame
        {
            get { return m_TDMAFrame; }
            set
            {
                if (m_TDMAFrame != value)
                {
                    m_TDMAFrame = value;
                    HandlePropertyValueChanged(SERIALIZATION_TDMA_FRAME);
                    // The snapshot is refreshed only when the resulting frame passes
                    // ErrorsInTDMAAfterChange; a frame that fails keeps the older snapshot as the
                    // rollback target.
                    if (false == ErrorsInTDMAAfterChange())
                    {
                       m_settingsCloned = new DataVoiceSettings(Parent, this, false);
                    }
                    // Runs after the snapshot step so the situational-awareness check and
                    // property-editor refresh see the final frame, whether accepted or rolled
                    // back.
                    CheckSituationalAwareness();
                }
            }
        }

        /// <summary>
        /// Reports an invalid frame only in active rebroadcast (Rebroadcast slot type with
        /// ActiveRebroadcast set); every other case returns false. The frame must contain at least
        /// one 'R', and its 'R' count must not exceed the count of characters that are neither 'R'
        /// nor 'X'.
        /// </summary>
        private bool ErrorsInTDMAAfterChange()
        {
            bool retValue = false;
            // C2086514 : do nothing if errors
            string tdmaToCheck = m_TDMAFrame;

            bool activeRebroadcast = SlotFrameType == TDMAFrameType.Rebroadcast && ActiveRebroadcast;
           
            // if there are no R's it is wrong
            if (activeRebroadcast && !tdmaToCheck.Contains("R"))
                retValue = true;
            if (!retValue)
            {
                if (activeRebroadcast)
                {
                    // count out the r's and the dash x's
                    int numberR = 0, numberX = 0, numberNonXOrR = 0;
                    // Indexes the first TDMA_SLOTS characters, so the frame is assumed to be at
                    // least six characters long in active rebroadcast.
                    for (int i = 0; i < TDMA_SLOTS; ++i)
                    {
                        if (tdmaToCheck[i] == 'R')
                            ++numberR;
                        else if (tdmaToCheck[i] == 'X')
                            ++numberX;
                        else
                            ++numberNonXOrR;
                    }
                    // For example '111RRR' has three R and three others, which passes; '11RRRR'
                    // has four R against two others, which is an error.
                    if (numberR > numberNonXOrR)
                        retValue = true;
                }
            }
            return retValue;
        }
                
		/// <summary>
		/// Written through to the snapshot, so map edits bypass the confirmation dialog and are
		/// kept on rollback.
		/// </summary>
		[Browsable(false)]
        public string RebroadcastMap
        {
            get { return m_rebroadcastMap; }
            set 
            {
                if (m_rebroadcastMap != value)
                {
                    m_rebroadcastMap = value;
                    m_settingsCloned.m_rebroadcastMap = value;
                }
            }
        }

		/// <summary>
		/// Mirrored into the snapshot like RebroadcastMap, then the situational-awareness check and
		/// editor refresh run because this flag feeds into them.
		/// </summary>
		[Browsable(false)]
		public bool RxPriorityVoice
        {
            get { return m_rxPriorityVoice; }
            set 
            {
                if (m_rxPriorityVoice != value)
                {
                    m_rxPriorityVoice = value;
                    m_settingsCloned.m_rxPriorityVoice = value;
                    CheckSituationalAwareness();
                }
            }
        }

        /// <summary>
        /// Data runs the confirmation flow like TDMAFrame. Its new value changes which slots count
        /// as data, which is why the situational-awareness check follows.
        /// </summary>
        [DisplayOrder(30)]
        [Category("Voice/Data Settings")]
        public StringEnum Data
        {
            get { return m_data; }
            set 
            {
                if (m_data != value)
                {
                    m_data = value;
                    // HandlePropertyValueChanged returns true on every path, so this block runs
                    // after both a confirmed change and a rollback; the snapshot then takes
                    // whatever values remain.
                    if (HandlePropertyValueChanged(SERIALIZATION_DATA))
                    {
                        CheckSituationalAwareness();
                        m_settingsCloned = new DataVoiceSettings(Parent, this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Burst size runs the confirmation flow, then rebuilds the snapshot from the resulting
        /// values.
        /// </summary>
        [DisplayOrder(40)]
        [Category("Voice/Data Settings")]
        public StringEnum DataBurstSize
        {
            get { return m_dataBurstSize; }
            set
            {
                if (m_dataBurstSize != value)
                {
                    m_dataBurstSize = value;
                    if (HandlePropertyValueChanged(SERIALIZATION_DATA_BURST_SIZE))
                    {
                        m_settingsCloned = new DataVoiceSettings(Parent, this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Written straight into the snapshot, so reserved-slot changes are not listed by
        /// GetChanges and survive a rollback.
        /// </summary>
        [DisplayOrder(50)]
        [Category("Voice/Data Settings")]
        public StringEnum ReservedSlots
        {
            get { return m_reservedSlots; }
            set
            {
                if (m_reservedSlots != value)
                {
                    m_reservedSlots = value;
                    m_settingsCloned.m_reservedSlots = value;
                }
            }
        }

        /// <summary>
        /// Mirrored into the snapshot like ReservedSlots.
        /// </summary>
        [DisplayOrder(60)]
        [Category("Voice/Data Settings")]
        public StringEnum ARQ
        {
            get { return m_ARQ; }
            set
            {
                if (m_ARQ != value)
                {
                    m_ARQ = value;
                    m_settingsCloned.m_ARQ = value;
                }
            }
        }

        /// <summary>
        /// PTT1 is mirrored into the snapshot, and PTT4 is kept in step with it as described below.
        /// </summary>
        [DisplayOrder(70)]
        [Category("Voice/Data Settings")]
        public StringEnum PTT1
        {
            get { return m_PTT[0]; }
            set
            {
                if (m_PTT[0] != value)
                {
                    m_PTT[0] = value;
                    m_settingsCloned.m_PTT[0] = value;
                    // C2078989 
                    if (m_PTT[3].OptionSet.Contains(m_PTT[0].Value))
                    {
                        // PTT4 follows PTT1 whenever PTT4's option list offers the new value. For
                        // example, setting PTT1 to 'Talk over Talk 2' also sets PTT4 to it if that
                        // option exists there.
                        m_PTT[3].Value = m_PTT[0].Value;
                        // The snapshot receives the same PTT4 object rather than a copy, so
                        // GetChanges sees no difference for PTT4 afterwards.
                        m_settingsCloned.m_PTT[3] = m_PTT[3];
                    }
                }
            }
        }

        /// <summary>
        /// Same pairing as PTT1: PTT5 follows PTT2 when PTT5 offers the value.
        /// </summary>
        [DisplayOrder(80)]
        [Category("Voice/Data Settings")]
        public StringEnum PTT2
        {
            get { return m_PTT[1]; }
            set
            {
                if (m_PTT[1] != value)
                {
                    m_PTT[1] = value;
                    m_settingsCloned.m_PTT[1] = value;
                    // C2078989
                    if (m_PTT[4].OptionSet.Contains(m_PTT[1].Value))
                    {
                        // As with PTT4, the snapshot is given the live PTT5 object.
                        m_PTT[4].Value = m_PTT[1].Value;
                        m_settingsCloned.m_PTT[4] = m_PTT[4];
                    } 
                 }
            }
        }

        /// <summary>
        /// PTT3 has no follower and is only mirrored into the snapshot.
        /// </summary>
        [DisplayOrder(90)]
        [Category("Voice/Data Settings")]
        public StringEnum PTT3
        {
            get { return m_PTT[2]; }
            set
            {
                if (m_PTT[2] != value)
                {
                    m_PTT[2] = value;
                    m_settingsCloned.m_PTT[2] = value;
                }
            }
        }

        [DisplayOrder(100)]
        [Category("Voice/Data Settings")]
        public StringEnum PTT4
        {
            get { return m_PTT[3]; }
            set
            {
                if (m_PTT[3] != value)
                {
                    m_PTT[3] = value;
                    m_settingsCloned.m_PTT[3] = value;
                }
            }
        }

        [DisplayOrder(110)]
        [Category("Voice/Data Settings")]
        public StringEnum PTT5
        {
            get { return m_PTT[4]; }
            set
            {
                if (m_PTT[4] != value)
                {
                    m_PTT[4] = value;
                    m_settingsCloned.m_PTT[4] = value;
                }
            }
        }

		/// <summary>
		/// Mirrored into the snapshot. ActiveRebroadcast decides whether ToXml writes a transposed
		/// map, whether FromXml reads one, and how SlotFrameTypeToString labels Rebroadcast.
		/// </summary>
		[Browsable(false)]
        public bool ActiveRebroadcast
        {
            get { return m_ActiveRebroadcast; }
            set 
            {
                if (m_ActiveRebroadcast != value)
                {
                    m_ActiveRebroadcast = value;
                    m_settingsCloned.m_ActiveRebroadcast = value;
                }
            }
        }

		/// <summary>
		/// Mirrored into the snapshot. When any member station is a leader radio, GetChanges leaves
		/// this flag out of its list.
		/// </summary>
		[Browsable(false)]
		public bool SASchedulerRX
		{
			get { return m_saSchedulerRX; }
			set
			{
				if (m_saSchedulerRX != value)
				{
					m_saSchedulerRX = value;
					m_settingsCloned.m_saSchedulerRX = value;
				}
			}
		}
        #endregion

        #region Methods
        /// <summary>
        /// Builds the rows for the confirmation dialog, each row being display name, old value and
        /// new value compared against m_settingsCloned. It also collects net-switch changes the new
        /// frame would cause. The property being edited is skipped, so only side effects of that
        /// edit are listed. m_stationsToFix is reset here and filled for HandlePropertyValueChanged
        /// to apply later.
        /// </summary>
        public List<string[]> GetChanges(string modifiedProperty)
        {
            List<string[]> returnValue = new List<string[]>();
            m_stationsToFix = new List<IStation>();
            // We should be able to make this work dynamically with knowledge of what properties have changed
            // But this works for now
            string[] listOfSwitchableParams;
            // With at least one leader-radio station, PTT3-PTT5 and SASchedulerRX are left out of
            // the comparison.
            if (HaveLeaderRadios())
            {
                listOfSwitchableParams = new string[] {
                    SERIALIZATION_TDMA_FRAME, SERIALIZATION_DATA,
                    SERIALIZATION_RX_PRIORITY_VOICE, SERIALIZATION_DATA_BURST_SIZE, SERIALIZATION_RESERVED_SLOTS, SERIALIZATION_ARQ, "PTT1", "PTT2"};
            }
			else
			{
				listOfSwitchableParams = new string[] {
					SERIALIZATION_TDMA_FRAME, SERIALIZATION_DATA,
					SERIALIZATION_RX_PRIORITY_VOICE, SERIALIZATION_DATA_BURST_SIZE, SERIALIZATION_RESERVED_SLOTS, SERIALIZATION_ARQ, "PTT1", "PTT2", 
					"PTT3", "PTT4", "PTT5", "SASchedulerRX"};
			}
            foreach(string parameter in listOfSwitchableParams)
            {
                if (parameter != modifiedProperty)
                {
                    // Returns null when the property is visible in neither object, or visible in
                    // both with equal values; such entries add no row.
                    string[] changes = AddToListOfChanges(parameter, m_settingsCloned);
                    if (changes != null)
                    {
                        returnValue.Add(changes);
                    }
                }
            }
            // check NetSwitches
            if (m_TDMAFrame != m_settingsCloned.m_TDMAFrame)
            {
                // Stations are only asked when the frame differs from the snapshot. Passing false
                // returns rows for the dialog, and stations that return any are remembered so the
                // same call can be repeated with true after confirmation.
                foreach (IStation station in Parent.ExtendedWaveform.GetAssociatedNetwork().MemberStations)
                {
                    INetSwitchTDMASynch nss = station as INetSwitchTDMASynch;
                    if (nss != null)
                    {
                        List<string[]> currChange = nss.CheckNetSwitchesAgainstTDMA(
                            Parent.ExtendedWaveform.GetAssociatedNetwork().Name, TDMAFrame, false);
                        if (currChange.Count > 0)
                        {
                            m_stationsToFix.Add(station);
                            returnValue.AddRange(currChange);
                        }
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// True as soon as any member station's FriendlyName contains '-LR' (case-sensitive); false
        /// for an empty station list.
        /// </summary>
        private bool HaveLeaderRadios()
        {
            bool retValue = false;
            foreach (IStation station in Parent.ExtendedWaveform.GetAssociatedNetwork().MemberStations)
            {
                if (station.FriendlyName.Contains("-LR"))
                {
                    retValue = true;
                    break;
                }
            }
            return retValue;
        }
        /// <summary>
        /// With true, restores every tracked field from the snapshot and re-runs the rules. With
        /// false, accepts the current state by replacing the snapshot with a fresh copy.
        /// </summary>
        public void HandleRollback(bool doRollback)
        {
            if (doRollback)
            {
                m_TDMAFrame = m_settingsCloned.m_TDMAFrame;
                m_slotFrameType = m_settingsCloned.m_slotFrameType;
                m_rebroadcastMap = m_settingsCloned.m_rebroadcastMap;
                // New StringEnum objects are built from the snapshot's, so later edits do not
                // reach back into the snapshot.
                m_data = new StringEnum(m_settingsCloned.m_data);
                m_rxPriorityVoice = m_settingsCloned.m_rxPriorityVoice;
                m_dataBurstSize = new StringEnum(m_settingsCloned.m_dataBurstSize);
                m_reservedSlots = new StringEnum(m_settingsCloned.m_reservedSlots);
                m_ARQ = new StringEnum(m_settingsCloned.m_ARQ);
                m_ActiveRebroadcast = m_settingsCloned.m_ActiveRebroadcast;
				m_saSchedulerRX = m_settingsCloned.m_saSchedulerRX;
				// Only the first NumberPTTs entries are restored. NumberPTTs itself is not,
				// because its setter already keeps the snapshot equal.
				for (int i = 0; i < NumberPTTs; ++i)
                {
                    m_PTT[i] = new StringEnum(m_settingsCloned.m_PTT[i]);
                }
                // Rules re-run so option lists match the restored frame and data values.
                ExecuteRules();
            }
            else
            {
                m_settingsCloned = new DataVoiceSettings(Parent, this, false);
            }
        }

        /// <summary>
        /// Runs the TDMA confirmation flow without assigning a frame, using whatever m_TDMAFrame
        /// currently holds.
        /// </summary>
        public bool OKToChangeTDMA()
        {
            return HandlePropertyValueChanged(SERIALIZATION_TDMA_FRAME);
        }

        /// <summary>
        /// Central change handler. It re-runs the rules, and only when the waveform's warning
        /// option is WarnAndNotify does it show the changes and let the user accept or roll back.
        /// For a TDMA change it then pushes the resulting frame to every station's net switches. It
        /// returns true on every path.
        /// </summary>
        protected bool HandlePropertyValueChanged(string modifiedProperty)
        {
            bool retValue = true;
            bool changeTDMA = modifiedProperty == SERIALIZATION_TDMA_FRAME;

            // Rules must run before GetChanges so derived options and values already reflect the
            // new property value when they are diffed against the snapshot.
            ExecuteRules();  
            
            // now see if we're allowed to continue on:
            IConfigOption waveform = Parent.ExtendedWaveform as IConfigOption;
            if (waveform != null)
            {
                AbstractWaveformManagerConfigOption AWMCO = waveform.Configuration as AbstractWaveformManagerConfigOption;
                if (AWMCO != null)
                {
                    // With any other warning option, or when the waveform is not an IConfigOption
                    // with this configuration type, no dialog is shown, nothing is rolled back and
                    // the snapshot is not refreshed here.
                    if (AWMCO.WarningDialogOption == AbstractWaveformManagerConfigOption.WarningDialogOptions.WarnAndNotify)
                    {
                        List<string[]> changes = GetChanges(modifiedProperty);
                        // With no differences there is nothing to confirm and the flow continues
                        // straight to the TDMA step.
                        if (changes.Count > 0)
                        {
                            PropertyChangeConfirmationForm f = new PropertyChangeConfirmationForm();
                            f.Waveform = Parent.ExtendedWaveform;
                            f.Changes = changes;
                            if (f.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
                            {
                                // A frame failing ErrorsInTDMAAfterChange keeps the old snapshot
                                // even after the user says yes.
                                if (false == ErrorsInTDMAAfterChange())
                                {
                                    // reset the Clone to have the current values:
                                    m_settingsCloned = new DataVoiceSettings(Parent, this, false);
                                }
                                // if we changed the TDMA then check the NetSwitches
                                if (changeTDMA && m_stationsToFix != null)
                                {
                                    // Only stations that GetChanges found affected are applied
                                    // here; the loop below repeats the call for all stations when
                                    // the TDMA frame changed.
                                    foreach (IStation station in m_stationsToFix)
                                    {
                                        INetSwitchTDMASynch nss = station as INetSwitchTDMASynch;
                                        if (nss != null)
                                        {
                                            nss.CheckNetSwitchesAgainstTDMA(
                                            Parent.ExtendedWaveform.GetAssociatedNetwork().Name, TDMAFrame, true);
                                        }
                                    }
                                }
                                // Choosing not to be asked again downgrades the option to Notify
                                // and commits the waveform, so later changes skip the dialog.
                                if (f.DoNowShowAgain)
                                {
                                    AWMCO.WarningDialogOption = AbstractWaveformManagerConfigOption.WarningDialogOptions.Notify;
                                    waveform.Commit();
                                }
                            }
                            else
                            {
                                // Declining restores all tracked fields from the snapshot,
                                // including the property that triggered this call.
                                HandleRollback(true);
                            }
                        }
                    }
                }
            }
            // Runs for every TDMA change, even after a rollback; TDMAFrame then holds the restored
            // frame, so net switches are resynchronised to it.
            if (changeTDMA)
            {
                // change all the RSLs
                foreach (IStation station in Parent.ExtendedWaveform.GetAssociatedNetwork().MemberStations)
                {
                    INetSwitchTDMASynch nss = station as INetSwitchTDMASynch;
                    if (nss != null)
                    {
                        nss.CheckNetSwitchesAgainstTDMA(
                            Parent.ExtendedWaveform.GetAssociatedNetwork().Name, TDMAFrame, true);
                    }
                }
            }
            // Cleared so stale stations from this run are never applied by a later call.
            m_stationsToFix = null;
            return retValue;
        }

        /// <summary>
        /// Returns a three-element row [display name, old, new] or null. A property that became
        /// visible or hidden uses 'Not Applicable' on the hidden side. For example, burst size
        /// hidden before and showing '2 Slots' now gives [name, 'Not Applicable', '2 Slots'].
        /// </summary>
        protected string[] AddToListOfChanges(string property, DataVoiceSettings oldSettings)
        {
            string[] returnValue = null;
            string notApplicable = "Not Applicable";

            // The display name comes from a resource key such as 'DataVoiceSettings_Data_Name',
            // and the raw property name is used when the lookup gives null or empty.
            string propertyName = ResourceManager.GetString(string.Format("DataVoiceSettings_{0}_Name", property));
            // if it's visible for the old or the new then it should be included (IF the values are different)
            bool oldVisible = oldSettings.IsVisible(property);
            bool newVisible = IsVisible(property);
            if (oldVisible || newVisible)
            {
                if (oldVisible != newVisible)
                {
                    returnValue = new string[] { string.IsNullOrEmpty(propertyName) ? property : propertyName, 
                        oldVisible ? oldSettings.GetPropertyValue(property) : notApplicable, 
                            newVisible ? GetPropertyValue(property) : notApplicable };
                }
                // ok - they are the same so compare the values:
                else if (oldSettings.GetPropertyValue(property) != GetPropertyValue(property))
                {
                    returnValue = new string[] { string.IsNullOrEmpty(propertyName) ? property : propertyName,
                    oldSettings.GetPropertyValue(property), GetPropertyValue(property) };
                }
            }
            return returnValue;
        }

        /// <summary>
        /// RebroadcastMap counts as visible whenever the map is non-empty. Any other property is
        /// visible unless it carries a DisplayVisibleAttribute set to false; having no attribute
        /// means visible.
        /// </summary>
        protected bool IsVisible(string propertyName)
        {
            bool returnValue = true;
            if (propertyName == "RebroadcastMap")
            {
                returnValue = m_rebroadcastMap != string.Empty;
            }
            else
            {
                DisplayVisibleAttribute visibleAttr = GetAttribute(propertyName, typeof(DisplayVisibleAttribute)) as DisplayVisibleAttribute;
                if (visibleAttr != null && !visibleAttr.DisplayVisible)
                {
                    returnValue = false;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Does nothing unless the waveform implements ICheckSituationalAwareness. The property
        /// editor is refreshed only in that case, after the check.
        /// </summary>
        protected void CheckSituationalAwareness()
        {
            ICheckSituationalAwareness emcomp = Parent.ExtendedWaveform as ICheckSituationalAwareness;
            if (emcomp != null)
            {
                emcomp.CheckSituationalAwareness();
                TorteMex.PPS.Plugin.SPG.PropertyEditorHelper.RefreshPropertyEditor();
            }
        }

        /// <summary>
        /// String form of a property for change rows; unknown names give an empty string. Boolean
        /// flags become 'Enabled' or 'Disabled', and StringEnum properties return their current
        /// Value.
        /// </summary>
        public string GetPropertyValue(string propertyName)
        {
            string returnValue = string.Empty;
            if (propertyName == SERIALIZATION_TDMA_FRAME)
            {
                returnValue = m_TDMAFrame;
            }
            // "RebroadcastMap" is not being serialized anymore so this is just here for changelog purpose
            else if (propertyName == "RebroadcastMap")
            {
                // The map only has a value in active rebroadcast; otherwise it reads as empty, so
                // AddToListOfChanges sees no difference.
                if (SlotFrameType == TDMAFrameType.Rebroadcast && ActiveRebroadcast)
                {
                    returnValue = m_rebroadcastMap;
                }
            }
            else if (propertyName == SERIALIZATION_DATA)
            {
                returnValue = m_data.Value;
            }
            else if (propertyName == SERIALIZATION_RX_PRIORITY_VOICE)
            {
                returnValue = m_rxPriorityVoice ? "Enabled" : "Disabled";
            }
			else if (propertyName == SERIALIZATION_SA_SCHEDULER_RX)
			{
				returnValue = m_saSchedulerRX ? "Enabled" : "Disabled";
			}
			else if (propertyName == SERIALIZATION_DATA_BURST_SIZE)
            {
                returnValue = m_dataBurstSize.Value;
            }
            else if (propertyName == SERIALIZATION_RESERVED_SLOTS)
            {
                returnValue = m_reservedSlots.Value;
            }
            else if (propertyName == SERIALIZATION_ARQ)
            {
                returnValue = m_ARQ.Value;
            }
            else if (propertyName == "PTT1")
            {
                returnValue = m_PTT[0].Value;
            }
            else if (propertyName == "PTT2")
            {
                returnValue = m_PTT[1].Value;
            }
            else if (propertyName == "PTT3")
            {
                returnValue = m_PTT[2].Value;
            }
            else if (propertyName == "PTT4")
            {
                returnValue = m_PTT[3].Value;
            }
            else if (propertyName == "PTT5")
            {
                returnValue = m_PTT[4].Value;
            }
            else if (propertyName == "SlotFrameType")
            {
                returnValue = SlotFrameTypeToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Both methods throw through CheckForDisposedObject before attaching the attribute to the
        /// named property.
        /// </summary>
        public void SetApplicable(string propertyName, bool applicable)
        {
            this.CheckForDisposedObject();
            SetAttribute(propertyName, new ApplicableAttribute(applicable));
        }

        public void SetReportable(string propertyName, DisplayMode displayMode)
        {
            this.CheckForDisposedObject();
            SetAttribute(propertyName, new ReportableAttribute(displayMode));
        }

        // This is only being called by the UpdateConfigOption codepath and it is replacing the
        // TDMAFrame, the rebroadcast map, and the PTT params with the XML values.
        // Warning dialogs etc. don't need to happen in here
        public bool FromXml(XmlNode parentNode)
        {
            // Every XML element is optional, and a missing one leaves the field as it is, except
            // data, which falls back to None. Each value read is added to its StringEnum option
            // set first, so Value is always a member. Returns true on every path.
            bool retValue = true;

            XmlNode tdmaNode = parentNode.SelectSingleNode(XML_TDMA_FRAME_NODE);
            // The frame is uppercased so the 'D', 'R' and 'X' checks elsewhere match regardless of
            // the case in the file.
            if (tdmaNode != null)
                m_TDMAFrame = tdmaNode.Attributes[XML_TDMA_FRAME_ATTR].Value.ToUpper();

            XmlNode rxNode = parentNode.SelectSingleNode(XML_PRIORITY_VOICE_NODE);
            if (rxNode != null)
            {
                m_rxPriorityVoice = BooleanTranslator.TrueFalseToBoolean(rxNode.Attributes[XML_RX_ATTR].Value);
            }

            // The retransmit map is read only when ActiveRebroadcast is already true before
            // loading.
            if (ActiveRebroadcast)
            {
                XmlNode retransNode = parentNode.SelectSingleNode(XML_RETRANS_NODE);
                if (retransNode != null)
                    m_rebroadcastMap = retransNode.Attributes[XML_RETRANS_MAP_ATTR].Value.ToUpper();
            }

            XmlNode dataNode = parentNode.SelectSingleNode(XML_DATA_NODE);
            if (dataNode != null)
            {
                // Values unknown to the current option list are accepted by extending the list
                // rather than rejected.
                if (!m_data.OptionSet.Contains(dataNode.InnerText))
                {
                    m_data.OptionSet.Add(dataNode.InnerText);
                }
                m_data.Value = dataNode.InnerText;
            }
            else
            {
                // No data element means no data sharing, so Data is forced to None.
                if (!m_data.OptionSet.Contains(NONE))
                {
                    m_data.OptionSet.Add(NONE);
                }
                m_data.Value = NONE;
            }

            XmlNode dataBurstNode = parentNode.SelectSingleNode(XML_DATA_BURST_NODE);
            // The slots attribute is turned into the display form, '1' to '1 Slot' and '3' to '3
            // Slots'. Convert.ToInt32 throws a FormatException on a non-numeric attribute.
            if (dataBurstNode != null)
            {
                // Data Burst sizes are changeable now
                string value = string.Format("{0} Slot{1}", dataBurstNode.Attributes[XML_SLOTS_ATTR].Value,
                    Convert.ToInt32(dataBurstNode.Attributes[XML_SLOTS_ATTR].Value) > 1 ? "s" : string.Empty);

                if (!m_dataBurstSize.OptionSet.Contains(value))
                {
                    m_dataBurstSize.OptionSet.Add(value);
                }
                m_dataBurstSize.Value = value;
            }

            XmlNode protocolNode = parentNode.SelectSingleNode(XML_ARQ_NODE);
            if (protocolNode != null)
            {
                // The comparison ignores case: 'on' or 'ON' give Enabled, and any other text gives
                // Disabled.
                string value = protocolNode.Attributes[XML_ASSURED_ATTR].Value.ToLower() == "on"
                    ? "Enabled" : "Disabled";

                if (!m_ARQ.OptionSet.Contains(value))
                {
                    m_ARQ.OptionSet.Add(value);
                }
                m_ARQ.Value = value;
            }

            XmlNode reservedSlotsNode = parentNode.SelectSingleNode(XML_RESERVED_SLOTS_NODE);
            if (reservedSlotsNode != null)
            {
                // Reserved Slots change dynamically
                int iSlots = Convert.ToInt32(reservedSlotsNode.Attributes[XML_SLOTS_ATTR].Value);
                // Zero slots maps to None, for example '0' to 'None', '1' to '1 Slot' and '2' to
                // '2 Slots'.
                string value = (iSlots == 0) ? NONE : string.Format("{0} Slot{1}", iSlots, iSlots > 1 ? "s" : string.Empty);

                if (!m_reservedSlots.OptionSet.Contains(value))
                {
                    m_reservedSlots.OptionSet.Add(value);
                }
                m_reservedSlots.Value = value;
            }

            StringBuilder propertyName = new StringBuilder();
            // Reads elements PTT1 to PTT5; absent ones keep their current values.
            for (int i = 0; i < PTT_SETTING_ONLY_TR; ++i)
            {
                propertyName.Length = 0;
                propertyName.Append(XML_PTT_NODE);
                propertyName.Append(i + 1);
                XmlNode siNode = parentNode.SelectSingleNode(propertyName.ToString());
                if (siNode != null)
                {
                    if (!m_PTT[i].OptionSet.Contains(siNode.InnerText))
                    {
                        m_PTT[i].OptionSet.Add(siNode.InnerText);
                    }
                    m_PTT[i].Value = siNode.InnerText;
                }
            }

            // assume that if the original data was "None" and we are now not "None" that a user manually added a line and we need 
            // to let the user know that none will not be allowed
            bool originalValueWasNone = m_data.Value == NONE;

            // The Data value is captured before ExecuteRules so the check below can detect the
            // rules turning None into Dedicated. The snapshot is then rebuilt so a loaded
            // configuration is not reported as user edits.
            ExecuteRules();
            m_settingsCloned = new DataVoiceSettings(Parent, this, false);

            // The warning is raised only when the rules switched None to Dedicated, the frame has
            // a 'D' slot, and parent services are available; its text names the network.
            if (originalValueWasNone && m_data.Value == DATA_DEDICATED)
            {
                if (TDMAFrame.Contains('D'))
                {
                    if (Parent != null && Parent.PlatformServices != null && Parent.ExtendedWaveform != null)
                    {
                        // log a warning
                        Parent.PlatformServices.UserNotificationService.AddNotification(Parent,
                            string.Format(ResourceManager.GetString("WarningNoneResetToDedicated"), Parent.ExtendedWaveform.GetAssociatedNetwork().Name),
                            UserNotificationMessageType.Warning);
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Writes all settings as child elements of parentNode, with map texts lowercased. Data
        /// burst, ARQ and reserved slots are written only when their DisplayVisibleAttribute exists
        /// and is true, which is stricter than IsVisible.
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            XmlDocument doc = parentNode.OwnerDocument;

            XmlElement tdmaElement = doc.CreateElement(XML_TDMA_FRAME_NODE);
            XmlAttribute attrMap = doc.CreateAttribute(XML_TDMA_FRAME_ATTR);
            attrMap.Value = m_TDMAFrame.ToLower();

            tdmaElement.Attributes.Append(attrMap);
            parentNode.AppendChild(tdmaElement);


            // slot type Retransmit
            if (SlotFrameType == TDMAFrameType.Rebroadcast)
            {
                // A retransmit element is written only for the Rebroadcast slot type, always
                // enabled, and carries a transposed map only in active rebroadcast.
                XmlElement retransElement = doc.CreateElement(XML_RETRANS_NODE);
                XmlAttribute attrEnable = doc.CreateAttribute(XML_ENABLE_RETRANS_ATTR);
                attrEnable.Value = BooleanTranslator.BooleanToTrueFalse(true);
                retransElement.Attributes.Append(attrEnable);

                if (ActiveRebroadcast)
                {
                    XmlAttribute attrMapRetrans = doc.CreateAttribute(XML_RETRANS_MAP_ATTR);
                    attrMapRetrans.Value = Transpose(m_rebroadcastMap.ToLower());
                    retransElement.Attributes.Append(attrMapRetrans);
                }

                parentNode.AppendChild(retransElement);
            }

            XmlElement reBroadcastElement = doc.CreateElement(XML_REBROADCAST_NODE);
            // Rebroadcast reads enabled only for the Voice slot type; RebroadcastNetwork is
            // written as disabled in every case.
            if (SlotFrameType == TDMAFrameType.Voice)
            {
                reBroadcastElement.InnerText = GENERAL_PARAM_ENABLED;
            }
            else
            {
                reBroadcastElement.InnerText = GENERAL_PARAM_DISABLED;
            }
            parentNode.AppendChild(reBroadcastElement);

            XmlElement reBroadcastNetworkElement = doc.CreateElement(XML_REBROADCAST_NETWORK_NODE);
            reBroadcastNetworkElement.InnerText = GENERAL_PARAM_DISABLED;
            parentNode.AppendChild(reBroadcastNetworkElement);

			XmlElement saSchedulerRXElement = doc.CreateElement(XML_SA_SCHEDULER_RX_NODE);
			saSchedulerRXElement.InnerText = BooleanTranslator.BooleanToTrueFalse(m_saSchedulerRX);
			parentNode.AppendChild(saSchedulerRXElement);

            // Data Slot Element
            XmlElement dataElement = doc.CreateElement(XML_DATA_NODE);
            dataElement.InnerText = m_data.Value;
            parentNode.AppendChild(dataElement);


            // Data Burst Element
            DisplayVisibleAttribute dva = (DisplayVisibleAttribute)GetAttribute(SERIALIZATION_DATA_BURST_SIZE, typeof(DisplayVisibleAttribute));
            // Reads the same attribute that SetDataBurstSizeOptions sets to false when no burst
            // size applies, so a hidden burst size produces no limit element.
            if (dva != null && dva.DisplayVisible)
            {
                if (m_dataBurstSize.Value.Length > 0)
                {
                    XmlElement dataBurstElement = doc.CreateElement(XML_DATA_BURST_NODE);
                    XmlAttribute attrSlots = doc.CreateAttribute(XML_SLOTS_ATTR);
                    // Only the first character is written, so '2 Slots' becomes '2'; this relies
                    // on single-digit counts, which a six-slot frame guarantees.
                    attrSlots.Value = m_dataBurstSize.Value.Substring(0, 1);
                    dataBurstElement.Attributes.Append(attrSlots);
                    parentNode.AppendChild(dataBurstElement);
                }
            }

            // Data-Group
            if (m_data.Value != NONE && m_data.Value != DATA_DEDICATED)
            {
                // Written only for shared data; the group number is the last character of the
                // value, so 'Share with Talk Group 3' gives num='3'.
                XmlElement dataGroupElement = doc.CreateElement(XML_DATA_GROUP_NODE);
                XmlAttribute attrNum = doc.CreateAttribute(XML_NUM_ATTR);
                attrNum.Value = m_data.Value.Substring(m_data.Value.Length - 1, 1);

                dataGroupElement.Attributes.Append(attrNum);
                parentNode.AppendChild(dataGroupElement);
            }

            // Arq
            dva = (DisplayVisibleAttribute)GetAttribute(SERIALIZATION_ARQ, typeof(DisplayVisibleAttribute));
            if (dva != null && dva.DisplayVisible)
            {
                XmlElement arqElement = doc.CreateElement(XML_ARQ_NODE);
                XmlAttribute attrAssured = doc.CreateAttribute(XML_ASSURED_ATTR);
                // Maps back to the on/off values FromXml reads.
                attrAssured.Value = m_ARQ.Value == "Enabled" ? "on" : "off";
                arqElement.Attributes.Append(attrAssured);
                parentNode.AppendChild(arqElement);
            }

            // Reserved Slots
            dva = (DisplayVisibleAttribute)GetAttribute(SERIALIZATION_RESERVED_SLOTS, typeof(DisplayVisibleAttribute));
            if (dva != null && dva.DisplayVisible)
            {
                XmlElement reservedSlotsElement = doc.CreateElement(XML_RESERVED_SLOTS_NODE);
                XmlAttribute attrSlots = doc.CreateAttribute(XML_SLOTS_ATTR);
                // Reverses FromXml's mapping: None gives '0' and '2 Slots' gives '2'.
                attrSlots.Value = m_reservedSlots.Value == NONE 
                    ? "0" : m_reservedSlots.Value.Substring(0, 1);
                reservedSlotsElement.Attributes.Append(attrSlots);
                parentNode.AppendChild(reservedSlotsElement);
            }

            XmlElement rxPriorityVoiceElement = doc.CreateElement(XML_PRIORITY_VOICE_NODE);
            XmlAttribute atttrRX = doc.CreateAttribute(XML_RX_ATTR);
            atttrRX.Value = BooleanTranslator.BooleanToTrueFalse(m_rxPriorityVoice);
            rxPriorityVoiceElement.Attributes.Append(atttrRX);
            parentNode.AppendChild(rxPriorityVoiceElement);

            // PTT
            StringBuilder pttName = new StringBuilder();
            // All five PTT elements are written regardless of NumberPTTs, so a two-PTT
            // configuration still emits PTT3 to PTT5.
            for (int i = 0; i < PTT_SETTING_ONLY_TR; ++i)
            {
                pttName.Length = 0;
                pttName.Append(XML_PTT_NODE);
                pttName.Append(i + 1);
                XmlElement pttElement = doc.CreateElement(pttName.ToString());
                pttElement.InnerText = m_PTT[i].Value;
                parentNode.AppendChild(pttElement);
            }
        }

        /// <summary>
        /// Turns a slot-indexed map into a group-indexed one. Position i holding digit n puts the
        /// character for i at position n-1. For example 'xxx123' gives '345xxx'. Expects lowercase
        /// input with only 'x', '-', ' ' or digits 1-6; another character makes Convert.ToInt16
        /// throw, and 0 or a digit above 6 indexes outside the array.
        /// </summary>
        private string Transpose(string map)
        {
            char[] transposed = new char[TDMA_SLOTS];
            for (int i = 0; i < transposed.Length; i++)
            {
                transposed[i] = NO_TDMA;
            }

            // Dashes and spaces count as unassigned, just like 'x'.
            map = map.Replace('-', NO_TDMA);
            map = map.Replace(' ', NO_TDMA);

            int index = 0;
            string assignee = "x";

            for (int i = 0; i < map.Length; i++)
            {
                assignee = map.Substring(i, 1);
                if (!assignee.Equals("x"))
                {
                    index = Convert.ToInt16(assignee) - 1;
                    transposed[index] = i.ToString()[0];
                }
            }

            return new string(transposed);
        }
        #endregion

        #region Serialization
        #region Constants
        /// <summary>
        /// Keys and version numbers for the binary form. GetObjectData writes version 7, and the
        /// deserialization constructor reads versions 1 to 7.
        /// </summary>
        private const string TYPE_NAME = "DataVoiceSettings";
        private const string SERIALIZATION_IDENTIFIER = TYPE_NAME + "SerializationVersion";
        private const int SERIALIZATION_VERSION = 7;
        private const string SERIALIZATION_TDMA_FRAME = "TDMAFrame";
        private const string SERIALIZATION_RETRANS_MAP = "RetransMap";
        private const string SERIALIZATION_DATA = "Data";
        private const string SERIALIZATION_RX_PRIORITY_VOICE = "RxPriorityVoice";
		private const string SERIALIZATION_SA_SCHEDULER_RX = "SASchedulerRX";
		private const string SERIALIZATION_DATA_BURST_SIZE = "DataBurstSize";
        private const string SERIALIZATION_RESERVED_SLOTS = "ReservedSlots";
        private const string SERIALIZATION_ARQ = "ARQ";
        private const string SERIALIZATION_PTT1 = "PTT1";
        private const string SERIALIZATION_PTT2 = "PTT2";
        private const string SERIALIZATION_PTT = "PTT";
        private const string SERIALIZATION_NUMBER_PTTS = "NumberPTTs";
        private const string SERIALIZATION_ACTIVE_REBROADCAST = "ActiveRebroadcast";
        private const string SERIALIZATION_SLOTFRAMETYPE = "SlotFrameType";

        /// <summary>
        /// Prefixes that OnDeserializationComplete rewrites in loaded PTT values, turning 'Talk/'
        /// into 'Talk over ' and 'GPS/' into 'GPS Only over '.
        /// </summary>
        private const string OLD_TALK_PTT_VALUE = "Talk/";
        private const string NEW_TALK_PTT_VALUE = "Talk over ";
        private const string OLD_GPS_PTT_VALUE = "GPS/";
        private const string NEW_GPS_PTT_VALUE = "GPS Only over ";


        #endregion
        #region Constructors
        /// <summary>
        /// Restores fields according to the stored version. Each older version reads fewer keys and
        /// leaves the rest at their field initializers or defaults. A missing version key leaves
        /// serializationVersion at -1, where only the default rebroadcast map is set. An unlisted
        /// version throws UnsupportedObjectVersionException.
        /// </summary>
        protected DataVoiceSettings(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // A SerializationException is only traced, so data without a version key falls through
            // to the -1 branch instead of failing.
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException s)
            {
                Trace.WriteLine(s.Message);
            }

            // Besides an exact match, each of the top three branches also accepts data for which
            // SerializationHelper.IsVersionSupported reports that version; GetObjectData records 5
            // and 6 through AddSupportedVersion.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_TDMAFrame = info.GetString(SERIALIZATION_TDMA_FRAME);
                m_rebroadcastMap = info.GetString(SERIALIZATION_RETRANS_MAP);
                m_data = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA, typeof(object));
                m_rxPriorityVoice = info.GetBoolean(SERIALIZATION_RX_PRIORITY_VOICE);
                m_dataBurstSize = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA_BURST_SIZE, typeof(object));
                m_reservedSlots = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_RESERVED_SLOTS, typeof(object));
                m_ARQ = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_ARQ, typeof(object));
                m_numberPTTs = info.GetInt32(SERIALIZATION_NUMBER_PTTS);
                StringBuilder nodeName = new StringBuilder();

                for (int i = 0; i < 5; ++i)
                {
                    nodeName.Length = 0;
                    nodeName.Append(SERIALIZATION_PTT);
                    nodeName.Append(i + 1);
                    m_PTT[i] = (TorteMex.PPS.Core.StringEnum)info.GetValue(nodeName.ToString(), typeof(object));
                    // A PTT entry read as null is replaced with an empty StringEnum so later code
                    // can use its Value and OptionSet.
                    if (m_PTT[i] == null)
                    {
                        m_PTT[i] = new TorteMex.PPS.Core.StringEnum();
                    }
                }
                m_ActiveRebroadcast = info.GetBoolean(SERIALIZATION_ACTIVE_REBROADCAST);
                SlotFrameType = (TDMAFrameType)info.GetInt32(SERIALIZATION_SLOTFRAMETYPE);
				m_saSchedulerRX = info.GetBoolean(SERIALIZATION_SA_SCHEDULER_RX);
            }
            else if (serializationVersion == 6 || SerializationHelper.IsVersionSupported(info, TYPE_NAME, 6))
            {
                // Version 6 has no SASchedulerRX key, so the flag keeps its initial false.
                m_TDMAFrame = info.GetString(SERIALIZATION_TDMA_FRAME);
                m_rebroadcastMap = info.GetString(SERIALIZATION_RETRANS_MAP);
                m_data = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA, typeof(object));
                m_rxPriorityVoice = info.GetBoolean(SERIALIZATION_RX_PRIORITY_VOICE);
                m_dataBurstSize = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA_BURST_SIZE, typeof(object));
                m_reservedSlots = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_RESERVED_SLOTS, typeof(object));
                m_ARQ = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_ARQ, typeof(object));
                m_numberPTTs = info.GetInt32(SERIALIZATION_NUMBER_PTTS);
                StringBuilder sbSerial = new StringBuilder();

                for (int i = 0; i < 5; ++i)
                {
                    sbSerial.Length = 0;
                    sbSerial.Append(SERIALIZATION_PTT);
                    sbSerial.Append(i + 1);
                    m_PTT[i] = (TorteMex.PPS.Core.StringEnum)info.GetValue(sbSerial.ToString(), typeof(object));
                    if (m_PTT[i] == null)
                    {
                        m_PTT[i] = new TorteMex.PPS.Core.StringEnum();
                    }
                }
                m_ActiveRebroadcast = info.GetBoolean(SERIALIZATION_ACTIVE_REBROADCAST);
                SlotFrameType = (TDMAFrameType)info.GetInt32(SERIALIZATION_SLOTFRAMETYPE);
            }
            else if (serializationVersion == 5 || SerializationHelper.IsVersionSupported(info, TYPE_NAME, 5))
            {
                // Version 5 stores neither map, active-rebroadcast flag nor slot frame type; the
                // map takes the default and the others keep their initial values.
                m_TDMAFrame = info.GetString(SERIALIZATION_TDMA_FRAME);
                m_rebroadcastMap = DEFAULT_REBROADCAST_MAP;
                m_data = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA, typeof(object));
                m_rxPriorityVoice = info.GetBoolean(SERIALIZATION_RX_PRIORITY_VOICE);
                m_dataBurstSize = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA_BURST_SIZE, typeof(object));
                m_reservedSlots = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_RESERVED_SLOTS, typeof(object));
                m_ARQ = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_ARQ, typeof(object));
                m_numberPTTs = info.GetInt32(SERIALIZATION_NUMBER_PTTS);
                StringBuilder sbSerial = new StringBuilder();

                for (int i = 0; i < 5; ++i)
                {
                    sbSerial.Length = 0;
                    sbSerial.Append(SERIALIZATION_PTT);
                    sbSerial.Append(i + 1);
                    m_PTT[i] = (TorteMex.PPS.Core.StringEnum)info.GetValue(sbSerial.ToString(), typeof(object));
                    if (m_PTT[i] == null)
                    {
                        m_PTT[i] = new TorteMex.PPS.Core.StringEnum();
                    }
                }
            }
            else if (serializationVersion == 4)
            {
                // Versions 4 and below request the values typed as StringEnum rather than object;
                // the fields read match version 5.
                m_TDMAFrame = info.GetString(SERIALIZATION_TDMA_FRAME);
                m_rebroadcastMap = DEFAULT_REBROADCAST_MAP;
                m_data = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA, typeof(TorteMex.PPS.Core.StringEnum));
                m_rxPriorityVoice = info.GetBoolean(SERIALIZATION_RX_PRIORITY_VOICE);
                m_dataBurstSize = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA_BURST_SIZE, typeof(TorteMex.PPS.Core.StringEnum));
                m_reservedSlots = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_RESERVED_SLOTS, typeof(TorteMex.PPS.Core.StringEnum));
                m_ARQ = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_ARQ, typeof(TorteMex.PPS.Core.StringEnum));
                m_numberPTTs = info.GetInt32(SERIALIZATION_NUMBER_PTTS);
                StringBuilder sbSerial = new StringBuilder();

                for (int i = 0; i < 5; ++i)
                {
                    sbSerial.Length = 0;
                    sbSerial.Append(SERIALIZATION_PTT);
                    sbSerial.Append(i + 1);
                    m_PTT[i] = (TorteMex.PPS.Core.StringEnum)info.GetValue(sbSerial.ToString(), typeof(TorteMex.PPS.Core.StringEnum));
                    if (m_PTT[i] == null)
                    {
                        m_PTT[i] = new TorteMex.PPS.Core.StringEnum();
                    }
                }
            }
            else if (serializationVersion == 3)
            {
                // Version 3 has no NumberPTTs key, so the field stays at its initial value of 5.
                m_TDMAFrame = info.GetString(SERIALIZATION_TDMA_FRAME);
                m_rebroadcastMap = DEFAULT_REBROADCAST_MAP;
                m_data = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA, typeof(TorteMex.PPS.Core.StringEnum));
                m_rxPriorityVoice = info.GetBoolean(SERIALIZATION_RX_PRIORITY_VOICE);
                m_dataBurstSize = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA_BURST_SIZE, typeof(TorteMex.PPS.Core.StringEnum));
                m_reservedSlots = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_RESERVED_SLOTS, typeof(TorteMex.PPS.Core.StringEnum));
                m_ARQ = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_ARQ, typeof(TorteMex.PPS.Core.StringEnum));
                StringBuilder sbSerial = new StringBuilder();

                for (int i = 0; i < 5; ++i)
                {
                    sbSerial.Length = 0;
                    sbSerial.Append(SERIALIZATION_PTT);
                    sbSerial.Append(i + 1);
                    m_PTT[i] = (TorteMex.PPS.Core.StringEnum)info.GetValue(sbSerial.ToString(), typeof(TorteMex.PPS.Core.StringEnum));
                    if (m_PTT[i] == null)
                    {
                        m_PTT[i] = new TorteMex.PPS.Core.StringEnum();
                    }
                }
            }
            else if (serializationVersion == 2)
            {
                // Versions 1 and 2 stored only PTT1 and PTT2, so PTT3 to PTT5 start empty.
                m_TDMAFrame = info.GetString(SERIALIZATION_TDMA_FRAME);
                m_rebroadcastMap = DEFAULT_REBROADCAST_MAP;
                m_data = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA, typeof(TorteMex.PPS.Core.StringEnum));
                m_rxPriorityVoice = info.GetBoolean(SERIALIZATION_RX_PRIORITY_VOICE);
                m_dataBurstSize = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA_BURST_SIZE, typeof(TorteMex.PPS.Core.StringEnum));
                m_reservedSlots = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_RESERVED_SLOTS, typeof(TorteMex.PPS.Core.StringEnum));
                m_ARQ = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_ARQ, typeof(TorteMex.PPS.Core.StringEnum));
                StringBuilder sbSerial = new StringBuilder();
                int i;
                for (i = 0; i < 2; ++i)
                {
                    sbSerial.Length = 0;
                    sbSerial.Append(SERIALIZATION_PTT);
                    sbSerial.Append(i + 1);
                    m_PTT[i] = (TorteMex.PPS.Core.StringEnum)info.GetValue(sbSerial.ToString(), typeof(TorteMex.PPS.Core.StringEnum));
                }
                for (; i < 5; ++i)
                {
                    m_PTT[i] = new TorteMex.PPS.Core.StringEnum();
                }
            }
            else if (serializationVersion == 1)
            {
                m_TDMAFrame = info.GetString(SERIALIZATION_TDMA_FRAME);
                m_data = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA, typeof(TorteMex.PPS.Core.StringEnum));
                m_rxPriorityVoice = info.GetBoolean(SERIALIZATION_RX_PRIORITY_VOICE);
                m_dataBurstSize = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_DATA_BURST_SIZE, typeof(TorteMex.PPS.Core.StringEnum));
                m_reservedSlots = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_RESERVED_SLOTS, typeof(TorteMex.PPS.Core.StringEnum));
                m_ARQ = (TorteMex.PPS.Core.StringEnum)info.GetValue(SERIALIZATION_ARQ, typeof(TorteMex.PPS.Core.StringEnum));
                StringBuilder sbSerial = new StringBuilder();
                int i;
                for (i = 0; i < 2; ++i)
                {
                    sbSerial.Length = 0;
                    sbSerial.Append(SERIALIZATION_PTT);
                    sbSerial.Append(i + 1);
                    m_PTT[i] = (TorteMex.PPS.Core.StringEnum)info.GetValue(sbSerial.ToString(), typeof(TorteMex.PPS.Core.StringEnum));
                }
                for (; i < 5; ++i)
                {
                    m_PTT[i] = new TorteMex.PPS.Core.StringEnum();
                }
                m_rebroadcastMap = DEFAULT_REBROADCAST_MAP;
            }
            else if (serializationVersion != -1)
            {
                // Reached for any stored version above 7 or below 1.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
            else
            {
                //retrans not serialized from waveform config.  set to default retrans map here
                m_rebroadcastMap = DEFAULT_REBROADCAST_MAP;
            }

        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Writes version 7 with every field. PTT values are stored under 'PTT1' to 'PTT5' and the
        /// slot frame type as its int value, which is the layout the first constructor branch
        /// reads.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            // Lists 5 and 6 as supported so the IsVersionSupported checks in the deserialization
            // constructor can match them.
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, 5);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, 6);
            info.AddValue(SERIALIZATION_TDMA_FRAME, m_TDMAFrame);
            info.AddValue(SERIALIZATION_RETRANS_MAP, m_rebroadcastMap);
            info.AddValue(SERIALIZATION_DATA, m_data, typeof(object));
            info.AddValue(SERIALIZATION_RX_PRIORITY_VOICE, m_rxPriorityVoice);
            info.AddValue(SERIALIZATION_DATA_BURST_SIZE, m_dataBurstSize, typeof(object));
            info.AddValue(SERIALIZATION_RESERVED_SLOTS, m_reservedSlots, typeof(object));
            info.AddValue(SERIALIZATION_ARQ, m_ARQ, typeof(object));
            info.AddValue(SERIALIZATION_NUMBER_PTTS, m_numberPTTs);
            StringBuilder nodeName = new StringBuilder();

            for (int i = 0; i < 5; ++i)
            {
                nodeName.Length = 0;
                nodeName.Append(SERIALIZATION_PTT);
                nodeName.Append(i + 1);
                info.AddValue(nodeName.ToString(), m_PTT[i], typeof(object));
            }
            info.AddValue(SERIALIZATION_ACTIVE_REBROADCAST, m_ActiveRebroadcast);
            info.AddValue(SERIALIZATION_SLOTFRAMETYPE, (int)SlotFrameType);
			info.AddValue(SERIALIZATION_SA_SCHEDULER_RX, m_saSchedulerRX);
		}
        #endregion
        #endregion

        #region CSD Management

        /// <summary>
        /// ResourceManager is not among the serialized values, so it is taken from the parent once
        /// the object graph is restored.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            base.OnObjectDeserializationComplete();

            ResourceManager = Parent.ResourceManager;
        }

        /// <summary>
        /// Post-load fix-ups that run only on the first completion: PTT label migration, removal of
        /// 'D' from Voice frames, rules, snapshot and the Dedicated warning.
        /// </summary>
        public override void OnDeserializationComplete()
        {
            // IsDeserializationComplete is read before the base call because that call is expected
            // to set it, so a second completion does not repeat the fix-ups.
            bool firstTimeThrough = !IsDeserializationComplete;
            base.OnDeserializationComplete();

            if (firstTimeThrough)
            {
                // assume that if the original data was "None" and we are now not "None" that a user manually added a line and we need 
                // to let the user know that none will not be allowed
                bool originalValueWasNone = m_data.Value == NONE;


                //c1826713 - Convert Talk/PTTx to Talk over PTTx, and GPS/PTTx to GPS Only over PTTx
                //c1822788 - remove spaces from PTT label
                for (int i = 0; i < NumberPTTs; ++i)
                {
                    string newOption = null;

                    // Replace changes every occurrence of the prefix in the value, not only the
                    // leading one, for example 'Talk/...' becomes 'Talk over ...'.
                    if (m_PTT[i].Value.StartsWith(OLD_TALK_PTT_VALUE))
                    {
                        newOption = m_PTT[i].Value.Replace(OLD_TALK_PTT_VALUE, NEW_TALK_PTT_VALUE);
                    }
                    else if (m_PTT[i].Value.StartsWith(OLD_GPS_PTT_VALUE))
                    {
                        newOption = m_PTT[i].Value.Replace(OLD_GPS_PTT_VALUE, NEW_GPS_PTT_VALUE);
                    }
                    // The new label is added to the option set before being assigned, so Value
                    // stays a member of OptionSet.
                    if (newOption != null)
                    {
                        m_PTT[i].OptionSet.Add(newOption);
                        m_PTT[i].Value = newOption;
                    }
                }

                // A Voice frame is not kept with 'D' slots: each 'D' becomes '1', so '1122DD'
                // becomes '112211', and a warning shows both frames. The replacement happens only
                // when parent, platform services and waveform are all available.
                if (m_slotFrameType == TDMAFrameType.Voice && m_TDMAFrame.Contains("D"))
                {
                    if (Parent != null && Parent.PlatformServices != null && Parent.ExtendedWaveform != null)
                    {
                        string badTDMA = m_TDMAFrame;
                        m_TDMAFrame = m_TDMAFrame.Replace('D', '1');

                        string message = string.Format(ResourceManager.GetString("InvalidTDMAFrame"), badTDMA, m_TDMAFrame);
                        // log a warning
                        Parent.PlatformServices.UserNotificationService.AddNotification(
                            Parent.ExtendedWaveform, message, UserNotificationMessageType.Warning);
                    }
                }

                // Rules run after the migrations so option lists are built from the corrected
                // frame and labels, and the snapshot then treats these fixes as accepted.
                ExecuteRules();
                m_settingsCloned = new DataVoiceSettings(Parent, this, false);

                // Same None-to-Dedicated warning as in FromXml, here without the network name in
                // the message.
                if (originalValueWasNone && m_data.Value == DATA_DEDICATED)
                {
                    if (TDMAFrame.Contains('D'))
                    {
                        if (Parent != null && Parent.PlatformServices != null && Parent.ExtendedWaveform != null)
                        {
                            // log a warning
                            Parent.PlatformServices.UserNotificationService.AddNotification(
                                Parent.ExtendedWaveform, ResourceManager.GetString("WarningNoneResetToDedicated"),
                                UserNotificationMessageType.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collapses talk groups 3 to 6 into group 2, so '123456' becomes '122222'; '1', '2', 'D',
        /// 'R' and 'X' are unchanged.
        /// </summary>
        public void EnsureTDMAFrameisValid()
        {
            m_TDMAFrame = m_TDMAFrame.Replace('3', '2');
            m_TDMAFrame = m_TDMAFrame.Replace('4', '2');
            m_TDMAFrame = m_TDMAFrame.Replace('5', '2');
            m_TDMAFrame = m_TDMAFrame.Replace('6', '2');
        }        

        #region PTT Functions
        /// <summary>
        /// Rebuilds every active PTT's option list from the talk groups in the frame. Each group
        /// gets 'Talk over Talk n' and 'GPS Only over Talk n', followed by the two priority-voice
        /// options and None. Defaults come from AssignDefaultTalkGroup, and values no longer
        /// offered are replaced by their default.
        /// </summary>
        private void SetPTTOptions()
        {
            StringBuilder option = new StringBuilder();

            // add sorted 
            m_sortedList.Clear();
            // Five PTTs consider groups 1-6 and two PTTs only groups 1 and 2. For example,
            // '1122DD' yields groups 1 and 2, the SortedList removes duplicates and orders them
            // ascending.
            Regex r = NumberPTTs == PTT_SETTING_ONLY_TR ? new Regex("[123456]") : new Regex("[12]");
            MatchCollection mc = r.Matches(TDMAFrame);
            foreach (Match m in mc)
            {
                if (!m_sortedList.ContainsKey(m.Value))
                {
                    m_sortedList.Add(m.Value, m.Value);
                }
            }

            // Only the first NumberPTTs entries are rebuilt; in two-PTT mode PTT3-PTT5 keep their
            // old lists.
            for (int i = 0; i < NumberPTTs; ++i)
            {
                m_PTT[i].OptionSet.Clear();
                foreach (string s in m_sortedList.Keys)
                {
                    option.Length = 0;
                    option.Append(TALK_OVER_TALK);
                    option.Append(s);
                    m_PTT[i].OptionSet.Add(option.ToString());
                    option.Length = 0;
                    option.Append(GPS_ONLY_OVER_TALK);
                    option.Append(s);
                    m_PTT[i].OptionSet.Add(option.ToString());
                }
                string[] otherOptions = { TALK_OVER_PRIORITY_VOICE, GPS_ONLY_OVER_PRIORITY_VOICE, NONE };
                foreach (string s in otherOptions)
                    m_PTT[i].OptionSet.Add(s);
            }
            // A frame with no matching group digit leaves None as the only sensible default for
            // every PTT.
            if (m_sortedList.Count == 0)
            {
                for (int i = 0; i < NumberPTTs; ++i)
                {
                    m_PTT[i].Default = NONE;
                }
            }
            else
            {
                // Gives PTT1 the lowest group, PTT2 the next, and so on while groups and PTTs
                // remain.
                AssignDefaultTalkGroup(0);
                if (NumberPTTs == PTT_SETTING_ONLY_TR)
                {
                    // In five-PTT mode PTT4 and PTT5 default to the current values of PTT1 and
                    // PTT2, mirroring the pairing in the PTT1 and PTT2 setters.
                    m_PTT[3].Default = m_PTT[0].Value;
                    m_PTT[4].Default = m_PTT[1].Value;
                    // C1826136
                    if (m_hasSlotFrameTypeChanged)
                    {
                        //C2078989
                        if (m_PTT[3].OptionSet.Contains(m_PTT[0].Value))
                        {
                            m_PTT[3].Value = m_PTT[0].Value;
                        }
                        //C2078989
                        if (m_PTT[4].OptionSet.Contains(m_PTT[1].Value))
                        {
                            m_PTT[4].Value = m_PTT[1].Value;
                        }
                    }
                }
                // A blank default or one not in the rebuilt list falls back to None, which every
                // list contains.
                for (int i = 0; i < NumberPTTs; ++i)
                {
                    if (m_PTT[i].Default.Trim().Length == 0 || !m_PTT[i].OptionSet.Contains(m_PTT[i].Default))
                    {
                        m_PTT[i].Default = NONE;
                    }
                }
            }
            // Runs for both branches so a value left invalid by a frame change always ends up as
            // its default.
            for (int i = 0; i < NumberPTTs; ++i)
            {
                if (!m_PTT[i].OptionSet.Contains(m_PTT[i].Value))
                {
                    m_PTT[i].Value = m_PTT[i].Default;
                }
            }
            // Property names are 'PTT3' to 'PTT5', built from the same prefix as the XML element
            // names.
            SetApplicable(XML_PTT_NODE + 3, NumberPTTs != PTT_SETTINGS_IF_LR);
            SetApplicable(XML_PTT_NODE + 4, NumberPTTs != PTT_SETTINGS_IF_LR);
            SetApplicable(XML_PTT_NODE + 5, NumberPTTs != PTT_SETTINGS_IF_LR);
        }
        #endregion
        #region Reserved Slots
        /// <summary>
        /// Offers reserved-slot counts only for Dedicated data: from 1 up to the longest 'D' run
        /// minus the burst size, plus None. It relies on m_contiguousSlots, so it gives current
        /// results only when run after SetDataBurstSizeOptions. For other data values the list is
        /// left empty.
        /// </summary>
        private void SetReservedSlotsOptions()
        {
            ReservedSlots.OptionSet.Clear();

            if (Data.Value == DATA_DEDICATED)
            {
                // Reads the first character of the burst-size value, so that value must not be
                // empty. A non-digit first character skips the counts and leaves only None.
                char numberOfDs = DataBurstSize.Value[0];
                if (char.IsDigit(numberOfDs))
                {
                    int iDs = Convert.ToInt32(numberOfDs.ToString());

                    // For example, a 'DDDD' run (4) with '2 Slots' burst gives a maximum of 2, so
                    // the options are '1 Slot', '2 Slots' and None, with '1 Slot' as default.
                    int maxReserved = m_contiguousSlots - iDs;
                    if (maxReserved >= 1)
                        ReservedSlots.OptionSet.Add("1 Slot");
                    for (int i = 2; i <= maxReserved; ++i)
                    {
                        ReservedSlots.OptionSet.Add(string.Format("{0} Slots", i));
                    }

                }

                ReservedSlots.OptionSet.Add(NONE);
                // More than one option means a count was offered, so '1 Slot' is a valid default;
                // otherwise None is the only choice.
                if (ReservedSlots.OptionSet.Count > 1)
                {
                    ReservedSlots.Default = "1 Slot";
                }
                else
                {
                    ReservedSlots.Default = NONE;
                }
            }
        }
        #endregion
        #region Data Burst Size
        /// <summary>
        /// Offers burst sizes from contiguous runs in the frame and records the longest 'D' run in
        /// m_contiguousSlots. It handles the Dedicated case and then shared groups, where the value
        /// ends in a digit. If nothing fits for a shared group, it hides the property.
        /// </summary>
        private void SetDataBurstSizeOptions()
        {
            StringBuilder sb = new StringBuilder();

            DataBurstSize.OptionSet.Clear();

            char search = 'D';
            // Reset here so a non-Dedicated value leaves zero for SetReservedSlotsOptions.
            m_contiguousSlots = 0;

            // Special case
            if (Data.Value == DATA_DEDICATED)
            {
                // Grows the search string 'D', 'DD', 'DDD' and so on, stopping at the first run
                // the frame lacks. For example, '1122DD' gives '1 Slot' and '2 Slots', with
                // m_contiguousSlots at 2.
                sb.Append(search);
                if (TDMAFrame.Contains(sb.ToString()))
                {
                    DataBurstSize.OptionSet.Add("1 Slot");
                    m_contiguousSlots = 1;
                }
                for (int i = 2; i <= DEFAULT_TDMA.Length; ++i)
                {
                    sb.Append(search);
                    if (!TDMAFrame.Contains(sb.ToString()))
                    {
                        break;
                    }
                    DataBurstSize.OptionSet.Add(string.Format("{0} Slots", sb.Length));
                    m_contiguousSlots = i;
                }
                // Set even when the frame has no 'D' and the option list is empty.
                DataBurstSize.Default = "1 Slot";
            }
            // Done with special case
            // now the usual:
            search = Data.Value[Data.Value.Length - 1];
            // Only values ending in a digit, the Share with Talk Group n values, pass; 'None' and
            // 'Dedicated' end in letters and skip this block.
            if (char.IsDigit(search))
            {
                sb.Length = 0;
                // at least two contiguous slots marked with the same group number are needed
                sb.Append(search, 2);
                // Two adjacent group slots give one burst slot, with length minus one from then
                // on. For example, '111RRR' with group 1 matches '11' giving '1 Slot' and '111'
                // giving '2 Slots', and stops at '1111'.
                if (TDMAFrame.Contains(sb.ToString()))
                {
                    DataBurstSize.OptionSet.Add("1 Slot");
                }
                for (int i = 3; i <= DEFAULT_TDMA.Length; ++i)
                {
                    sb.Append(search);
                    if (!TDMAFrame.Contains(sb.ToString()))
                    {
                        break;
                    }
                    DataBurstSize.OptionSet.Add(string.Format("{0} Slots", sb.Length - 1));
                }
                if (DataBurstSize.OptionSet.Count > 0)
                {
                    DataBurstSize.Default = "1 Slot";
                }
                else
                {
                    // Hides burst size when the group has no adjacent pair; this method never sets
                    // it visible again.
                    SetDisplayVisible(SERIALIZATION_DATA_BURST_SIZE, false);
                }
            }
        }
        #endregion
        #region Data
        /// <summary>
        /// Rebuilds the Data option list. A Voice frame without 'D' only allows None. Sharing
        /// options are offered only when every slot is a group digit, 'R' or 'X'. Frames containing
        /// 'D' or other characters get no options from this method.
        /// </summary>
        private void SetDataOptions()
        {
            Data.OptionSet.Clear();
            if (SlotFrameType == TDMAFrameType.Voice && !TDMAFrame.Contains("D"))
            {
                Data.OptionSet.Add(DATA_NONE);
                Data.Default = DATA_NONE;
                return;
            }

            m_sortedList.Clear();
            Regex r = NumberPTTs == PTT_SETTING_ONLY_TR ? new Regex("[D123456]") : new Regex("[D12]");
            // Frames with neither a 'D' nor an eligible group digit, such as 'RRRXXX', get None as
            // option and default.
            if (!r.IsMatch(TDMAFrame))
            {
                Data.OptionSet.Add(DATA_NONE);
                Data.Default = DATA_NONE;
            }

            StringBuilder option = new StringBuilder();
            // In two-PTT mode digits 3-6 do not match, so any such slot keeps the count below six
            // and no sharing option is added.
            r = NumberPTTs == PTT_SETTING_ONLY_TR ? new Regex("[123456RX]") : new Regex("[12RX]");
            MatchCollection mc = r.Matches(TDMAFrame);
            foreach (Match m in mc)
            {
                if (Char.IsDigit(m.Value, 0) && !m_sortedList.ContainsKey(m.Value))
                {
                    m_sortedList.Add(m.Value, m.Value);
                }
            }
            // For example, '2211RR' matches all six slots, giving None, 'Share with Talk Group 1'
            // and 'Share with Talk Group 2', with default Group 1.
            if (mc.Count == TDMA_SLOTS)
            {
                Data.OptionSet.Add(DATA_NONE);
                foreach (string s in m_sortedList.Keys)
                {
                    option.Length = 0;
                    option.Append("Share with Talk Group ");
                    option.Append(s);
                    Data.OptionSet.Add(option.ToString());
                }
                // Make the default the lowest available 1-6 group
                if (m_sortedList.Count > 0)
                {
                    option.Length = 0;
                    option.Append("Share with Talk Group ");
                    option.Append(m_sortedList.Keys[0]);
                    Data.Default = option.ToString();
                    // The value itself changes only when the slot frame type has just changed;
                    // otherwise the user's choice is kept.
                    if (m_hasSlotFrameTypeChanged)
                    {
                        Data.Value = option.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// When all member stations are leader radios, PTT3-PTT5 become not applicable and
        /// reportable with DisplayMode.GenericRF7850. Otherwise they are applicable with
        /// DisplayMode.None.
        /// </summary>
        public void LimitNumberApplicablePTTs(bool allMemberStationsLeaderRadio)
        {
            SetApplicable(XML_PTT_NODE + 3, !allMemberStationsLeaderRadio);
            SetApplicable(XML_PTT_NODE + 4, !allMemberStationsLeaderRadio);
            SetApplicable(XML_PTT_NODE + 5, !allMemberStationsLeaderRadio);

            if (allMemberStationsLeaderRadio)
            {
                SetReportable(XML_PTT_NODE + 3, DisplayMode.GenericRF7850);
                SetReportable(XML_PTT_NODE + 4, DisplayMode.GenericRF7850);
                SetReportable(XML_PTT_NODE + 5, DisplayMode.GenericRF7850);

            }
            else
            {
                SetReportable(XML_PTT_NODE + 3, DisplayMode.None);
                SetReportable(XML_PTT_NODE + 4, DisplayMode.None);
                SetReportable(XML_PTT_NODE + 5, DisplayMode.None);
            }
        }

        /// <summary>
        /// Chooses between two resource sets for the PTT3-PTT5 display names, the plain keys when
        /// all stations are leader radios and the alternative keys otherwise.
        /// </summary>
        public void ChangeDisplayNameAdditionalPTTs(bool allMemberStationsAreLeaderRadio)
        {
            if (allMemberStationsAreLeaderRadio)
            {
                SetDisplayName(XML_PTT_NODE + 3, ResourceManager.GetString("DataVoiceSettings_PTT3_Name"));
                SetDisplayName(XML_PTT_NODE + 4, ResourceManager.GetString("DataVoiceSettings_PTT4_Name"));
                SetDisplayName(XML_PTT_NODE + 5, ResourceManager.GetString("DataVoiceSettings_PTT5_Name"));
            }
            else
            {
                SetDisplayName(XML_PTT_NODE + 3, ResourceManager.GetString("DataVoiceSettings_PTT3_RF7800S_Name"));
                SetDisplayName(XML_PTT_NODE + 4, ResourceManager.GetString("DataVoiceSettings_PTT4_RF7800S_Name"));
                SetDisplayName(XML_PTT_NODE + 5, ResourceManager.GetString("DataVoiceSettings_PTT5_RF7800S_Name"));
            }
        }

        /// <summary>
        /// Recursively assigns 'Talk over Talk' of the index-th lowest group as default of PTT
        /// index, stopping when groups or PTTs run out. For example, groups 1, 2 and 3 with two
        /// PTTs set PTT1 to group 1 and PTT2 to group 2, then stop at index 2.
        /// </summary>
        private void AssignDefaultTalkGroup(int index)
        {
            if (m_sortedList.Count >= index + 1 && index < NumberPTTs)
            {
                string option = TALK_OVER_TALK + m_sortedList.Keys[index];
                if (m_PTT[index].OptionSet.Contains(option))
                {
                    m_PTT[index].Default = option;
                    if (m_hasSlotFrameTypeChanged)
                    {
                        m_PTT[index].Value = option;
                    }
                }
                // Recursion continues even when the option was missing, so later PTTs still get
                // their groups.
                AssignDefaultTalkGroup(index + 1);
            }
        }
        #endregion

        #region Validation

        private void ValidateReservedSlots(params string[] options)
        {
            foreach (string option in options)
            {

            }
        }
        private void ValidateDataBurstSize(params string[] options)
        {
            if (DataBurstSize.OptionSet.Count > 0)
            {
                foreach (string option in options)
                {
                }
            }
        }
        private void ValidateReservedSlotsDefault(string value)
        {

        }
        private void ValidateDataBurstSizeDefault(string value)
        {

        }
        #region XML Constants
        /// <summary>
        /// XML element and attribute names. XML_TDMA_FRAME_ATTR and XML_RETRANS_MAP_ATTR are both
        /// 'map' but sit on different elements ('slot' and 'retransmit').
        /// </summary>
        private static string XML_TDMA_FRAME_NODE = "slot";
        private static string XML_RETRANS_NODE = "retransmit";
        private static string XML_REBROADCAST_NODE = "Rebroadcast";
        private static string XML_REBROADCAST_NETWORK_NODE = "RebroadcastNetwork";
		private static string XML_SA_SCHEDULER_RX_NODE = SERIALIZATION_SA_SCHEDULER_RX;
        private static string XML_ENABLE_RETRANS_ATTR = "enabled-network";
        private static string XML_RETRANS_MAP_ATTR = "map";
        private static string XML_TDMA_FRAME_ATTR = "map";
		
		private static string XML_PRIORITY_VOICE_NODE = "breakin";		
		private static string XML_RX_ATTR = "rx";

		private static string XML_DATA_NODE = "data";
        private static string XML_DATA_BURST_NODE = "limit";
        private static string XML_RESERVED_SLOTS_NODE = "reserved";
        private static string XML_SLOTS_ATTR = "slots";
        private static string XML_DATA_GROUP_NODE = "data-group";
        private static string XML_NUM_ATTR = "num";

        private static string XML_ARQ_NODE = "arq";
        private static string XML_ASSURED_ATTR = "assured";
        /// <summary>
        /// Used both as the XML element prefix (PTT1 to PTT5) and to build property names for
        /// SetApplicable, SetReportable and SetDisplayName.
        /// </summary>
        private static string XML_PTT_NODE = "PTT";
        #endregion

        /// <summary>
        /// Copy of the last accepted settings. GetChanges diffs against it, HandleRollback restores
        /// from it, and several setters write straight into it. It is null in copies made with
        /// clone false.
        /// </summary>
        protected DataVoiceSettings m_settingsCloned;

        /// <summary>
        /// Six-character slot frame, one character per slot.
        /// </summary>
        protected string m_TDMAFrame = DEFAULT_TDMA;
        protected bool m_ActiveRebroadcast;
        protected string m_rebroadcastMap = DEFAULT_REBROADCAST_MAP; //  XXX123
        /// <summary>
        /// Slot type that decides the Data options, the retransmit and rebroadcast XML, and the
        /// rebroadcast label.
        /// </summary>
        protected TDMAFrame.TDMAFrameType m_slotFrameType = TDMAFrameType.None;

        protected TorteMex.PPS.Core.StringEnum m_data = new TorteMex.PPS.Core.StringEnum(); // None, share with 123456, share with 1h, 2d, 3s, 4h, 5d, 6s
        protected bool m_rxPriorityVoice = true; // true/false
        protected TorteMex.PPS.Core.StringEnum m_dataBurstSize = new TorteMex.PPS.Core.StringEnum(); // #Slots Dedicated, #Slots x h where 2 <= x <= 6, 2 <= # Slots <= 6

        protected TorteMex.PPS.Core.StringEnum m_reservedSlots = new TorteMex.PPS.Core.StringEnum(); // None, 1..5, and are only allowed if they are contiguous

        protected TorteMex.PPS.Core.StringEnum m_ARQ = new TorteMex.PPS.Core.StringEnum(); // off, on
        /// <summary>
        /// Always five entries; only the first NumberPTTs are rebuilt by SetPTTOptions and restored
        /// by HandleRollback.
        /// </summary>
        protected TorteMex.PPS.Core.StringEnum[] m_PTT = new TorteMex.PPS.Core.StringEnum[5]; // n#, Talk over Talk n#, Listen over Talk n# where 1 <= # <= 6
        protected int m_numberPTTs = PTT_SETTING_ONLY_TR;
        /// <summary>
        /// Length of the longest 'D' run, written by SetDataBurstSizeOptions and read by
        /// SetReservedSlotsOptions.
        /// </summary>
        protected int m_contiguousSlots;
        /// <summary>
        /// Scratch list of distinct talk-group digits in ascending order, cleared and refilled by
        /// SetPTTOptions and SetDataOptions; AssignDefaultTalkGroup reads the result.
        /// </summary>
        private SortedList<string, string> m_sortedList = new SortedList<string, string>();
        /// <summary>
        /// See HasSlotFrameTypeChanged: when true, the option builders force values to their new
        /// defaults.
        /// </summary>
        protected bool m_hasSlotFrameTypeChanged = false;
		protected bool m_saSchedulerRX = false;
        /// <summary>
        /// Stations whose net switches need updating for a pending TDMA change. GetChanges sets it,
        /// and HandlePropertyValueChanged uses it and then clears it to null.
        /// </summary>
        private List<IStation> m_stationsToFix;

        // Serialization data member
        int serializationVersion = -1;
        #endregion
        #endregion
    }
}
