using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// The net switch positions of a station, each selecting one of the station's networks.
    /// Positions run from 1 to MAX_NET_SWITCHES; an empty position holds no setting.
    /// </summary>
    [Serializable]
    public class NetSwitches : Configuration<AbstractRF7800SStation>
    {
        public const int MAX_NET_SWITCHES = 16;

        private const string XML_NET_SWITCHES_NODE = "net-switches";
        private const string XML_NET_SWITCH_NODE = "net-switch";
        private const string XML_NET_ATTR = "net";
        private const string TYPE_NAME = "NetSwitches";
        private const string SERIALIZATION_IDENTIFIER = "NetSwitchesSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_NET_SWITCH_LIST = "NetSwitchList";

        private List<NetSwitchSetting> m_netSwitches = new List<NetSwitchSetting>();

        public NetSwitches(AbstractRF7800SStation parent) : base(parent)
        {
        }

        /// <summary>
        /// A copy whose settings can be changed without touching the other's.
        /// </summary>
        public NetSwitches(AbstractRF7800SStation parent, NetSwitches other) : base(parent, other)
        {
            Copy(other);
        }

        /// <summary>
        /// The settings, ordered by switch number; a copy, so it may be changed while enumerated.
        /// </summary>
        [Browsable(false)]
        public List<NetSwitchSetting> NetSwitchList
        {
            get { return m_netSwitches.OrderBy(s => s.SwitchNumber).ToList(); }
        }

        [Browsable(false)]
        public bool UnassignedNetSwitchExists
        {
            get { return m_netSwitches.Count < MAX_NET_SWITCHES; }
        }

        public NetSwitchSetting GetNetSwitch(int switchNumber)
        {
            return m_netSwitches.FirstOrDefault(s => s.SwitchNumber == switchNumber);
        }

        /// <summary>
        /// Puts the setting at its switch number, replacing what was there.
        /// </summary>
        public void AddNetSwitch(NetSwitchSetting setting)
        {
            m_netSwitches.RemoveAll(s => s.SwitchNumber == setting.SwitchNumber || object.ReferenceEquals(s, setting));
            m_netSwitches.Add(setting);
        }

        public void RemoveNetSwitch(int switchNumber)
        {
            m_netSwitches.RemoveAll(s => s.SwitchNumber == switchNumber);
        }

        public void RemoveNetSwitch(NetSwitchSetting setting)
        {
            m_netSwitches.Remove(setting);
        }

        /// <summary>
        /// Takes copies of the other's settings in place of this one's.
        /// </summary>
        public void Copy(NetSwitches other)
        {
            m_netSwitches = other.m_netSwitches.Select(s => new NetSwitchSetting(s)).ToList();
        }

        /// <summary>
        /// Finds the VOX groups and overriding PTTs of the switches on the named network whose talk
        /// group the network's TDMA frame no longer holds (talk group n is in the frame when the
        /// frame text holds the digit n). Each is reported as { name, old value, new value }, the new
        /// value being "None"; with fix set the settings are changed too.
        /// </summary>
        public List<string[]> CheckNetSwitchesAgainstTDMA(string netName, string tdma, bool fix)
        {
            List<string[]> changes = new List<string[]>();
            string frame = tdma ?? string.Empty;
            foreach (NetSwitchSetting setting in NetSwitchList.Where(s => s.NetName == netName))
            {
                string station = Parent != null ? Parent.Name + " " : string.Empty;
                if (!IsInFrame((PTTSetting.TalkGroupEnum)(int)setting.VOXGroup, frame))
                {
                    changes.Add(new string[] { string.Format("{0}Net Switch {1} VOX Group", station, setting.SwitchNumber),
                        NetSwitchSetting.VOXGroupToString(setting.VOXGroup), NetSwitchSetting.VOXGroupToString(NetSwitchSetting.VOXGroupEnum.None) });
                    if (fix)
                    {
                        setting.VOXGroup = NetSwitchSetting.VOXGroupEnum.None;
                    }
                }
                for (int i = 0; setting.OverridePTT && i < setting.NumberPTTs; i++)
                {
                    if (!IsInFrame(setting[i].TalkGroup, frame))
                    {
                        changes.Add(new string[] { string.Format("{0}Net Switch {1} PTT{2}", station, setting.SwitchNumber, i + 1),
                            setting[i].ToString(), PTTSetting.TalkGroupToString(PTTSetting.TalkGroupEnum.None) });
                        if (fix)
                        {
                            setting[i].TalkGroup = PTTSetting.TalkGroupEnum.None;
                            setting[i].Function = PTTSetting.FunctionEnum.None;
                        }
                    }
                }
            }
            return changes;
        }

        private static bool IsInFrame(PTTSetting.TalkGroupEnum talkGroup, string frame)
        {
            return talkGroup < PTTSetting.TalkGroupEnum.Talk1 || talkGroup > PTTSetting.TalkGroupEnum.Talk6
                || frame.Contains(((int)talkGroup).ToString());
        }

        public override void ToXml(XmlNode parentNode)
        {
            XmlElement switchesNode = parentNode.OwnerDocument.CreateElement(XML_NET_SWITCHES_NODE);
            foreach (NetSwitchSetting setting in NetSwitchList)
            {
                setting.ToXml(switchesNode);
            }
            parentNode.AppendChild(switchesNode);
        }

        /// <summary>
        /// Reads the net-switches element under parentNode (or under its config element); a switch
        /// whose network is not one of the station's is left out. False when there is none.
        /// </summary>
        public bool FromXml(XmlNode parentNode)
        {
            XmlNode switchesNode = parentNode.SelectSingleNode(XML_NET_SWITCHES_NODE) ?? parentNode.SelectSingleNode("config/" + XML_NET_SWITCHES_NODE);
            if (switchesNode == null)
            {
                return false;
            }
            m_netSwitches.Clear();
            foreach (XmlElement switchNode in switchesNode.SelectNodes(XML_NET_SWITCH_NODE))
            {
                INetwork network = Parent.ContainingNetworks.FirstOrDefault(n => n.Name == switchNode.GetAttribute(XML_NET_ATTR));
                if (network != null)
                {
                    AddNetSwitch(NetSwitchSetting.FromXml(switchNode, network));
                }
            }
            return true;
        }

        /// <summary>
        /// The report: its title, then each switch position with the network it selects, in the
        /// station's texts (NetSwitches_Report, NetSwitchSetting_NetworkSwitch_Report,
        /// NetSwitchSetting_Network_Report, NetSwitchSetting_NotAssigned_Report).
        /// </summary>
        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            pairs.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            pairs.Add(new KeyValuePair<string, string>(ReportText("NetSwitches_Report", "Network Switches"), string.Empty));
            for (int switchNumber = 1; switchNumber <= MAX_NET_SWITCHES; switchNumber++)
            {
                NetSwitchSetting setting = GetNetSwitch(switchNumber);
                pairs.Add(new KeyValuePair<string, string>(
                    string.Format(ReportText("NetSwitchSetting_NetworkSwitch_Report", "Network Switch: {0}"), switchNumber),
                    setting != null ? string.Format(ReportText("NetSwitchSetting_Network_Report", "Network: {0}"), setting.NetName)
                                    : ReportText("NetSwitchSetting_NotAssigned_Report", "NOT ASSIGNED")));
            }
            return pairs;
        }

        private string ReportText(string key, string fallback)
        {
            string text = ResourceManager != null ? ResourceManager.GetString(key) : null;
            return text ?? fallback;
        }

        public override string ToString()
        {
            return string.Join(", ", NetSwitchList.Select(s => s.SwitchNumber + ": " + s.NetName).ToArray());
        }

        protected NetSwitches(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            int serializationVersion = -1;
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_netSwitches = (List<NetSwitchSetting>)info.GetValue(SERIALIZATION_NET_SWITCH_LIST, typeof(object));
            }
            else if (serializationVersion != -1)
            {
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_NET_SWITCH_LIST, m_netSwitches, typeof(object));
        }
    }
}
