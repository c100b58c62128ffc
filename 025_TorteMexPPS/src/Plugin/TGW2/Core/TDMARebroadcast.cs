using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.TGW2.Core
{
    /// <summary>
    /// The rebroadcast map of a TGW2 retransmit frame: for each TDMA slot the slot (1-6) whose
    /// traffic it retransmits, X for none, e.g. "XXX123" for the frame "111RRR". The first slot is
    /// never a retransmit slot; slots 1-5 are chosen here, an R slot from the frame's slots that
    /// carry traffic.
    /// </summary>
    public class TDMARebroadcast : UserControl
    {
        private const int SLOTS = 6;
        private const string NONE = "X";
        private readonly ComboBox[] m_slots = new ComboBox[SLOTS];

        public event EventHandler SelectedIndexChangedSlot1;
        public event EventHandler SelectedIndexChangedSlot2;
        public event EventHandler SelectedIndexChangedSlot3;
        public event EventHandler SelectedIndexChangedSlot4;
        public event EventHandler SelectedIndexChangedSlot5;

        public TDMARebroadcast()
        {
            for (int i = 0; i < SLOTS; i++)
            {
                ComboBox slot = new ComboBox();
                slot.DropDownStyle = ComboBoxStyle.DropDownList;
                slot.SetBounds(4 + i * 68, 6, 62, 21);
                slot.Items.Add(NONE);
                slot.SelectedIndex = 0;
                slot.Enabled = i > 0;
                slot.SelectedIndexChanged += SlotSelectedIndexChanged;
                m_slots[i] = slot;
                Controls.Add(slot);
            }
        }

        public string Value
        {
            get
            {
                return TDMAFrame.SlotsValue(m_slots);
            }
            set { TDMAFrame.SetSlotsValue(m_slots, value); }
        }

        /// <summary>
        /// Offers each R slot of the frame the slots that carry traffic (not R, not X), the others
        /// X only. With reset, the R slots take those slots in order; otherwise a slot keeps its
        /// choice while the frame still offers it.
        /// </summary>
        public void UpdateRebroadcastSlots(string tdmaFrame, bool reset)
        {
            List<string> sources = new List<string>();
            for (int i = 0; i < SLOTS && i < tdmaFrame.Length; i++)
            {
                if (tdmaFrame[i] != 'R' && tdmaFrame[i] != 'X')
                {
                    sources.Add((i + 1).ToString());
                }
            }
            string map = Value;
            int next = 0;
            for (int i = 1; i < SLOTS; i++)
            {
                ComboBox slot = m_slots[i];
                slot.SelectedIndexChanged -= SlotSelectedIndexChanged;
                slot.Items.Clear();
                slot.Items.Add(NONE);
                bool retransmits = i < tdmaFrame.Length && tdmaFrame[i] == 'R';
                if (retransmits)
                {
                    slot.Items.AddRange(sources.ToArray());
                }
                string choice = map.Substring(i, 1);
                if (reset)
                {
                    choice = retransmits && next < sources.Count ? sources[next++] : NONE;
                }
                slot.SelectedItem = slot.Items.Contains(choice) ? choice : NONE;
                slot.SelectedIndexChanged += SlotSelectedIndexChanged;
            }
        }

        private void SlotSelectedIndexChanged(object sender, EventArgs e)
        {
            EventHandler[] handlers = { null, SelectedIndexChangedSlot1, SelectedIndexChangedSlot2, SelectedIndexChangedSlot3,
                                        SelectedIndexChangedSlot4, SelectedIndexChangedSlot5 };
            EventHandler handler = handlers[Array.IndexOf(m_slots, sender)];
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
