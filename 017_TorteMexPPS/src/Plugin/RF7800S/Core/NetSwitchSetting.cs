/*
 * Holds the settings of one net switch position and moves them to and from a net-switch XML
 * element. Each instance owns five PTTSetting objects, one per PTT, whatever NumberPTTs says;
 * NumberPTTs only limits how many of them ToXml writes. ToXml names the network by NetName, but
 * FromXml never reads that name and takes the network from its caller instead. VOX groups have
 * their own enum, but they are turned into text and back through PTTSetting's talk-group texts by
 * integer value.
 */
using System;
using System.Globalization;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// One position of the radio's net switch: the network it selects and, when OverridePTT is
    /// set, the station's own PTT settings for that network in place of the network's.
    /// </summary>
    [Serializable]
    public class NetSwitchSetting
    {
        /// <summary>
        /// Its values line up one for one with PTTSetting.TalkGroupEnum (None = 0 through
        /// PriorityVoice = 7), because VOXGroupToString and StringToVOXGroup convert between the
        /// two by integer value; inserting or reordering a member in either enum would map VOX
        /// groups to the wrong talk group.
        /// </summary>
        public enum VOXGroupEnum
        {
            None,
            Talk1,
            Talk2,
            Talk3,
            Talk4,
            Talk5,
            Talk6,
            PriorityVoice
        }

        /// <summary>
        /// PTT1, PTT2, the OK button and two external PTTs.
        /// </summary>
        public const int MAX_PTTS = 5;

        private const string XML_NET_SWITCH_NODE = "net-switch";
        private const string XML_PTT_NODE = "ptt";
        private const string XML_ID_ATTR = "id";
        private const string XML_NET_ATTR = "net";
        private const string XML_COVERT_ATTR = "covert";
        private const string XML_VOX_GROUP_ATTR = "vox-group";
        private const string XML_VOX_AUX_AUDIO_ATTR = "vox-aux-audio";
        private const string XML_OVERRIDE_ATTR = "override";
        private const string XML_FUNCTION_ATTR = "function";
        private const string XML_TALK_GROUP_ATTR = "talk-group";
        private const string XML_AUX_AUDIO_ATTR = "aux-audio";

        private int m_switchNumber;
        /// <summary>
        /// The copy constructor takes this reference as it is, so a setting and its copy point at
        /// the same network object.
        /// </summary>
        private INetwork m_network;
        private bool m_covert;
        private VOXGroupEnum m_voxGroup;
        private bool m_voxAuxAudioPTT;
        private bool m_overridePTT;
        /// <summary>
        /// FromXml never changes this, so a setting read from XML reports 5 PTTs until a caller
        /// sets it.
        /// </summary>
        private int m_numberPTTs = MAX_PTTS;
        /// <summary>
        /// Always holds MAX_PTTS entries, even when NumberPTTs is smaller; entries past NumberPTTs
        /// keep their values but ToXml does not write them.
        /// </summary>
        private PTTSetting[] m_ptts = new PTTSetting[MAX_PTTS];

        /// <summary>
        /// Fills every PTT slot with a new PTTSetting so the indexer never returns null; each slot
        /// starts as Talk over Talk 1, and covert, VOX aux audio and override start off, with VOX
        /// group None.
        /// </summary>
        public NetSwitchSetting(int switchNumber, INetwork network)
        {
            m_switchNumber = switchNumber;
            m_network = network;
            for (int i = 0; i < MAX_PTTS; i++)
            {
                m_ptts[i] = new PTTSetting();
            }
        }

        /// <summary>
        /// Deep-copies the PTT settings, so editing a PTT of the copy leaves the original alone;
        /// the scalar fields and the network reference are taken as they are.
        /// </summary>
        public NetSwitchSetting(NetSwitchSetting other)
        {
            m_switchNumber = other.m_switchNumber;
            m_network = other.m_network;
            m_covert = other.m_covert;
            m_voxGroup = other.m_voxGroup;
            m_voxAuxAudioPTT = other.m_voxAuxAudioPTT;
            m_overridePTT = other.m_overridePTT;
            m_numberPTTs = other.m_numberPTTs;
            for (int i = 0; i < MAX_PTTS; i++)
            {
                m_ptts[i] = new PTTSetting(other.m_ptts[i]);
            }
        }

        /// <summary>
        /// The switch position, from 1 to NetSwitches.MAX_NET_SWITCHES.
        /// </summary>
        public int SwitchNumber
        {
            get { return m_switchNumber; }
            set { m_switchNumber = value; }
        }

        public INetwork Network
        {
            get { return m_network; }
        }

        public string NetName
        {
            get { return m_network.Name; }
        }

        public bool Covert
        {
            get { return m_covert; }
            set { m_covert = value; }
        }

        public VOXGroupEnum VOXGroup
        {
            get { return m_voxGroup; }
            set { m_voxGroup = value; }
        }

        public bool VoxAuxAudioPTT
        {
            get { return m_voxAuxAudioPTT; }
            set { m_voxAuxAudioPTT = value; }
        }

        public bool OverridePTT
        {
            get { return m_overridePTT; }
            set { m_overridePTT = value; }
        }

        /// <summary>
        /// How many of the PTTs the radio has: 2 on a leader radio, 5 otherwise.
        /// </summary>
        public int NumberPTTs
        {
            get { return m_numberPTTs; }
            set { m_numberPTTs = value; }
        }

        /// <summary>
        /// A zero-based index from 0 to 4, not limited by NumberPTTs; PTT n in the XML is entry n -
        /// 1.
        /// </summary>
        public PTTSetting this[int index]
        {
            get { return m_ptts[index]; }
        }

        public static string VOXGroupToString(VOXGroupEnum voxGroup)
        {
            return PTTSetting.TalkGroupToString((PTTSetting.TalkGroupEnum)(int)voxGroup);
        }

        /// <summary>
        /// Text that is not one of PTTSetting's talk-group texts gives None, the same as it does
        /// for a PTT.
        /// </summary>
        public static VOXGroupEnum StringToVOXGroup(string value)
        {
            return (VOXGroupEnum)(int)PTTSetting.StringToTalkGroup(value);
        }

        public void ToXml(XmlNode parentNode)
        {
            XmlDocument doc = parentNode.OwnerDocument;
            XmlElement switchNode = doc.CreateElement(XML_NET_SWITCH_NODE);
            switchNode.SetAttribute(XML_ID_ATTR, m_switchNumber.ToString(CultureInfo.InvariantCulture));
            switchNode.SetAttribute(XML_NET_ATTR, NetName);
            switchNode.SetAttribute(XML_COVERT_ATTR, BooleanTranslator.BooleanToTrueFalse(m_covert));
            switchNode.SetAttribute(XML_VOX_GROUP_ATTR, VOXGroupToString(m_voxGroup));
            switchNode.SetAttribute(XML_VOX_AUX_AUDIO_ATTR, BooleanTranslator.BooleanToTrueFalse(m_voxAuxAudioPTT));
            switchNode.SetAttribute(XML_OVERRIDE_ATTR, BooleanTranslator.BooleanToTrueFalse(m_overridePTT));
            // PTT elements are written only when the switch overrides; otherwise the element holds
            // just its attributes, and the stored PTT values do not reach the XML.
            if (m_overridePTT)
            {
                for (int i = 0; i < m_numberPTTs; i++)
                {
                    XmlElement pttNode = doc.CreateElement(XML_PTT_NODE);
                    // The id is one-based, so entry 0 becomes id 1. With NumberPTTs 2 and override
                    // on, switch 3 is written as a net-switch with id 3 and two ptt children, with
                    // ids 1 and 2.
                    pttNode.SetAttribute(XML_ID_ATTR, (i + 1).ToString(CultureInfo.InvariantCulture));
                    pttNode.SetAttribute(XML_FUNCTION_ATTR, PTTSetting.FunctionToString(m_ptts[i].Function));
                    pttNode.SetAttribute(XML_TALK_GROUP_ATTR, PTTSetting.TalkGroupToString(m_ptts[i].TalkGroup));
                    pttNode.SetAttribute(XML_AUX_AUDIO_ATTR, BooleanTranslator.BooleanToTrueFalse(m_ptts[i].AuxAudioPTT));
                    switchNode.AppendChild(pttNode);
                }
            }
            parentNode.AppendChild(switchNode);
        }

        /// <summary>
        /// Reads a net-switch element written by ToXml; the network is the one of the given name.
        /// </summary>
        public static NetSwitchSetting FromXml(XmlElement switchNode, INetwork network)
        {
            // The id attribute is parsed with the invariant culture; a missing id reads as empty
            // text, and that or any non-numeric id throws a FormatException before anything else
            // is read.
            NetSwitchSetting setting = new NetSwitchSetting(int.Parse(switchNode.GetAttribute(XML_ID_ATTR), CultureInfo.InvariantCulture), network);
            setting.m_covert = BooleanTranslator.TrueFalseToBoolean(switchNode.GetAttribute(XML_COVERT_ATTR));
            setting.m_voxGroup = StringToVOXGroup(switchNode.GetAttribute(XML_VOX_GROUP_ATTR));
            setting.m_voxAuxAudioPTT = BooleanTranslator.TrueFalseToBoolean(switchNode.GetAttribute(XML_VOX_AUX_AUDIO_ATTR));
            setting.m_overridePTT = BooleanTranslator.TrueFalseToBoolean(switchNode.GetAttribute(XML_OVERRIDE_ATTR));
            // PTT children are read whether or not override is set, and only the ones present
            // change their slot; the other slots keep the defaults of the new setting.
            foreach (XmlElement pttNode in switchNode.SelectNodes(XML_PTT_NODE))
            {
                // The id picks its slot by subtracting one, so ids must lie from 1 to MAX_PTTS; an
                // id of 0 or 6 throws an IndexOutOfRangeException.
                PTTSetting ptt = setting.m_ptts[int.Parse(pttNode.GetAttribute(XML_ID_ATTR), CultureInfo.InvariantCulture) - 1];
                ptt.Function = PTTSetting.StringToFunction(pttNode.GetAttribute(XML_FUNCTION_ATTR));
                ptt.TalkGroup = PTTSetting.StringToTalkGroup(pttNode.GetAttribute(XML_TALK_GROUP_ATTR));
                ptt.AuxAudioPTT = BooleanTranslator.TrueFalseToBoolean(pttNode.GetAttribute(XML_AUX_AUDIO_ATTR));
            }
            return setting;
        }
    }
}
