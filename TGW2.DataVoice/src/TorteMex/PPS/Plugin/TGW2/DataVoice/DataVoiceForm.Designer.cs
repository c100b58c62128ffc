using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Configuration;
using System.ComponentModel;

using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.TGW2.Core;
using Core = TorteMex.PPS.Plugin.TGW2.Core;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.UI.Core;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.TGW2.DataVoice
{
    public class DataVoiceForm : Form
    {
        private IContainer components;
        private Button OKButton;        
        private GroupBox ServicesGroupBox;
        private CheckBox RxPriorityVoiceCheckBox;
        private Core.TDMAFrame TDMAFrameControl;        
        private TGW2.Core.MyPropertyGrid myPropertyGrid1;
        private TorteMex.PPS.UI.Core.DataGridViewEx OtherNetsTable;
        private DataGridViewTextBoxColumn NetworkColumn;
        private TorteMex.PPS.UI.Core.DataGridViewTextBoxExColumn KeyColumn;
        private DataGridViewTextBoxColumn ServicesColumn;
        private DataGridViewTextBoxColumn RxPriorityVoiceColumn;
        private TorteMex.PPS.UI.Core.ComboBoxEx TransType;
        private GroupBox ChoicesBox;
        private Core.TDMARebroadcast RebroadcastMap;     
        private CheckBox ActiveRebroadcastCheckbox;
        private Button CancelBtn;
        private CheckBox SaSchedulerRxCheckBox;
        private TextBox textBoxRebroRetrans;
        private const string NEW_LINE = "\n\n";
        private const string NOT_APPLICABLE = "N/A";
        private const int TDMA_SLOTS = 6;
        private const int REBROADCAST_SLOTS = 5;
        private const string VOICE_ONLY_TDMA_DEFAULT = "111222";
        private const string REBROADCAST_TDMA_DEFAULT = "111RRR";
        private const string REBROADCAST_MAP_DEFAULT = "XXX123";
        private const string NONE_TDMA_DEFAULT = "1122DD";
        private const string NONE_REBROADCAST = "None";
        private const string VOICE_REBROADCAST = "Rebro Voice";
        private const string REBROADCAST_REBROADCAST = "Retrans V/D";
        private DataVoice m_dataVoiceFeature = null;

        string lastValidVoiceOnlyTDMA = NONE_TDMA_DEFAULT;
        public DataVoiceForm(DataVoice dataVoiceFeature)
        {
            this.InitializeComponent();
            this.m_dataVoiceFeature = dataVoiceFeature;

            // set TDMAFrame to NONE_TDMA_DEFAULT and then add event handlers to slot index change events
            this.TDMAFrameControl.Value = NONE_TDMA_DEFAULT; //set to NONE_TDMA_DEFAULT to allow initial configuration for customer, prior to anything set in cache
            
            SetTDMA_SlotEvents(true);
            SetRebroadcast_SlotEvents(true);

            // now set TDMAFrames properties and initial values for controls
            this.RebroadcastMap.Value = REBROADCAST_MAP_DEFAULT; 
            this.RxPriorityVoiceCheckBox.Checked = this.m_dataVoiceFeature.Properties.RxPriorityVoice;
            this.ActiveRebroadcastCheckbox.Checked = this.m_dataVoiceFeature.Properties.ActiveRebroadcast;
            this.SaSchedulerRxCheckBox.Checked = this.m_dataVoiceFeature.Properties.SASchedulerRX;
            this.TDMAFrameControl.NumberPTTs = this.m_dataVoiceFeature.Properties.NumberPTTs;
            
            this.ActiveRebroadcastCheckbox.CheckedChanged += new System.EventHandler(activeRebroadcastCheckbox_CheckedChanged);

            this.lastValidVoiceOnlyTDMA = m_dataVoiceFeature.Properties.TDMAFrame;
        }
        private void UpdateDisplay()
        {
            this.myPropertyGrid1.SelectedObject = this.m_dataVoiceFeature.Properties;

            this.Text = string.Format(this.m_dataVoiceFeature.ResourceManager.GetString("DialogTitle"),
                                              this.m_dataVoiceFeature.ExtendedWaveform.GetAssociatedNetwork().Name,
                                              this.m_dataVoiceFeature.ResourceManager.GetString(this.m_dataVoiceFeature.ExtendedWaveform.GetPropertyValue("CryptoAlgorithm")),
                                              this.m_dataVoiceFeature.ExtendedWaveform.GetPropertyValue("KeyName"));

            if (this.TDMAFrameControl.Value != this.m_dataVoiceFeature.Properties.TDMAFrame)
            {
                SetTDMA_SlotEvents(false);
                this.TDMAFrameControl.Value = this.m_dataVoiceFeature.Properties.TDMAFrame;
                SetTDMA_SlotEvents(true);
            }
            int tableSize = UpdateTableForOtherNets();
            int yPadding = 9; // Y-Offset for spacing between components

            this.ServicesGroupBox.Location = new Point(this.ServicesGroupBox.Location.X, 15+tableSize);
            if (TDMAFrameControl.SlotFrameType == TDMAFrame.TDMAFrameType.Rebroadcast)
            {
                if (ActiveRebroadcastCheckbox.Checked)
                {
                    RebroadcastMap.Enabled = true;
                }
                else
                {
                    RebroadcastMap.Enabled = false;
                }
                this.ActiveRebroadcastCheckbox.Enabled = true;
                this.RebroadcastMap.Value = m_dataVoiceFeature.Properties.RebroadcastMap;
            }
            else
            {
                this.RebroadcastMap.Enabled = false;
                this.ActiveRebroadcastCheckbox.Enabled = false;
                this.ActiveRebroadcastCheckbox.Checked = false;
            }
            RebroadcastMap.UpdateRebroadcastSlots(m_dataVoiceFeature.Properties.TDMAFrame, false);
            this.myPropertyGrid1.Location = new Point(this.myPropertyGrid1.Location.X, this.ServicesGroupBox.Height + this.ServicesGroupBox.Location.Y + yPadding);

            this.OKButton.Location = new Point(this.OKButton.Location.X, this.myPropertyGrid1.Location.Y + this.myPropertyGrid1.Height + yPadding);
            this.CancelBtn.Location = new Point(this.CancelBtn.Location.X, this.OKButton.Location.Y);
            textBoxRebroRetrans.Location = new Point(textBoxRebroRetrans.Location.X, OKButton.Location.Y);
            this.Size = new Size(this.Size.Width, this.OKButton.Location.Y + this.OKButton.Height + 40);
            CancelBtn.Enabled = false;
            OKButton.Enabled = true;
            myPropertyGrid1.Enabled = true;
            myPropertyGrid1.RefreshProperties();
        }
        private void SetTDMA_SlotEvents(bool allow)
        {
            if (allow)
            {
                this.TDMAFrameControl.SelectedIndexChangedSlot0 += new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot1 += new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot2 += new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot3 += new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot4 += new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot5 += new EventHandler(SelectedSlotIndexChanged);
            }
            else
            {
                this.TDMAFrameControl.SelectedIndexChangedSlot0 -= new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot1 -= new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot2 -= new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot3 -= new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot4 -= new EventHandler(SelectedSlotIndexChanged);
                this.TDMAFrameControl.SelectedIndexChangedSlot5 -= new EventHandler(SelectedSlotIndexChanged);
            }
        }
        private void SetRebroadcast_SlotEvents(bool allow)
        {
            if (allow)
            {
                this.RebroadcastMap.SelectedIndexChangedSlot1 += new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot2 += new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot3 += new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot4 += new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot5 += new EventHandler(RebroadcastSlotIndexChanged);
            }
            else
            {
                this.RebroadcastMap.SelectedIndexChangedSlot1 -= new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot2 -= new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot3 -= new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot4 -= new EventHandler(RebroadcastSlotIndexChanged);
                this.RebroadcastMap.SelectedIndexChangedSlot5 -= new EventHandler(RebroadcastSlotIndexChanged);
            }
        }
        public int UpdateTableForOtherNets()
        {
            int maxTableHeightPixels = 130;
            int rowHeightPixels = 18;
            this.OtherNetsTable.Rows.Clear();

            // Find any other networks using the same primary frequency
            string frequency = m_dataVoiceFeature.ExtendedWaveform.GetPropertyValue("PrimaryFrequency");
            double frequencyValue = 0.0;
            if (double.TryParse(frequency, out frequencyValue))
            {
                foreach (INetwork network in this.m_dataVoiceFeature.PlatformServices.DataManager.PlanNetworks)
                {
                    if ((network.Name != this.m_dataVoiceFeature.ExtendedWaveform.GetAssociatedNetwork().Name)
                        && (network.Preset is ITGW2Waveform &&
                        (network.Preset.GetPropertyValue("PrimaryFrequency") == frequency)))
                    {
                        // Add network properties to table
                        int rowIndex = this.OtherNetsTable.Rows.Add();
                        this.OtherNetsTable.Rows[rowIndex].Height = rowHeightPixels;
                        StringBuilder networkName = new StringBuilder(network.Name);
                        // If this is a rebroadcast network, append that to the name
                        string waveformMode = network.Preset.GetPropertyValue("SlotFrameType");
                        if (waveformMode != NONE_REBROADCAST)
                        {
                            networkName.Append(" (");
                            networkName.Append(waveformMode);
                            networkName.Append(")");
                        }
                        this.OtherNetsTable.Rows[rowIndex].Cells[NetworkColumn.Index].Value = networkName.ToString();
                        this.OtherNetsTable.Rows[rowIndex].Cells[this.KeyColumn.Index].Value = network.Preset.GetPropertyValue("KeyName");
                        // Append the rebroadcast map if it exists    
                        string services = network.Preset.GetPropertyValue("TDMAFrame");
                        string retrans = network.Preset.GetPropertyValue("RebroadcastMap");
                        if (!string.IsNullOrEmpty(retrans))
                        {
                            services = string.Format("{0} ({1})", services, retrans);
                        }
                        this.OtherNetsTable.Rows[rowIndex].Cells[ServicesColumn.Index].Value = services;
                        this.OtherNetsTable.Rows[rowIndex].Cells[RxPriorityVoiceColumn.Index].Value = network.Preset.GetPropertyValue("RxPriorityVoice");

                        // highlight the key cell in red if they don't match
                        if (network.Preset.GetPropertyValue("KeyName") != this.m_dataVoiceFeature.ExtendedWaveform.GetPropertyValue("KeyName"))
                        {
                            this.OtherNetsTable.Rows[rowIndex].Cells[KeyColumn.Index].Style.BackColor = Color.LightSalmon;
                            this.OtherNetsTable.Rows[rowIndex].Cells[KeyColumn.Index].Style.SelectionBackColor = Color.LightSalmon;                                                       
                        }
                    }
                }
                if (this.OtherNetsTable.Rows.Count == 0)
                {
                    // There were no other networks sharing a frequency
                    int rowIndex = this.OtherNetsTable.Rows.Add();
                    this.OtherNetsTable.Rows[rowIndex].Height = rowHeightPixels;
                    this.OtherNetsTable.Rows[rowIndex].Cells[NetworkColumn.Index].Value = m_dataVoiceFeature.ResourceManager.GetString("NoNetsWithPrimaryFrequency");
                    this.OtherNetsTable.Rows[rowIndex].Cells[this.KeyColumn.Index].Value = NOT_APPLICABLE;
                    this.OtherNetsTable.Rows[rowIndex].Cells[ServicesColumn.Index].Value = NOT_APPLICABLE;
                    this.OtherNetsTable.Rows[rowIndex].Cells[RxPriorityVoiceColumn.Index].Value = NOT_APPLICABLE;
                }
            }
            
            // Try to resize the OtherNetsTable component to fit, but not to exceed set maximum height
            // Adding 15 to compensation for the added space that the DataGridView creates between bottom row and bottom border
            this.OtherNetsTable.Height = Math.Min(this.OtherNetsTable.ColumnHeadersHeight + (rowHeightPixels * this.OtherNetsTable.Rows.Count) + 15, maxTableHeightPixels);
            return OtherNetsTable.Height;
        }
        private string CheckRebroadcastMapErrors()
        {
            StringBuilder errorMsg = new StringBuilder();
            string retrans;
            if (this.RebroadcastMap.Enabled)
            {
                retrans = RebroadcastMap.Value;
            }
            else
            {
                retrans = string.Empty;
            }
            string slots = this.TDMAFrameControl.Value;
            // If this is a Retransmit waveform we need to verify that a Retrans Mode ('R') slot
            // has been assigned if Active Retrans has been checked.
            if (this.TDMAFrameControl.SlotFrameType == Core.TDMAFrame.TDMAFrameType.Rebroadcast &&
                ActiveRebroadcastCheckbox.Checked && 
                !(slots.Contains("R")))
            {
                errorMsg.Append(m_dataVoiceFeature.ResourceManager.GetString("RebroadcastEnabledNoRs"));
            }
            
                // No Retrans Mode ('R') slots assigned
                // Some number of Primary Text Rate ('X') slots assigned
                // Some number of Primary/Alternate rate ('1', '2') or Lower Data Rate ('D') slots assigned
            int retransSlots = 0;
            int unusedSlots = 0;
            int assignedSlots = 0;

            for (int i = 0; i < TDMA_SLOTS; i++)
            {
                if (slots[i] == 'R')
                {
                    retransSlots++;
                }
                else if (slots[i] == 'X')
                {
                    unusedSlots++;
                }
                else
                {
                    assignedSlots++;
                }
            }
            // If there are more Rs than there are number of assigned voice/data slots, provide a warning
            if (retransSlots > assignedSlots)
            {
                if (errorMsg.Length > 0)
                {
                    errorMsg.Append(NEW_LINE);
                }
                errorMsg.Append(string.Format(m_dataVoiceFeature.ResourceManager.GetString("RSlotsOutnumberAssignedSlots"), retransSlots));
            }

            if (ActiveRebroadcastCheckbox.Enabled && ActiveRebroadcastCheckbox.Checked && retrans != string.Empty)
            {
                // Error if same slot is used more than once for rebroadcast
                int[] slotsUsedForRebro = new int[5];
                for (int i = 0; i < 5; i++)
                {
                    int.TryParse(retrans.Substring(i + 1, 1), out slotsUsedForRebro[i]);
                }

                Dictionary<int, int> slotMapCounts = new Dictionary<int, int>
                    {
                        {1, 0},
                        {2, 0},
                        {3, 0},
                        {4, 0},
                        {5, 0},
                        {6, 0}
                    };
                for (int i = 0; i < 5; i++)
                {
                    if (slotsUsedForRebro[i] != 0)
                    {
                        slotMapCounts[slotsUsedForRebro[i]]++;
                    }
                }
                KeyValuePair<int, int> duplicateSlot = slotMapCounts.FirstOrDefault(count => count.Value > 1);
                if (duplicateSlot.Value > 1)
                {
                    if (errorMsg.Length > 0)
                    {
                        errorMsg.Append(NEW_LINE);
                    }
                    string error = string.Format(m_dataVoiceFeature.ResourceManager.GetString("SameSlotRebroadcast"), duplicateSlot.Key); ;
                    errorMsg.Append(error);
                }
            }
            return errorMsg.ToString();
        }
        private string CheckVoiceOnlyErrors()
        {
            StringBuilder errorMsg = new StringBuilder();
            string slots = this.TDMAFrameControl.Value;
            bool foundPrimary = false;
            bool foundAlternate = false;
            for (int i = 0; i < TDMA_SLOTS; ++i)
            {
                if (slots[i] == '1')
                {
                    foundPrimary = true;
                }
                else if (slots[i] == '2')
                {
                    foundAlternate = true;
                }
                if (foundPrimary && foundAlternate)
                {
                    break;
                }
            }
            // Need to have a primary and an alternate
            if (!foundPrimary || !foundAlternate)
            {
                errorMsg.Append(m_dataVoiceFeature.ResourceManager.GetString("InvalidVoiceOnlySlotMap"));
            }

            return errorMsg.ToString();
        }
        private void OKButton_Click(object sender, EventArgs e)
        {
            string prevTDMAVal = TDMAFrameControl.Value;
            string errors = string.Empty; // Save error message to be used if OK actually did nothing


            // If TDMA/mode is rebroadcast, check to see if Active Rebroadcast has been checked
            if (TDMAFrameControl.SlotFrameType == TDMAFrame.TDMAFrameType.Rebroadcast &&
                ActiveRebroadcastCheckbox.Checked)
            {
                errors = CheckRebroadcastMapErrors();
            }
            if (RebroadcastMap.Enabled && errors.Length == 0)
            {
                // This was an initial error check prior to any change, do it after the change for cancel handling sake
                // If the user opts to cancel, we don't want to retain changes to Rebroadcast Map
                m_dataVoiceFeature.Properties.RebroadcastMap = RebroadcastMap.Value; 
            }
            if (TDMAFrameControl.SlotFrameType == TDMAFrame.TDMAFrameType.VoiceOnly)
            {
                errors = CheckVoiceOnlyErrors();
            }

            if (errors.Length > 0)
            {
                // These were errors not preventable by TDMA Frame Control, e.g. If two TG2's are set to rebroadcast using the same slot
                MessageBox.Show(errors, m_dataVoiceFeature.ResourceManager.GetString("InvalidRebroadcastMapTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // In case the user might not think the OK button did anything, we want to provide an opportunity to dismiss the Voice/Data settings menu with the cancel
                CancelBtn.Enabled = true;
                OKButton.Enabled = false;
                myPropertyGrid1.Enabled = false;
            }
            else if (m_dataVoiceFeature.Properties.TDMAFrame != this.TDMAFrameControl.Value)
            {
                // TriDma will automatically adjust modes and associated slot values with the user changes
                // The user might change TDMA 8 times before OK is hit, causing those 8 mode and slot value
                // changes to be made one after the other. For this reason, we keep track of what the TDMA
                // value was before the OK, and whether or not the value changes after the updates are done
                // If they aren't the same, we remap to the last good value
                // We have to do it this way since a customer can hit OK without doing anything
                ChangeTDMA();
                if(prevTDMAVal == this.TDMAFrameControl.Value)
                    DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }

            // The following added to get headset information to update on TG2 at PTT on so that updates would get updated
            // in realtime for voice slot configuration.
            ITGW2Headset headset = this.m_dataVoiceFeature.ExtendedWaveform.Features.FirstOrDefault(feature => feature is ITGW2Headset) as ITGW2Headset;
            if (headset != null)
            {
                HeadsetAudioStreamEnum right = headset.PrimaryRightStreams;
                headset.PrimaryRightStreams = right;

                HeadsetAudioStreamEnum left = headset.PrimaryLeftStreams;
                headset.PrimaryLeftStreams = left;
            }

        }
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            if (m_dataVoiceFeature.Properties.SlotFrameType == TDMAFrame.TDMAFrameType.VoiceOnly)
            {
                m_dataVoiceFeature.Properties.TDMAFrame = lastValidVoiceOnlyTDMA;
            }
            this.m_dataVoiceFeature.HandleRollback(true);
            DialogResult = DialogResult.Cancel;
        }
        private void RxPriorityVoiceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.m_dataVoiceFeature.Properties.RxPriorityVoice = RxPriorityVoiceCheckBox.Checked;
        }
        protected void ChangeTDMA()
        {
            if (CheckVoiceOnlyErrors().Length == 0)
            {
                lastValidVoiceOnlyTDMA = TDMAFrameControl.Value;
            }
            if (m_dataVoiceFeature.Properties.TDMAFrame != this.TDMAFrameControl.Value)
            {
                m_dataVoiceFeature.Properties.TDMAFrame = TDMAFrameControl.Value;
                myPropertyGrid1.RefreshProperties();
                if (TDMAFrameControl.Value != m_dataVoiceFeature.Properties.TDMAFrame)
                {
                    SetTDMA_SlotEvents(false);
                    this.TDMAFrameControl.Value = this.m_dataVoiceFeature.Properties.TDMAFrame;
                    SetTDMA_SlotEvents(true);
                }
                else
                {
                    UpdateDisplay();
                }

            }
        }
        /// <summary>
        /// Event handler
        /// </summary>
        private void SelectedSlotIndexChanged(object sender, EventArgs e)
        {
            ComboBox selectionBox = sender as ComboBox;

            int index = selectionBox.SelectedIndex;
            object item = selectionBox.SelectedItem;
            Trace.WriteLine("Selected Item Text: " + (item != null ? item.ToString() : string.Empty) + "\nIndex: " + index.ToString());

            // Don't handle the event unless all of the indices are valid
            if (this.TDMAFrameControl.SelectedIndexSlot0 > -1 && this.TDMAFrameControl.SelectedIndexSlot1 > -1 &&
                this.TDMAFrameControl.SelectedIndexSlot2 > -1 && this.TDMAFrameControl.SelectedIndexSlot3 > -1 &&
                this.TDMAFrameControl.SelectedIndexSlot4 > -1 && this.TDMAFrameControl.SelectedIndexSlot5 > -1)
            {
                this.ChangeTDMA();
            }
        }
        private void RebroadcastSlotIndexChanged(object sender, EventArgs e)
        {
            CancelBtn.Enabled = false;
            OKButton.Enabled = true;
            myPropertyGrid1.Enabled = true;
            myPropertyGrid1.RefreshProperties();
        }
        private void DataVoiceForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SetTDMA_SlotEvents(false);
            SetRebroadcast_SlotEvents(false);
            TransType.SelectedIndexChanged -= new System.EventHandler(this.TransType_SelectedIndexChanged);
            this.ActiveRebroadcastCheckbox.CheckedChanged -= new System.EventHandler(this.activeRebroadcastCheckbox_CheckedChanged);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Populate the Transmit Type dropdown
            TransType.Items.Add(NONE_REBROADCAST);
            TransType.Items.Add(VOICE_REBROADCAST);
            TransType.Items.Add(REBROADCAST_REBROADCAST);
            SetTDMA_SlotEvents(false);
            SetOptions();
            
            // Initialize the Transmit Type dropdown index to the current selection,
            // and turn on these components if Rebormode
            switch (m_dataVoiceFeature.Properties.SlotFrameType)
            {
                case TDMAFrame.TDMAFrameType.VoiceOnly:
                    this.TransType.SelectedIndex = 1;
                    // Set the TDMA frame control SlotFrameType
                    this.TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.VoiceOnly;
                    break;
                case TDMAFrame.TDMAFrameType.Rebroadcast:
                    this.TransType.SelectedIndex = 2;
                    // Set the TDMA frame control SlotFrameType
                    this.TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.Rebroadcast;                    	
                    this.RebroadcastMap.Value = m_dataVoiceFeature.Properties.RebroadcastMap;
                    this.RebroadcastMap.UpdateRebroadcastSlots(m_dataVoiceFeature.Properties.TDMAFrame, false);
                    break;
                default:
                    this.TransType.SelectedIndex = 0;
                    // Set the TDMA frame control SlotFrameType
                    this.TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.TdmaAll;
                    break;
            }
            // Now that TransType index is initialized, we can set the event on the combobox
            TransType.SelectedIndexChanged += new EventHandler(TransType_SelectedIndexChanged);

            // Finally, set both the TDMAFrame value and the event (in case previous event influenced value)
            if (this.TDMAFrameControl.Value != this.m_dataVoiceFeature.Properties.TDMAFrame)
            {
                TDMAFrameControl.Value = this.m_dataVoiceFeature.Properties.TDMAFrame;
            }             
            SetTDMA_SlotEvents(true);

            // Update the appearance of the Dialog
            UpdateDisplay();
        }
        private void SetOptions()
        {
            // if this is a new station on a net of all team radios
            // we don't want to insert leader required options into the combobox
            // else we want to add leader options to the combobox
            if (this.m_dataVoiceFeature.AllStationsAreTeamRadios())
            {
                this.TDMAFrameControl.NetworkContainsLeaderRadios = false;
            }
            else
            {
                this.TDMAFrameControl.NetworkContainsLeaderRadios = true;
            }
        }
        private void TransType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Save off previous value so it can be restored if OK does nothing
            Core.TDMAFrame.TDMAFrameType oldFrameType = TDMAFrameControl.SlotFrameType;
            // force a waveform change so changes are notified of slot frame type change
            this.m_dataVoiceFeature.Properties.HasSlotFrameTypeChanged = true;
            // Rebroadcast mode changed to voice-only retransmit mode
            if (this.TransType.SelectedIndex == 1)
            {
                TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.VoiceOnly;
                SetTDMA_SlotEvents(false);
                this.TDMAFrameControl.Value = VOICE_ONLY_TDMA_DEFAULT; // Needed by affects of mode change
                SetTDMA_SlotEvents(true);
                textBoxRebroRetrans.Text = "This Mode allows a 1-HOP voice only extension and only works with TG1 and TG2. WARNING only one radio in a network can perform this function.";
            }
            // Voice-only retransmit mode changed to Rebroadcast mode
            else if (this.TransType.SelectedIndex == 2)
            {
                SetTDMA_SlotEvents(false);
                TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.Rebroadcast;
                this.TDMAFrameControl.Value = REBROADCAST_TDMA_DEFAULT;
                RebroadcastMap.Value = REBROADCAST_MAP_DEFAULT;

                ActiveRebroadcastCheckbox.Checked = true;
                RebroadcastMap.UpdateRebroadcastSlots(TDMAFrameControl.Value, true);  // Uses TDMAFrameControl value to update slots

                this.SetTDMA_SlotEvents(true);
                textBoxRebroRetrans.Text = "This MODE supports a 1-HOP voice and data range extension. WARNING the max Retrans radios allowed in a network, is 4 when using 1 slot to be extended.";
            }
            else
            {
                SetTDMA_SlotEvents(false);
                TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.TdmaAll;
                TDMAFrameControl.Value = NONE_TDMA_DEFAULT;
                SetTDMA_SlotEvents(true);
                textBoxRebroRetrans.Text = string.Empty;
            }
            m_dataVoiceFeature.Properties.SlotFrameType = TDMAFrameControl.SlotFrameType;
            m_dataVoiceFeature.Properties.TDMAFrame = TDMAFrameControl.Value;
            m_dataVoiceFeature.Properties.RebroadcastMap = RebroadcastMap.Value;

            //Refresh the Setting menu to insert new slot settings or remove them
            if (m_dataVoiceFeature.Properties.TDMAFrame == TDMAFrameControl.Value)
            {
                myPropertyGrid1.RefreshProperties();
            }
            else
            {
                // If the setting is not acceptable (verification handles this in property of frame type) then we cancel the change
                TransType.SelectedIndexChanged -= new System.EventHandler(this.TransType_SelectedIndexChanged);
                SetTDMA_SlotEvents(false);
                switch (oldFrameType)
                {
                    case TDMAFrame.TDMAFrameType.VoiceOnly:
                        TransType.SelectedIndex = 1;
                        TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.VoiceOnly;
                        break;
                    case TDMAFrame.TDMAFrameType.Rebroadcast:
                        TransType.SelectedIndex = 2;
                        TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.Rebroadcast;
                        break;
                    default:
                        TransType.SelectedIndex = 0;
                        TDMAFrameControl.SlotFrameType = TDMAFrame.TDMAFrameType.TdmaAll;
                        break;
                }
                TransType.SelectedIndexChanged += new EventHandler(this.TransType_SelectedIndexChanged);
                this.TDMAFrameControl.Value = this.m_dataVoiceFeature.Properties.TDMAFrame;
                SetTDMA_SlotEvents(true);
            }
            
            UpdateDisplay();
            m_dataVoiceFeature.Properties.HasSlotFrameTypeChanged = false;
        }
        private void activeRebroadcastCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            RebroadcastMap.EnabledChanged += new EventHandler(RebroadcastSlotIndexChanged);

            m_dataVoiceFeature.Properties.ActiveRebroadcast = ActiveRebroadcastCheckbox.Checked;
            if (ActiveRebroadcastCheckbox.CheckState == CheckState.Checked)
            {
                RebroadcastMap.Enabled = true;
                RebroadcastMap.Value = m_dataVoiceFeature.Properties.RebroadcastMap;
                RebroadcastMap.UpdateRebroadcastSlots(m_dataVoiceFeature.Properties.TDMAFrame, false);
            }
            else
            {
                RebroadcastMap.Enabled = false;              
            }
            RebroadcastMap.EnabledChanged -= new EventHandler(RebroadcastSlotIndexChanged);
        }
        private void SaSchedulerRxCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_dataVoiceFeature.Properties.SASchedulerRX = SaSchedulerRxCheckBox.Checked;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
            this.OKButton = new System.Windows.Forms.Button();
            this.ServicesGroupBox = new System.Windows.Forms.GroupBox();
            this.SaSchedulerRxCheckBox = new System.Windows.Forms.CheckBox();
            this.ActiveRebroadcastCheckbox = new System.Windows.Forms.CheckBox();
            this.RebroadcastMap = new TorteMex.PPS.Plugin.TGW2.Core.TDMARebroadcast();
            this.TDMAFrameControl = new TorteMex.PPS.Plugin.TGW2.Core.TDMAFrame();
            this.RxPriorityVoiceCheckBox = new System.Windows.Forms.CheckBox();
            this.ChoicesBox = new System.Windows.Forms.GroupBox();
            this.TransType = new TorteMex.PPS.UI.Core.ComboBoxEx();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OtherNetsTable = new TorteMex.PPS.UI.Core.DataGridViewEx();
            this.NetworkColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeyColumn = new TorteMex.PPS.UI.Core.DataGridViewTextBoxExColumn();
            this.ServicesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RxPriorityVoiceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.myPropertyGrid1 = new TorteMex.PPS.Plugin.TGW2.Core.MyPropertyGrid();
            this.textBoxRebroRetrans = new System.Windows.Forms.TextBox();
            this.ServicesGroupBox.SuspendLayout();
            this.ChoicesBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OtherNetsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.myPropertyGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.CausesValidation = false;
            this.OKButton.Location = new System.Drawing.Point(568, 553);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // ServicesGroupBox
            // 
            this.ServicesGroupBox.Controls.Add(this.SaSchedulerRxCheckBox);
            this.ServicesGroupBox.Controls.Add(this.ActiveRebroadcastCheckbox);
            this.ServicesGroupBox.Controls.Add(this.RebroadcastMap);
            this.ServicesGroupBox.Controls.Add(this.TDMAFrameControl);
            this.ServicesGroupBox.Controls.Add(this.RxPriorityVoiceCheckBox);
            this.ServicesGroupBox.Location = new System.Drawing.Point(10, 160);
            this.ServicesGroupBox.Name = "ServicesGroupBox";
            this.ServicesGroupBox.Size = new System.Drawing.Size(633, 97);
            this.ServicesGroupBox.TabIndex = 2;
            this.ServicesGroupBox.TabStop = false;
            this.ServicesGroupBox.Text = "Services";
            // 
            // SaSchedulerRxCheckBox
            // 
            this.SaSchedulerRxCheckBox.AutoSize = true;
            this.SaSchedulerRxCheckBox.Location = new System.Drawing.Point(483, 41);
            this.SaSchedulerRxCheckBox.Name = "SaSchedulerRxCheckBox";
            this.SaSchedulerRxCheckBox.Size = new System.Drawing.Size(109, 17);
            this.SaSchedulerRxCheckBox.TabIndex = 4;
            this.SaSchedulerRxCheckBox.Text = "SA Scheduler RX";
            this.SaSchedulerRxCheckBox.UseVisualStyleBackColor = true;
            this.SaSchedulerRxCheckBox.CheckedChanged += new System.EventHandler(this.SaSchedulerRxCheckBox_CheckedChanged);
            // 
            // ActiveRebroadcastCheckbox
            // 
            this.ActiveRebroadcastCheckbox.AutoSize = true;
            this.ActiveRebroadcastCheckbox.Location = new System.Drawing.Point(483, 63);
            this.ActiveRebroadcastCheckbox.Name = "ActiveRebroadcastCheckbox";
            this.ActiveRebroadcastCheckbox.Size = new System.Drawing.Size(96, 17);
            this.ActiveRebroadcastCheckbox.TabIndex = 3;
            this.ActiveRebroadcastCheckbox.Text = "Active Retrans";
            this.ActiveRebroadcastCheckbox.UseVisualStyleBackColor = true;
            // 
            // RebroadcastMap
            // 
            this.RebroadcastMap.Location = new System.Drawing.Point(28, 49);
            this.RebroadcastMap.Name = "RebroadcastMap";
            this.RebroadcastMap.Size = new System.Drawing.Size(423, 32);
            this.RebroadcastMap.TabIndex = 2;
            // 
            // TDMAFrameControl
            // 
            this.TDMAFrameControl.Location = new System.Drawing.Point(29, 11);
            this.TDMAFrameControl.Name = "TDMAFrameControl";
            this.TDMAFrameControl.NetworkContainsLeaderRadios = false;
            this.TDMAFrameControl.NumberPTTs = 0;
            this.TDMAFrameControl.RebroadcastType = TorteMex.PPS.Plugin.TGW2.Core.TDMAFrame.Rebroadcast.Voice;
            this.TDMAFrameControl.Size = new System.Drawing.Size(419, 42);
            this.TDMAFrameControl.SlotFrameType = TorteMex.PPS.Plugin.TGW2.Core.TDMAFrame.TDMAFrameType.TdmaAll;
            this.TDMAFrameControl.TabIndex = 1;
            // 
            // RxPriorityVoiceCheckBox
            // 
            this.RxPriorityVoiceCheckBox.AutoSize = true;
            this.RxPriorityVoiceCheckBox.Location = new System.Drawing.Point(483, 19);
            this.RxPriorityVoiceCheckBox.Name = "RxPriorityVoiceCheckBox";
            this.RxPriorityVoiceCheckBox.Size = new System.Drawing.Size(105, 17);
            this.RxPriorityVoiceCheckBox.TabIndex = 0;
            this.RxPriorityVoiceCheckBox.Text = "RX Priority Voice";
            this.RxPriorityVoiceCheckBox.UseVisualStyleBackColor = true;
            this.RxPriorityVoiceCheckBox.CheckedChanged += new System.EventHandler(this.RxPriorityVoiceCheckBox_CheckedChanged);
            // 
            // ChoicesBox
            // 
            this.ChoicesBox.Controls.Add(this.TransType);
            this.ChoicesBox.Location = new System.Drawing.Point(493, 11);
            this.ChoicesBox.Name = "ChoicesBox";
            this.ChoicesBox.Size = new System.Drawing.Size(150, 44);
            this.ChoicesBox.TabIndex = 8;
            this.ChoicesBox.TabStop = false;
            this.ChoicesBox.Text = "Rebro / Retrans";
            // 
            // TransType
            // 
            this.TransType.AutoSizeDropDown = true;
            this.TransType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.TransType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TransType.FormattingEnabled = true;
            this.TransType.ImageList = null;
            this.TransType.Location = new System.Drawing.Point(4, 19);
            this.TransType.Name = "TransType";
            this.TransType.ShowTooltipAlways = false;
            this.TransType.ShowTooltipForLongText = true;
            this.TransType.Size = new System.Drawing.Size(144, 21);
            this.TransType.TabIndex = 6;
            // 
            // CancelBtn
            // 
            this.CancelBtn.CausesValidation = false;
            this.CancelBtn.Location = new System.Drawing.Point(487, 553);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 9;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // OtherNetsTable
            // 
            this.OtherNetsTable.AllowUserToAddRows = false;
            this.OtherNetsTable.AllowUserToDeleteRows = false;
            this.OtherNetsTable.AllowUserToResizeRows = false;
            this.OtherNetsTable.BackgroundColor = System.Drawing.SystemColors.Control;
            this.OtherNetsTable.ClearSelectionWhenBackgroundClicked = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.OtherNetsTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.OtherNetsTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.OtherNetsTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.NetworkColumn,
            this.KeyColumn,
            this.ServicesColumn,
            this.RxPriorityVoiceColumn});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.OtherNetsTable.DefaultCellStyle = dataGridViewCellStyle2;
            this.OtherNetsTable.DisableLastChecked = false;
            this.OtherNetsTable.EnterKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExEnterBehavior.Normal;
            this.OtherNetsTable.FirstEditColumnIndex = 0;
            this.OtherNetsTable.LastEditColumnIndex = 2;
            this.OtherNetsTable.Location = new System.Drawing.Point(10, 11);
            this.OtherNetsTable.MultiSelect = false;
            this.OtherNetsTable.Name = "OtherNetsTable";
            this.OtherNetsTable.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.OtherNetsTable.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.OtherNetsTable.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.OtherNetsTable.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.OtherNetsTable.RowTemplate.Height = 20;
            this.OtherNetsTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.OtherNetsTable.Size = new System.Drawing.Size(477, 133);
            this.OtherNetsTable.TabIndex = 4;
            this.OtherNetsTable.TabKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExTabBehavior.UseStandardTabProperty;
            // 
            // NetworkColumn
            // 
            this.NetworkColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.NetworkColumn.DefaultCellStyle = dataGridViewCellStyle5;
            this.NetworkColumn.HeaderText = "Other Networks with Same Primary Frequency";
            this.NetworkColumn.Name = "NetworkColumn";
            this.NetworkColumn.ReadOnly = true;
            // 
            // KeyColumn
            // 
            this.KeyColumn.AllowCopyToClipboard = true;
            this.KeyColumn.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.KeyColumn.CommitValueOnEnterKeyPress = true;
            this.KeyColumn.DecimalOptions.AllowLeadingZeros = false;
            this.KeyColumn.DecimalOptions.AllowTrailingZeros = false;
            this.KeyColumn.DecimalOptions.Max = 100D;
            this.KeyColumn.DecimalOptions.Min = 0D;
            this.KeyColumn.DecimalOptions.MultipleOf = 0D;
            this.KeyColumn.DecimalOptions.Precision = 2;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.KeyColumn.DefaultCellStyle = dataGridViewCellStyle6;
            this.KeyColumn.HeaderText = "Key in Use";
            this.KeyColumn.IntegerOptions.AllowLeadingZeros = false;
            this.KeyColumn.IntegerOptions.Max = 100;
            this.KeyColumn.IntegerOptions.Min = 0;
            this.KeyColumn.Name = "KeyColumn";
            this.KeyColumn.ReadOnly = true;
            this.KeyColumn.ShowToolTipOnError = true;
            this.KeyColumn.StringOptions.AllowAllCharacters = true;
            this.KeyColumn.StringOptions.AllowDigits = true;
            this.KeyColumn.StringOptions.AllowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            this.KeyColumn.StringOptions.AllowLetters = true;
            this.KeyColumn.StringOptions.AllowSpaces = true;
            this.KeyColumn.StringOptions.CultureAware = false;
            this.KeyColumn.StringOptions.MaxLength = 32767;
            this.KeyColumn.StringOptions.MinLength = 0;
            this.KeyColumn.Type = TorteMex.PPS.UI.Core.TextBoxExType.String;
            this.KeyColumn.UnsignedIntegerOptions.AllowLeadingZeros = false;
            this.KeyColumn.UnsignedIntegerOptions.Max = ((uint)(100u));
            this.KeyColumn.UnsignedIntegerOptions.Min = ((uint)(0u));
            this.KeyColumn.ValidateInput = true;
            this.KeyColumn.Width = 70;
            // 
            // ServicesColumn
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ServicesColumn.DefaultCellStyle = dataGridViewCellStyle7;
            this.ServicesColumn.HeaderText = "Services";
            this.ServicesColumn.Name = "ServicesColumn";
            this.ServicesColumn.ReadOnly = true;
            this.ServicesColumn.Width = 110;
            // 
            // RxPriorityVoiceColumn
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.RxPriorityVoiceColumn.DefaultCellStyle = dataGridViewCellStyle8;
            this.RxPriorityVoiceColumn.HeaderText = "RX Priority Voice";
            this.RxPriorityVoiceColumn.Name = "RxPriorityVoiceColumn";
            this.RxPriorityVoiceColumn.ReadOnly = true;
            this.RxPriorityVoiceColumn.Width = 111;
            // 
            // myPropertyGrid1
            // 
            this.myPropertyGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.myPropertyGrid1.CommentsHeight = 90;
            this.myPropertyGrid1.CommentsVisibility = true;
            this.myPropertyGrid1.Location = new System.Drawing.Point(10, 272);
            this.myPropertyGrid1.Name = "myPropertyGrid1";
            this.myPropertyGrid1.NeedsControlKeyForHyperlinks = true;
            this.myPropertyGrid1.PropertyLabelBackColor = System.Drawing.SystemColors.Window;
            this.myPropertyGrid1.PropertyValueBackColor = System.Drawing.SystemColors.Window;
            this.myPropertyGrid1.Size = new System.Drawing.Size(629, 262);
            this.myPropertyGrid1.TabIndex = 3;
            this.myPropertyGrid1.Text = "myPropertyGrid1";
            // 
            // textBoxRebroRetrans
            // 
            this.textBoxRebroRetrans.Location = new System.Drawing.Point(10, 541);
            this.textBoxRebroRetrans.Multiline = true;
            this.textBoxRebroRetrans.Name = "textBoxRebroRetrans";
            this.textBoxRebroRetrans.ReadOnly = true;
            this.textBoxRebroRetrans.Size = new System.Drawing.Size(471, 32);
            this.textBoxRebroRetrans.TabIndex = 10;
            this.textBoxRebroRetrans.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // DataVoiceForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(653, 581);
            this.ControlBox = false;
            this.Controls.Add(this.textBoxRebroRetrans);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.ChoicesBox);
            this.Controls.Add(this.OtherNetsTable);
            this.Controls.Add(this.myPropertyGrid1);
            this.Controls.Add(this.ServicesGroupBox);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DataVoiceForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Data/Voice (Slots)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataVoiceForm_FormClosing);
            this.ServicesGroupBox.ResumeLayout(false);
            this.ServicesGroupBox.PerformLayout();
            this.ChoicesBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.OtherNetsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.myPropertyGrid1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
