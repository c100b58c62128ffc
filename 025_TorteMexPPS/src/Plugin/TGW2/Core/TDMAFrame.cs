using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.TGW2.Core
{
    /// <summary>
    /// The six slots of a TGW2 TDMA frame, one drop-down a slot. Value is the frame as text, one
    /// character a slot: a talk group 1-6 (1 and 2 only with two PTTs), D data, R retransmit and
    /// X unused; which of them a slot offers follows SlotFrameType.
    /// </summary>
    public class TDMAFrame : UserControl
    {
        public enum TDMAFrameType
        {
            None,
            TDD,
            RelaySatellite,
            Simplex,
            NoRebroRetrans,
            VoiceOnly,
            /// <summary>The name DataVoiceSettings gives the voice only frame.</summary>
            Voice = VoiceOnly,
            Rebroadcast,
            TdmaAll
        }

        public enum Rebroadcast
        {
            None,
            Voice
        }

        private const int SLOTS = 6;
        private readonly ComboBox[] m_slots = new ComboBox[SLOTS];
        private TDMAFrameType m_slotFrameType = TDMAFrameType.TdmaAll;
        private int m_numberPTTs;
        private bool m_networkContainsLeaderRadios;

        public event EventHandler SelectedIndexChangedSlot0;
        public event EventHandler SelectedIndexChangedSlot1;
        public event EventHandler SelectedIndexChangedSlot2;
        public event EventHandler SelectedIndexChangedSlot3;
        public event EventHandler SelectedIndexChangedSlot4;
        public event EventHandler SelectedIndexChangedSlot5;

        public TDMAFrame()
        {
            for (int i = 0; i < SLOTS; i++)
            {
                ComboBox slot = new ComboBox();
                slot.DropDownStyle = ComboBoxStyle.DropDownList;
                slot.SetBounds(4 + i * 68, 10, 62, 21);
                slot.SelectedIndexChanged += SlotSelectedIndexChanged;
                m_slots[i] = slot;
                Controls.Add(slot);
            }
            FillSlots();
        }

        public TDMAFrameType SlotFrameType
        {
            get { return m_slotFrameType; }
            set { m_slotFrameType = value; FillSlots(); }
        }

        public int NumberPTTs
        {
            get { return m_numberPTTs; }
            set { m_numberPTTs = value; FillSlots(); }
        }

        /// <summary>Data slots are offered only on a network that holds a leader radio.</summary>
        public bool NetworkContainsLeaderRadios
        {
            get { return m_networkContainsLeaderRadios; }
            set { m_networkContainsLeaderRadios = value; FillSlots(); }
        }

        public Rebroadcast RebroadcastType { get; set; }

        public int SelectedIndexSlot0 { get { return m_slots[0].SelectedIndex; } }
        public int SelectedIndexSlot1 { get { return m_slots[1].SelectedIndex; } }
        public int SelectedIndexSlot2 { get { return m_slots[2].SelectedIndex; } }
        public int SelectedIndexSlot3 { get { return m_slots[3].SelectedIndex; } }
        public int SelectedIndexSlot4 { get { return m_slots[4].SelectedIndex; } }
        public int SelectedIndexSlot5 { get { return m_slots[5].SelectedIndex; } }

        /// <summary>
        /// The frame, e.g. "1122DD". A slot value that its options do not hold is added to them,
        /// so a frame read from a plan shows as it is.
        /// </summary>
        public string Value
        {
            get
            {
                return SlotsValue(m_slots);
            }
            set { SetSlotsValue(m_slots, value); }
        }

        /// <summary>The slots' choices as text, one character a slot, X for a slot without one.</summary>
        internal static string SlotsValue(ComboBox[] slots)
        {
            char[] frame = new char[slots.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                frame[i] = slots[i].SelectedItem == null ? 'X' : slots[i].SelectedItem.ToString()[0];
            }
            return new string(frame);
        }

        /// <summary>Chooses each slot's character of the text; one its options do not hold is added to them.</summary>
        internal static void SetSlotsValue(ComboBox[] slots, string value)
        {
            for (int i = 0; i < slots.Length && value != null && i < value.Length; i++)
            {
                string slotValue = value.Substring(i, 1).ToUpper();
                if (!slots[i].Items.Contains(slotValue))
                {
                    slots[i].Items.Add(slotValue);
                }
                slots[i].SelectedItem = slotValue;
            }
        }

        private List<string> SlotOptions()
        {
            List<string> options = new List<string>();
            int talkGroups = m_numberPTTs == 2 ? 2 : 6;
            for (int group = 1; group <= talkGroups; group++)
            {
                options.Add(group.ToString());
            }
            if (m_networkContainsLeaderRadios && m_slotFrameType != TDMAFrameType.VoiceOnly)
            {
                options.Add("D");
            }
            if (m_slotFrameType == TDMAFrameType.Rebroadcast)
            {
                options.Add("R");
                options.Add("X");
            }
            return options;
        }

        private void FillSlots()
        {
            if (m_slots[SLOTS - 1] == null)
            {
                return;
            }
            string frame = Value;
            List<string> options = SlotOptions();
            foreach (ComboBox slot in m_slots)
            {
                slot.SelectedIndexChanged -= SlotSelectedIndexChanged;
                slot.Items.Clear();
                slot.Items.AddRange(options.ToArray());
            }
            Value = frame;
            foreach (ComboBox slot in m_slots)
            {
                slot.SelectedIndexChanged += SlotSelectedIndexChanged;
            }
        }

        private void SlotSelectedIndexChanged(object sender, EventArgs e)
        {
            EventHandler[] handlers = { SelectedIndexChangedSlot0, SelectedIndexChangedSlot1, SelectedIndexChangedSlot2,
                                        SelectedIndexChangedSlot3, SelectedIndexChangedSlot4, SelectedIndexChangedSlot5 };
            EventHandler handler = handlers[Array.IndexOf(m_slots, sender)];
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
