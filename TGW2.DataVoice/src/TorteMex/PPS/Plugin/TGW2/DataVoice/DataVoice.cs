/*
 * A waveform feature that hands almost all of its work to a DataVoiceSettings object it owns: XML
 * import and export, property lookups, change lists, rollback and rule execution. Binary
 * serialization writes a version number and the settings under fixed keys. The deserialization
 * constructor picks how to read the settings from that number. When stations join or leave the
 * network, the PTT count is reset depending on whether every member is a leader, and then the
 * rules run. DataVoiceEditor lets a property grid open a modal DataVoiceForm on the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.TGW2.Core;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.TGW2.DataVoice
{
    /// <summary>
    ///     The DataVoice waveform feature.
    /// </summary>
    [Serializable, Editor(typeof ( DataVoiceEditor ), typeof ( UITypeEditor )),
     TypeConverter(typeof(BlankConverter)), LoadOnly(true)]
    public class DataVoice : AbstractWaveformFeature, IImportableFromXML, IDataVoice2, IDataVoice
    {
        // This is the end of the name given to Leader stations
        private const string LEADER_SUFFIX = "-LR";

        /// <summary>
        /// Key passed to AddSupportedVersion and IsVersionSupported. Renaming it stops stored
        /// objects from matching their version entries.
        /// </summary>
        private const string TYPE_NAME = "DataVoice";

        /// <summary>
        /// The key names below are written into the serialization stream. Changing any of them
        /// makes earlier data unreadable by the constructor further down.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "DataVoiceSerializationVersion";
        private const int SERIALIZATION_VERSION = 2;
        private const string SERIALIZATION_SETTINGS = "Settings";

        protected DataVoiceSettings m_settings;
        /// <summary>
        /// Holds -1 unless a version key was read during deserialization. The constructor uses -1
        /// to mean that no DataVoice data was stored and the base type handles it.
        /// </summary>
        private int serializationVersion = -1;

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public DataVoice()
        {
            //prepare the data-voice settings.
            m_settings = new DataVoiceSettings(this);
        }

        /// <summary>
        ///     Copy constructor for DataVoice.
        /// </summary>
        /// <param name="other">The DV to copy.</param>
        public DataVoice(DataVoice other)
            : base(other)
        {
            // The copy gets its own settings object, owned by this instance and seeded from the
            // other's settings, so the two features do not share one settings reference.
            m_settings = new DataVoiceSettings(this, other.m_settings);
        }

        #endregion

        #region ICloneable Implementation

        public override object Clone()
        {
            // Goes through the copy constructor, so base state is copied by base(other) before the
            // settings.
            return new DataVoice(this);
        }

        #endregion

        public DataVoiceSettings Properties
        {
            get { return m_settings; }
        }

        public bool AllStationsAreTeamRadios()
        {

            // Needs ExtendedWaveform to have an associated network. An empty member list returns
            // true, because All is true on an empty sequence.
            INetwork net = ExtendedWaveform.GetAssociatedNetwork();
            var nodes = new List<IStation>(net.MemberStations);
            return nodes.All(memberStation => !IsLeader(memberStation));
        }

        public void SetSlotFrameType(TDMAFrame.TDMAFrameType frameType)
        {
            m_settings.SlotFrameType = frameType;
            // The frame type is stored first so the validity check works on the new type. Only
            // NoRebroRetrans triggers the check.
            if (frameType == TDMAFrame.TDMAFrameType.NoRebroRetrans)
            {
                m_settings.EnsureTDMAFrameisValid();
            }
        }

        public void SetActiveRebroadcast(bool activeRebroadcast)
        {
            m_settings.ActiveRebroadcast = activeRebroadcast;
        }

        public override void ToXml(XmlNode parentNode)
        {
            m_settings.ToXml(parentNode);
        }

        public override string GetPropertyValue(string propertyName)
        {
            return m_settings.GetPropertyValue(propertyName);
        }

        #region Serialization

        /// <summary>
        ///     Constructor meant to be used during deserialization.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        protected DataVoice(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // A stream without the version key throws SerializationException. It is traced and
            // swallowed, which leaves serializationVersion at -1.
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
            // Version 2 reads the settings as declared type object, which matches how
            // GetObjectData stores them.
            if (serializationVersion == SERIALIZATION_VERSION || info.IsVersionSupported(TYPE_NAME, 2))
            {
                m_settings = (DataVoiceSettings)info.GetValue(SERIALIZATION_SETTINGS, typeof (object));
            }
            else if (serializationVersion == 1 || info.IsVersionSupported(TYPE_NAME, 1))
            {
                // Version 1 streams are read with DataVoiceSettings as the declared type.
                m_settings = (DataVoiceSettings)info.GetValue(SERIALIZATION_SETTINGS, typeof(DataVoiceSettings));
            }
            else if (serializationVersion == -1)
            {
                //do nothing, handled in base.
            }
            else
            {
                // Any other recorded number, such as 3, is rejected.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        ///     Called when the object needs to be serialized.  The (key,value) pairs are added to the
        ///     serialization info object.
        /// </summary>
        /// <param name="info">Serialization Information.</param>
        /// <param name="context">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Marks version 1 as supported under the type name, next to the explicit version 2
            // number.
            info.AddSupportedVersion(TYPE_NAME, 1);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_SETTINGS, m_settings, typeof (object));
        }

        public override void OnDeserializationComplete()
        {
            base.OnDeserializationComplete();
            // The base completes first, then the settings finish their own restoration.
            m_settings.OnDeserializationComplete();
        }
        #endregion

        #region IDataVoice (v1 interface)
        public bool FromXml(XmlNode node)
        {
            return m_settings.FromXml(node);
        }
        #endregion

        #region IDataVoice2 Implementation

        public List<string[]> GetChanges(string modifiedProperty)
        {
            return m_settings.GetChanges(modifiedProperty);
        }

        public void HandleRollback(bool doRollback)
        {
            m_settings.HandleRollback(doRollback);
        }

        public void ExecuteRules()
        {
            m_settings.ExecuteRules();
        }

        #endregion

        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            List<KeyValuePair<string, string>> nameValuePairs = base.GenerateReportableNameValuePairs();

            nameValuePairs.AddRange(m_settings.GenerateReportableNameValuePairs());

            // Every row is inserted at index 2, so each insert pushes the earlier ones down. The
            // final order from index 2 is Rebro / Retrans, TDMA Frame Services, SA Scheduler RX,
            // Rebroadcast Map (when present), Rx Priority Voice, then the entry that base put at
            // index 2. Insert(2) needs the list to already hold at least two entries.
            nameValuePairs.Insert(2, new KeyValuePair<string, string>("Rx Priority Voice", m_settings.GetPropertyValue("RxPriorityVoice")));

            // A map value that is blank or only whitespace leaves its row out of the report.
            if (m_settings.GetPropertyValue("RebroadcastMap").Trim().Length > 0)
            {
                nameValuePairs.Insert(2, new KeyValuePair<string, string>("Rebroadcast Map", m_settings.GetPropertyValue("RebroadcastMap")));
            }

            nameValuePairs.Insert(2, new KeyValuePair<string, string>("SA Scheduler RX", m_settings.GetPropertyValue("SASchedulerRX")));

            nameValuePairs.Insert(2, new KeyValuePair<string, string>("TDMA Frame Services", m_settings.GetPropertyValue("TDMAFrame")));
            nameValuePairs.Insert(2, new KeyValuePair<string, string>("Rebro / Retrans", m_settings.GetPropertyValue("SlotFrameType")));


            return nameValuePairs;
        }

        public override void HandleStationAdded(INetwork network, IStation station)
        {
            base.HandleStationAdded(network, station);
            var nodes = new List<IStation>(network.MemberStations);
            // Two PTTs when every member is a leader, otherwise five. For example, members "A-LR"
            // and "B-LR" give 2; adding "C" gives 5.
            bool isLeaderOnlyNetwork = nodes.All(memberStation => IsLeader(memberStation));
            if (isLeaderOnlyNetwork)
            {
                Properties.NumberPTTs = 2;
            }
            else
            {
                Properties.NumberPTTs = 5;
            }

            // In a mixed network both flags are false. The first limits the usable PTTs to
            // leader-only networks, the second renames the extra PTTs only when there are no
            // leaders.
            bool leadersOnly = nodes.All(memberStation => IsLeader(memberStation));
            bool teamRadiosOnly = nodes.All(memberStation => !IsLeader(memberStation));

            Properties.LimitNumberApplicablePTTs(leadersOnly);
            Properties.ChangeDisplayNameAdditionalPTTs(teamRadiosOnly);
            // Runs after the PTT count and display names change, so the rules see the updated
            // values.
            ExecuteRules();
        }

        public override void HandleStationRemoved(INetwork network, IStation station)
        {
            base.HandleStationRemoved(network, station);

            // Nothing is recomputed when the removed station is a missing plugin or the network
            // has no members left. Otherwise it repeats the same leader test and PTT update as
            // HandleStationAdded.
            if (!(station is IMissingPlugin) && network.MemberStations.Count() > 0)
            {
                bool leadersOnly = network.MemberStations.All(memberStation => IsLeader(memberStation));
                if (leadersOnly)
                {
                    Properties.NumberPTTs = 2;
                }
                else
                {
                    Properties.NumberPTTs = 5;
                }

                Properties.LimitNumberApplicablePTTs(leadersOnly);

                // only applicable names when all stations are team radios
                bool teamRadiosOnly = network.MemberStations.All(memberStation => !IsLeader(memberStation));
                Properties.ChangeDisplayNameAdditionalPTTs(teamRadiosOnly);
                ExecuteRules();
            }
        }


        /// <summary>
        /// Check the station for "-LR" to determine if it is a leader.
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        private bool IsLeader(IStation station)
        {
            bool leader = false;
            // Stations whose plugin is missing are counted as leaders. EndsWith here is
            // case-sensitive, so "Alpha-lr" is not a leader.
            if (station is IMissingPlugin || station.FriendlyName.EndsWith(LEADER_SUFFIX))
            {
                leader = true;
            }
            return leader;
        }
    }

    public class DataVoiceEditor : UITypeEditor
    {
        /* group: Constructors */

        /// <summary>
        ///     Default Constructor.
        /// </summary>
        public DataVoiceEditor()
        {
        }

        /* group: Properties */

        /// <summary>
        ///     Determines whether this UITypeEditor should be modal or not.
        /// </summary>
        /// <param name="context">Context of the editor.</param>
        /// <returns>
        ///     UITypeEditorEditStyle.Modal - Indicates a dialog box.
        ///     UIEditorEditStyle.DropDown  - Indicates a dropdown box that colapses.
        ///     UIEDitorEditStyle.None      - Indicates an editor without a dropdown box.
        /// </returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show a button that opens a dialog instead of a
            // dropdown.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        ///     Shows a form that allows the user to modify the DV.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Values that are not a DataVoice get no dialog and are passed straight to the base
            // editor.
            var dv = value as DataVoice;
            if (dv != null)
            {
                var form = new DataVoiceForm(dv);
                // The form edits dv in place and the dialog result is ignored. Base EditValue
                // returns value unchanged, so the grid keeps the same object reference.
                form.ShowDialog();
            }
            return base.EditValue(context, provider, value);
        }
    }
}
