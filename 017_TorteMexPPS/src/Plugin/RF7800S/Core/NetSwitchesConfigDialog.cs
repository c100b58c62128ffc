/*
 * Lets the user edit, for each numbered net switch slot from 1 to NetSwitches.MAX_NET_SWITCHES,
 * which containing network the radio uses and that switch's covert, VOX group, aux audio and PTT
 * settings, in a grid with one row per slot. The constructor builds a NetSwitches from the one
 * passed in. Every user edit goes through NetSwitchesGrid_CellValueChanged to a per-column handler
 * that writes into that object. Afterwards UpdateSingleRow rebuilds that row's choices and values
 * from the object, or InitializeDisplayData rebuilds every row. The shared m_updating flag marks
 * changes made by code, so the change and button handlers ignore them. Leader radios, recognized
 * by a friendly-name suffix, get two PTT columns plus aux audio columns instead of five PTT
 * columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.UI.Core;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Dialog for user to configure net switches
    /// </summary>
    public class NetSwitchesConfigDialog : Form
    {
        #region Constants

        /// <summary>
        /// Joins a cell's value to the exception message in the error text that
        /// NetSwitchesGrid_DataError shows.
        /// </summary>
        private const string COLON_SPACE = ": ";
        /// <summary>
        /// A parent whose FriendlyName ends with this suffix counts as a leader radio. That changes
        /// which columns are visible and how many PTTs each switch carries.
        /// </summary>
        private const string LEADER_RADIO_SUFFIX = "-LR";
        /// <summary>
        /// Separator between the function and the talk group in GMR PTT entries. Entries are split
        /// on this exact text to parse them back into their two parts.
        /// </summary>
        private const string DELIMITER = " over ";
        /// <summary>
        /// Builds GMR PTT entries as function text, separator, talk group text. It must stay in
        /// step with DELIMITER: if a split does not give exactly two parts, the entry is not
        /// written back to the setting.
        /// </summary>
        private const string DELIMITER_FORMAT = "{0} over {1}";

        #endregion

        #region Fields

        /// <summary>
        /// The settings this dialog edits. Every handler reads and writes switches here by their
        /// 1-based switch number.
        /// </summary>
        private NetSwitches m_netSwitches;
        /// <summary>
        /// True while code is changing the grid. CellValueChanged, the Up/Down handlers,
        /// SetButtonStates and UpdateSingleRow do nothing while it is set. This stops a row rebuild
        /// from re-entering the handlers that its own cell changes raise.
        /// </summary>
        private bool m_updating;
        /// <summary>
        /// Networks the user agreed to leave. They are left out of every network drop-down built
        /// afterwards.
        /// </summary>
        private List<INetwork> m_netsToRemoveFrom = new List<INetwork>();
        /// <summary>
        /// Set once in the constructor from the parent's friendly name, and read through IsLeader.
        /// </summary>
        private bool isLeader = false;

        #endregion

        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="netSwitches">
        /// Reference to the object containing the NetSwitch information
        /// </param>
        public NetSwitchesConfigDialog( NetSwitches netSwitches )
        {
            // InitializeComponent adds the columns and wires the grid events. Events raised during
            // that work would otherwise reach handlers before m_netSwitches is assigned.
            m_updating = true; // set flag to stop management while UI is building up
            InitializeComponent();
            m_updating = false;
            // The parent's Name is inserted into the NetConfigTitle resource format.
            Text = string.Format( CoreResource.NetConfigTitle, netSwitches.Parent.Name );

            // From here on the dialog reads and writes only this new NetSwitches, never the
            // argument it was built from.
            m_netSwitches = new NetSwitches( netSwitches.Parent, netSwitches );
            if( m_netSwitches != null )
            {
                // Must be set before InitializeDisplayData, which picks the visible columns and
                // each row's PTT count from IsLeader.
                isLeader = m_netSwitches.Parent.FriendlyName.EndsWith(LEADER_RADIO_SUFFIX);
            }
            InitializeDisplayData();
            // Runs after the rows exist, so Up/Down reflect whatever cell the grid selected while
            // it was filled.
            SetButtonStates();
        }

        #endregion

        #region Properties
        private bool IsLeader
        {
            get { return isLeader;}
        }
        /// <summary>
        /// List of networks that must have references to the radio removed
        /// </summary>
        public List<INetwork> NetsToRemoveFrom
        {
            // Filled by HandleCellValueChangedInNetworkNameColumn when the user confirms leaving a
            // network that no other switch still uses. Nothing in this dialog removes entries
            // again.
            get { return m_netsToRemoveFrom; }
        }

        /// <summary>
        /// NetSwitches configuration after OK button is clicked
        /// </summary>
        public NetSwitches NetSwiches
        {
            // The object all edits were written into as they happened, so it already holds every
            // change when the dialog closes.
            get { return m_netSwitches; }
        }
        #endregion

        #region Update UI
        /// <summary>
        /// Update a row independer of the rest of the grid
        /// </summary>
        /// <param name="index"></param>
        private void UpdateSingleRow( int index )
        {
            // if we are building the grid or deleting rows stop updating the UI
            if( !m_updating )
            {
                // set the boolean flag to true and start the updates
                m_updating = true;

                // Switch numbers start at 1 and rows at 0, so switch n lives in row n-1. For
                // example, UpdateSingleRow(3) rebuilds row index 2.
                DataGridViewRow row = NetSwitchesGrid.Rows[index - 1];
                row.ErrorText = string.Empty;

                // clear current values in the cells
                foreach( DataGridViewCell cell in row.Cells )
                {
                    // Error text set by NetSwitchesGrid_DataError is cleared each time the row is
                    // rebuilt.
                    cell.ErrorText = string.Empty;
                }

                // get the switch for this index if it exists
                NetSwitchSetting netSwitch = m_netSwitches.GetNetSwitch( index );

                // net switch # column
                row.Cells[SwitchNumberColumn.Index].Value = index;

                // update network name (cell is going to be an combobox )
                DataGridViewComboBoxCell cb = row.Cells[NetworkNameColumn.Index] as DataGridViewComboBoxCell;

                // The network list is rebuilt from scratch each time. Its first entry is always
                // the not-assigned text, which the unassigned branch below selects as Items[0].
                cb.Value = null;
                cb.Items.Clear();
                cb.Items.Add( CoreResource.NOT_ASSIGNED );

                foreach( INetwork net in m_netSwitches.Parent.ContainingNetworks )
                {
                    // A network is offered only if its preset is an IAbstractWaveform2 with
                    // RequiresPreset set and it is not queued in m_netsToRemoveFrom. After a full
                    // rebuild, a network the user left therefore disappears from every row.
                    IAbstractWaveform2 wf = net.Preset as IAbstractWaveform2;

                    if( (wf != null) && wf.RequiresPreset
                        && !m_netsToRemoveFrom.Contains( net ) )
                    {
                        cb.Items.Add( net.Name );
                    }
                }

                // An assigned slot gets its full set of choices. The else branch blanks and
                // disables every cell except the network drop-down.
                if( netSwitch != null )
                {
                    // The PTT count is reset on every rebuild to match the visible PTT columns. A
                    // leader gets two (PTT1, PTT2); any other radio gets five (PTT1, PTT2, OK
                    // Button, Ext PTT1, Ext PTT2).
                    if (IsLeader)
                    {
                        netSwitch.NumberPTTs = 2;
                    }
                    else
                    {
                        netSwitch.NumberPTTs = 5;
                    }
                    
                    // Setting values while m_updating is true still raises CellValueChanged, but
                    // its handler returns at once.
                    cb.Value = netSwitch.NetName;
                    row.Cells[CovertColumn.Index].Value = netSwitch.Covert;
                    // The Covert box is editable for every assigned switch.
                    EnableCell(row.Cells[CovertColumn.Index]);

                    string framesAssigned = string.Empty;
                    string rxPriorityVoice = string.Empty;
                    // GMR here means the network preset is an ITGW2Waveform. Only such presets
                    // give talk-group choices, the GPS function and the frame-based VOX groups.
                    bool isGMR = (netSwitch.Network.Preset is ITGW2Waveform);
                    bool talk1Found = false;
                    bool talk2Found = false;
                    bool talk3Found = false;
                    bool talk4Found = false;
                    bool talk5Found = false;
                    bool talk6Found = false;
                    bool priorityVoice = false;

                    // vox group values
                    {
                        DataGridViewComboBoxCell cell = row.Cells[VOXGroupColumn.Index] as DataGridViewComboBoxCell;
                        cell.Value = null;
                        // VOX choices are rebuilt for each row because they depend on the frames
                        // this row's network preset assigns.
                        cell.Items.Clear();
                        
                        // VOX aux audio follows the setting for any assigned switch; its column is
                        // visible only for a leader.
                        row.Cells[VoxAuxAudioPttColumn.Index].Value = netSwitch.VoxAuxAudioPTT;
                        EnableCell(row.Cells[VoxAuxAudioPttColumn.Index]);

                        // Aux audio PTT cells start disabled. They are enabled further down only
                        // for a leader with override on.
                        DisableCell(row.Cells[AuxAudioPTT1Column.Index]);
                        DisableCell(row.Cells[AuxAudioPTT2Column.Index]);

                        if (isGMR)
                        {
                            // Each digit found anywhere in the TDMAFrame text marks that talk
                            // group as present. For example, text containing 1 and 3 on a
                            // non-leader sets only talk1Found and talk3Found. A leader checks only
                            // frames 1 and 2, so Talk3 to Talk6 are never offered to it.
                            framesAssigned = netSwitch.Network.Preset.GetPropertyValue("TDMAFrame");
                            if (!string.IsNullOrEmpty(framesAssigned))
                            {
                                talk1Found = framesAssigned.Contains("1");
                                talk2Found = framesAssigned.Contains("2");
                                if (!IsLeader)
                                {
                                    talk3Found = framesAssigned.Contains("3");
                                    talk4Found = framesAssigned.Contains("4");
                                    talk5Found = framesAssigned.Contains("5");
                                    talk6Found = framesAssigned.Contains("6");
                                }
                            }
                            rxPriorityVoice = netSwitch.Network.Preset.GetPropertyValue("RxPriorityVoice");
                            // Priority voice counts only when the preset's RxPriorityVoice
                            // property is exactly "Enabled".
                            priorityVoice = (rxPriorityVoice == "Enabled");
                        }

                        Boolean includeVOXGroupValue = true;
                        List<NetSwitchSetting.VOXGroupEnum> voxGroupValuesEnum =
                                new List<NetSwitchSetting.VOXGroupEnum>(Enum.GetValues(typeof(NetSwitchSetting.VOXGroupEnum)) as NetSwitchSetting.VOXGroupEnum[]);
                        // Each VOX group value is offered unless a rule below rejects it. Talk1 is
                        // dropped only for a GMR preset without frame 1, so non-GMR networks keep
                        // it. Talk2 to Talk6 and PriorityVoice need a GMR preset with that frame
                        // or with priority voice. Any other enum value is always kept.
                        foreach (NetSwitchSetting.VOXGroupEnum voxgroup in voxGroupValuesEnum)
                        {
                            includeVOXGroupValue = true;
                            if (voxgroup == NetSwitchSetting.VOXGroupEnum.Talk1)
                            {
                                if (isGMR && !talk1Found)
                                {
                                    includeVOXGroupValue = false;
                                }
                            }
                            else if (voxgroup == NetSwitchSetting.VOXGroupEnum.Talk2)
                            {
                                if (!talk2Found || !isGMR)
                                {
                                    includeVOXGroupValue = false;
                                }
                            }
                            else if (voxgroup == NetSwitchSetting.VOXGroupEnum.Talk3)
                            {
                                if (!talk3Found || !isGMR)
                                {
                                    includeVOXGroupValue = false;
                                }
                            }
                            else if (voxgroup == NetSwitchSetting.VOXGroupEnum.Talk4)
                            {
                                if (!talk4Found || !isGMR)
                                {
                                    includeVOXGroupValue = false;
                                }
                            }
                            else if (voxgroup == NetSwitchSetting.VOXGroupEnum.Talk5)
                            {
                                if (!talk5Found || !isGMR)
                                {
                                    includeVOXGroupValue = false;
                                }
                            }
                            else if (voxgroup == NetSwitchSetting.VOXGroupEnum.Talk6)
                            {
                                if (!talk6Found || !isGMR)
                                {
                                    includeVOXGroupValue = false;
                                }
                            }
                            else if (voxgroup == NetSwitchSetting.VOXGroupEnum.PriorityVoice)
                            {
                                if (!priorityVoice || !isGMR)
                                {
                                    includeVOXGroupValue = false;
                                }
                            }
                            if (includeVOXGroupValue)
                            {
                                cell.Items.Add(NetSwitchSetting.VOXGroupToString(voxgroup));
                            }
                        }
                        // If the stored VOX group is no longer offered, the first remaining item
                        // is shown instead. A warning then names the old value, the replacement
                        // and the switch number.
                        if (cell.Items.Count > 0)
                        {
                            String previousValue = NetSwitchSetting.VOXGroupToString(netSwitch.VOXGroup); 
                            if (cell.Items.Contains(previousValue))
                            {
                                cell.Value = NetSwitchSetting.VOXGroupToString(netSwitch.VOXGroup);
                            }
                            else
                            {
                                // Items[0] is the first value, in enum order, that survived the
                                // filtering above.
                                cell.Value = cell.Items[0];
                                String mesg = String.Format(CoreResource.ChangedVoxGroupValue, previousValue, cell.Items[0], index);
                                m_netSwitches.Parent.PlatformServices.UserNotificationService.AddNotification(m_netSwitches.Parent, mesg, UserNotificationMessageType.Warning);
                            }
                            EnableCell(cell);                            
                        }
                    }

                    // Override is editable for every assigned switch; it decides below whether the
                    // PTT cells are editable.
                    row.Cells[OverridePTTColumn.Index].Value = netSwitch.OverridePTT;
                    EnableCell(row.Cells[OverridePTTColumn.Index]);

                    // clear out the items in the PTT columns
                    for( int columnIndex = PTT1Column.Index; columnIndex <= PTT5Column.Index; columnIndex++ )
                    {
                        // The range PTT1 to PTT5 also covers the two aux audio checkbox columns
                        // placed after PTT1 and PTT2. The as-cast gives null for those, so they
                        // are skipped.
                        DataGridViewComboBoxCell cell = row.Cells[columnIndex] as DataGridViewComboBoxCell;
                        if (cell == null)
                        {
                            continue;
                        }
                        cell.Value = null;
                        cell.Items.Clear();
                        // Every PTT drop-down starts with the None entry, so Items[0] is None
                        // whenever a stored value has to be replaced.
                        string pttSetting = PTTSetting.FunctionToString(PTTSetting.FunctionEnum.None);
                        cell.Items.Add(pttSetting);
                    }

                    // setup the possible ptt values based on the selected network
                    bool includeFunction = true;
                    bool includeTG = true;
                    // Functions other than None are offered by these rules: tones only while
                    // Covert is set, GPS only on a GMR preset, and anything else always. None is
                    // skipped because it was already added as the first item.
                    foreach( PTTSetting.FunctionEnum func in Enum.GetValues( typeof( PTTSetting.FunctionEnum ) ) )
                    {
                        includeFunction = true;

                        switch( func )
                        {
                            case PTTSetting.FunctionEnum.None:
                                includeFunction = false;
                                break;
                            case PTTSetting.FunctionEnum.Tone400:
                            case PTTSetting.FunctionEnum.Tone1250:
                                // Because tone entries follow the row's Covert flag, ticking or
                                // clearing Covert changes the PTT choices at the row's next
                                // rebuild.
                                includeFunction = netSwitch.Covert;
                                break;
                            case PTTSetting.FunctionEnum.GPS:
                                includeFunction = isGMR;
                                break;
                        }

                        if( includeFunction )
                        {
                            // A GMR preset offers each allowed function once per talk group found,
                            // as "function over talk group". For example, two functions with talk
                            // groups 1 and 3 give four entries after None. A non-GMR preset offers
                            // the bare function text instead.
                            if( isGMR )
                            {
                                foreach( PTTSetting.TalkGroupEnum tg in Enum.GetValues( typeof( PTTSetting.TalkGroupEnum ) ) )
                                {
                                    includeTG = true;
                                    switch( tg )
                                    {
                                        case PTTSetting.TalkGroupEnum.None:
                                            includeTG = false;
                                            break;
                                        case PTTSetting.TalkGroupEnum.Talk1:
                                            includeTG = talk1Found;
                                            break;
                                        case PTTSetting.TalkGroupEnum.Talk2:
                                            includeTG = talk2Found;
                                            break;
                                        case PTTSetting.TalkGroupEnum.Talk3:
                                            includeTG = talk3Found;
                                            break;
                                        case PTTSetting.TalkGroupEnum.Talk4:
                                            includeTG = talk4Found;
                                            break;
                                        case PTTSetting.TalkGroupEnum.Talk5:
                                            includeTG = talk5Found;
                                            break;
                                        case PTTSetting.TalkGroupEnum.Talk6:
                                            includeTG = talk6Found;
                                            break;
                                        case PTTSetting.TalkGroupEnum.PriorityVoice:
                                            includeTG = priorityVoice;
                                            break;
                                    }
                                    if (includeTG)
                                    {
                                        string value = string.Format(DELIMITER_FORMAT, PTTSetting.FunctionToString(func) , PTTSetting.TalkGroupToString(tg));

                                        // PTT1 and PTT2 get choices on every radio. PTT3 to PTT5,
                                        // which are hidden for a leader, get choices only on a
                                        // non-leader.
                                        for (int columnIndex = PTT1Column.Index; columnIndex <= PTT2Column.Index; columnIndex++)
                                        {
                                            DataGridViewComboBoxCell cell = row.Cells[columnIndex] as DataGridViewComboBoxCell;
                                            if (cell != null)
                                            {
                                                cell.Items.Add(value);
                                            }
                                        }
                                        if (!IsLeader)
                                        {
                                            for (int columnIndex = PTT3Column.Index; columnIndex <= PTT5Column.Index; columnIndex++)
                                            {
                                                DataGridViewComboBoxCell cell = row.Cells[columnIndex] as DataGridViewComboBoxCell;
                                                if (cell != null)
                                                {
                                                    cell.Items.Add(value);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int columnIndex = PTT1Column.Index; columnIndex <= PTT2Column.Index; columnIndex++)
                                {
                                    DataGridViewComboBoxCell cell = row.Cells[columnIndex] as DataGridViewComboBoxCell;
                                    if (cell != null)
                                    {
                                        cell.Items.Add(PTTSetting.FunctionToString(func));
                                    }
                                }
                                if (!IsLeader)
                                {
                                    for (int columnIndex = PTT3Column.Index; columnIndex <= PTT5Column.Index; columnIndex++)
                                    {
                                        DataGridViewComboBoxCell cell = row.Cells[columnIndex] as DataGridViewComboBoxCell;
                                        if (cell != null)
                                        {
                                            cell.Items.Add(PTTSetting.FunctionToString(func));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    for( int pttNum = 0; pttNum < netSwitch.NumberPTTs; pttNum++ )
                    {
                        // Converts a PTT number to its grid column by skipping the aux audio
                        // columns: 0 gives PTT1, 1 gives PTT1+2 (PTT2), 2 gives PTT1+4 (OK
                        // Button), 3 gives PTT1+5 and 4 gives PTT1+6.
                        // HandleCellValueChangedInPttColumn and
                        // HandleCellValueChangedInCovertColumn use the same mapping, so all three
                        // must change together.
                        int columnIndex = pttNum + PTT1Column.Index;
                        if (pttNum > 0)
                        {
                            columnIndex++;
                        }
                        if (pttNum > 1)
                        {
                            columnIndex++;
                        }
                        string value = string.Empty;
                        string previous = string.Empty;
                        // previous is the button's label for the warning text: PTT1, PTT2, OK
                        // Button, then Ext PTT1 and Ext PTT2, matching the column headers.
                        if (pttNum < 2)
                        {
                            previous = "PTT" + (pttNum + 1);
                        }
                        else if (pttNum == 2)
                        {
                            previous = "OK Button";
                        }
                        else if (pttNum > 2)
                        {
                            previous = "Ext PTT" + (pttNum - 2);
                        }
                        // With override on, the shown value comes from the stored PTT setting and
                        // the cell is editable. A None talk group is shown as the talk group's
                        // None text.
                        if( netSwitch.OverridePTT )
                        {
                            if( netSwitch[pttNum].TalkGroup == PTTSetting.TalkGroupEnum.None )
                            {
                                value = PTTSetting.TalkGroupToString( netSwitch[pttNum].TalkGroup );
                            }
                            else
                            {
                                if( isGMR )
                                {
                                    value = string.Format( DELIMITER_FORMAT, PTTSetting.FunctionToString( netSwitch[pttNum].Function ), PTTSetting.TalkGroupToString( netSwitch[pttNum].TalkGroup ) );
                                }
                                else
                                {
                                    value = string.Format( PTTSetting.FunctionToString( netSwitch[pttNum].Function ) );
                                }
                            }

                            EnableCell( row.Cells[columnIndex] );
                        }
                        else
                        {
                            // Without override, the value comes from the network preset property
                            // "PTT1".."PTT5" (pttNum+1), None where the preset has no such property
                            // (Fixed Frequency/LOS), and the cell is read-only.
                            StringBuilder prop = new StringBuilder();
                            prop.Append( "PTT" );
                            prop.Append( pttNum + 1 );
                            string pttProperty = prop.ToString();
                            value = netSwitch.Network.Preset.GetPropertyValue( pttProperty ) ?? PTTSetting.FunctionToString( PTTSetting.FunctionEnum.None );
                            DisableCell( row.Cells[columnIndex] );
                        }
                        DataGridViewComboBoxCell pttCell = row.Cells[columnIndex] as DataGridViewComboBoxCell;
                        // A value missing from this row's choices, such as a tone entry while
                        // Covert is off or a talk group whose frame is gone, is replaced by
                        // Items[0], which is None. A warning then names the button, the old value,
                        // the new value and the switch number.
                        if( (pttCell != null) && (pttCell.Items.Count > 0) )
                        {
                            if (pttCell.Items.Contains(value))
                            {
                                pttCell.Value = value;
                            }
                            else
                            {
                                pttCell.Value = pttCell.Items[0];
                                String mesg = String.Format(CoreResource.ChangedPttValue, previous, value, pttCell.Items[0], index);
                                m_netSwitches.Parent.PlatformServices.UserNotificationService.AddNotification(m_netSwitches.Parent, mesg, UserNotificationMessageType.Warning);
                            }
                            // Parses value back into the setting. Only a two-part "function over
                            // talk group" text is written back, so non-GMR and None values leave
                            // the setting as it was.
                            string[] split = value.Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
                            if( split.Length == 2 )
                            {
                                netSwitch[pttNum].TalkGroup = PTTSetting.StringToTalkGroup( split[1] );
                                netSwitch[pttNum].Function = PTTSetting.StringToFunction( split[0] );
                            }
                        }
                    }

                    // only enable in the case where the aux audio ptts are enabled
                    if( IsLeader && netSwitch.OverridePTT )
                    {
                        EnableCell( row.Cells[AuxAudioPTT1Column.Index] );
                        EnableCell( row.Cells[AuxAudioPTT2Column.Index] );
                    }
                    else
                    {
                        netSwitch[0].AuxAudioPTT = false;
                        netSwitch[1].AuxAudioPTT = false;
                        DisableCell( row.Cells[AuxAudioPTT1Column.Index] );
                        DisableCell( row.Cells[AuxAudioPTT2Column.Index] );
                    }

                    // The checkbox values are written after the flags may have been cleared, so
                    // the grid matches the setting.
                    row.Cells[AuxAudioPTT1Column.Index].Value = netSwitch[0].AuxAudioPTT;
                    row.Cells[AuxAudioPTT2Column.Index].Value = netSwitch[1].AuxAudioPTT;
                }
                else
                {
                    // row is not assigned
                    cb.Value = cb.Items[0];
                    // The not-assigned row shows Items[0], the not-assigned text. All its other
                    // cells are emptied and made read-only, leaving only the network drop-down
                    // editable.
                    row.Cells[CovertColumn.Index].Value = false;

                    // clear out VOX
                    DataGridViewComboBoxCell voxComboBox = row.Cells[VOXGroupColumn.Index] as DataGridViewComboBoxCell;
                    voxComboBox.Value = null;
                    voxComboBox.Items.Clear();
                    row.Cells[VoxAuxAudioPttColumn.Index].Value = false;
                    row.Cells[AuxAudioPTT1Column.Index].Value = false;
                    row.Cells[AuxAudioPTT2Column.Index].Value = false;

                    // clear out OverridePTT and disable
                    row.Cells[OverridePTTColumn.Index].Value = false;
                    // clear out the items in the PTT columns
                    for( int columnIndex = PTT1Column.Index; columnIndex <= PTT5Column.Index; columnIndex++ )
                    {
                        DataGridViewComboBoxCell comboBox = row.Cells[columnIndex] as DataGridViewComboBoxCell;
                        if( comboBox != null )
                        {
                            comboBox.Value = null;
                            comboBox.Items.Clear();
                            DisableCell( row.Cells[columnIndex] );
                        }
                    }

                    // disable the rest
                    DisableCell( row.Cells[CovertColumn.Index] );
                    // Read-only here is what lets the column handlers assume a switch exists for
                    // the row.
                    DisableCell( row.Cells[VOXGroupColumn.Index] );
                    DisableCell( row.Cells[VoxAuxAudioPttColumn.Index] );
                    DisableCell( row.Cells[AuxAudioPTT1Column.Index] );
                    DisableCell( row.Cells[AuxAudioPTT2Column.Index] );
                    DisableCell( row.Cells[OverridePTTColumn.Index] );
                }

                // Cleared only at the end, so that every value set above was ignored by
                // CellValueChanged.
                m_updating = false;
            }
        }

        /// <summary>
        /// Set up the initial data for the dialog
        /// </summary>
        private void InitializeDisplayData()
        {
            // show the aux audio columns for nets w/ leaders
            if( IsLeader )
            {
                // A leader shows the VOX aux audio column and both aux audio PTT columns, and
                // hides the OK Button and both external PTT columns. The else branch only hides
                // the aux audio columns, so PTT3 to PTT5 keep the visibility they already have.
                VoxAuxAudioPttColumn.Visible = true;
                AuxAudioPTT1Column.Visible = true;
                AuxAudioPTT2Column.Visible = true;
                PTT3Column.Visible = false;
                PTT4Column.Visible = false;
                PTT5Column.Visible = false;
            }
            else
            {
                VoxAuxAudioPttColumn.Visible = false;
                AuxAudioPTT1Column.Visible = false;
                AuxAudioPTT2Column.Visible = false;
            }

            // Rows are rebuilt from scratch, one per switch number from 1 up to
            // NetSwitches.MAX_NET_SWITCHES, and each is filled from m_netSwitches. This also runs
            // after the user leaves a network, so that network vanishes from every row's choices.
            NetSwitchesGrid.Rows.Clear();               // clear the rows first
            for( int index = 1; index <= NetSwitches.MAX_NET_SWITCHES; index++ )
            {
                NetSwitchesGrid.Rows.Add();             // add the row
                UpdateSingleRow( index );               // update the values for that row
            }
        }
        /// <summary>
        /// Disable the cell by setting the cell to readonly and changing the background color
        /// </summary>
        /// <param name="cell"></param>
        protected void DisableCell( DataGridViewCell cell )
        {
            // A cell is marked unavailable by making it read-only and giving it the Control
            // background colour. EnableCell reverses both.
            cell.ReadOnly = true;
            cell.Style.BackColor = SystemColors.Control;
        }
        /// <summary>
        /// Enable cell by setting the cell to readonly = false and changing the background color
        /// </summary>
        /// <param name="cell"></param>
        protected void EnableCell( DataGridViewCell cell )
        {
            cell.ReadOnly = false;
            cell.Style.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Set up button states for Up and Down
        /// </summary>
        protected void SetButtonStates()
        {
            // Skipped while the grid is being rebuilt. Otherwise Up is enabled when the current
            // row is below the first, and Down when it is above the last. For example, with 10
            // rows, row 0 enables only Down and row 9 only Up.
            if( !m_updating )
            {
                if( NetSwitchesGrid.SelectedCells.Count > 0 )
                {
                    if( (NetSwitchesGrid.CurrentCell.RowIndex > 0) && (NetSwitchesGrid.CurrentCell.RowIndex < NetSwitchesGrid.RowCount) )
                    {
                        UpButton.Enabled = true;
                    }
                    else
                    {
                        UpButton.Enabled = false;
                    }

                    if( (NetSwitchesGrid.CurrentCell.RowIndex >= 0) && (NetSwitchesGrid.CurrentCell.RowIndex < (NetSwitchesGrid.RowCount - 1)) )
                    {
                        DownButton.Enabled = true;
                    }
                    else
                    {
                        DownButton.Enabled = false;
                    }
                }
                else
                {
                    UpButton.Enabled = false;
                    DownButton.Enabled = false;
                }
            }
        }
        #endregion

        #region Handle Control Events

        private void UpButton_Click( object sender, EventArgs e )
        {
            // if we are building the grid or deleting rows stop updating the UI
            if( !m_updating && NetSwitchesGrid.SelectedCells.Count > 0 )
            {
                // The switch number is read from the row's first column, not derived from the row
                // index.
                DataGridViewRow row = NetSwitchesGrid.Rows[NetSwitchesGrid.CurrentCell.RowIndex];
                int sw = (int)row.Cells[SwitchNumberColumn.Index].Value;
                NetSwitchSetting currentSwitch = m_netSwitches.GetNetSwitch( sw );
                NetSwitchSetting previousSwitch = m_netSwitches.GetNetSwitch( sw - 1 );
                // Swaps the current switch's settings with those of the switch above. Each
                // existing setting takes the other's number and is added back, and a number with
                // no setting to move into it is passed to RemoveNetSwitch. For example, on switch
                // 4 with only 4 assigned, that setting becomes 3 and number 4 is removed. When
                // both are empty, no setting changes but the selection still moves.
                if( (currentSwitch != null) || (previousSwitch != null) )
                {
                    if( currentSwitch != null )
                    {
                        currentSwitch.SwitchNumber = sw - 1;
                        m_netSwitches.AddNetSwitch( currentSwitch );
                    }
                    else
                    {
                        m_netSwitches.RemoveNetSwitch( sw - 1 );
                    }

                    if( previousSwitch != null )
                    {
                        previousSwitch.SwitchNumber = sw;
                        m_netSwitches.AddNetSwitch( previousSwitch );
                    }
                    else
                    {
                        m_netSwitches.RemoveNetSwitch( sw );
                    }

                    // Only the two affected rows are rebuilt.
                    UpdateSingleRow( sw - 1 );
                    UpdateSingleRow( sw );
                }

                // The selection follows the moved row in the same column. SetButtonStates then
                // re-evaluates Up/Down for the new row.
                NetSwitchesGrid.CurrentCell = NetSwitchesGrid[NetSwitchesGrid.CurrentCell.ColumnIndex, NetSwitchesGrid.CurrentCell.RowIndex - 1];
                SetButtonStates();
            }
        }
        private void DownButton_Click( object sender, EventArgs e )
        {
            // if we are building the grid or deleting rows stop updating the UI
            if( !m_updating && NetSwitchesGrid.SelectedCells.Count > 0 )
            {
                DataGridViewRow row = NetSwitchesGrid.Rows[NetSwitchesGrid.CurrentCell.RowIndex];
                int sw = (int)row.Cells[SwitchNumberColumn.Index].Value;
                NetSwitchSetting currentSwitch = m_netSwitches.GetNetSwitch( sw );
                NetSwitchSetting nextSwitch = m_netSwitches.GetNetSwitch( sw + 1 );
                // Mirror of UpButton_Click with the switch below. For example, on switch 2 with 2
                // and 3 assigned, the setting that was 2 becomes 3 and the one that was 3 becomes
                // 2.
                if( (currentSwitch != null) || (nextSwitch != null) )
                {
                    if( currentSwitch != null )
                    {
                        currentSwitch.SwitchNumber = sw + 1;
                        m_netSwitches.AddNetSwitch( currentSwitch );
                    }
                    else
                    {
                        m_netSwitches.RemoveNetSwitch( sw + 1 );
                    }

                    if( nextSwitch != null )
                    {
                        nextSwitch.SwitchNumber = sw;
                        m_netSwitches.AddNetSwitch( nextSwitch );
                    }
                    else
                    {
                        m_netSwitches.RemoveNetSwitch( sw );
                    }
                    UpdateSingleRow( sw );
                    UpdateSingleRow( sw + 1 );
                }

                // The selection moves down one row in the same column; Down is disabled on the
                // last row, so this stays within the grid.
                NetSwitchesGrid.CurrentCell = NetSwitchesGrid[NetSwitchesGrid.CurrentCell.ColumnIndex, NetSwitchesGrid.CurrentCell.RowIndex + 1];
                SetButtonStates();
            }
        }

        private void NetSwitchesConfigDialog_Load( object sender, EventArgs e )
        {
            // set the up/down image transparencies
            ( UpButton.Image as Bitmap ).MakeTransparent( Color.Magenta );
            ( DownButton.Image as Bitmap ).MakeTransparent( Color.Magenta );

            // The arrow images have their magenta pixels made transparent above. Then the dialog
            // is narrowed to the primary screen's width if it is wider.
            Rectangle screenBounds = Screen.PrimaryScreen.Bounds;
            if( screenBounds.Width < Width )
            {
                Width = Screen.PrimaryScreen.Bounds.Width;
            }
        }

        private bool ShouldRemoveNetwork( string netNameToRemove, int switchNumber )
        {
            // Returns true when no other switch number uses the named network, so this switch is
            // the radio's last one on it. For example, with switches 1 and 3 on the same network,
            // asking for switch 1 gives false. Networks are matched by name.
            bool remove = true;

            foreach( NetSwitchSetting netSwitchObject in m_netSwitches.NetSwitchList )
            {
                if( ( netSwitchObject.SwitchNumber != switchNumber ) && ( netSwitchObject.NetName == netNameToRemove ) )
                {
                    remove = false;
                    break;
                }
            }

            return remove;
        }

        private void NetSwitchesGrid_CellValueChanged( object sender, DataGridViewCellEventArgs e )
        {
            // if we are building the grid or deleting rows stop updating the UI
            if( !m_updating )
            {
                bool refresh = false;

                // The row and column come from the grid's current cell rather than the event
                // arguments, so the change is taken to come from the cell being edited.
                DataGridViewRow row = NetSwitchesGrid.Rows[NetSwitchesGrid.CurrentCell.RowIndex];
                row.ErrorText = string.Empty;
                NetSwitchesGrid.CurrentCell.ErrorText = string.Empty;

                // netSwitch is null for an unassigned slot. Only the network column is editable
                // there, so only that handler must cope with null.
                int index = (int)row.Cells[SwitchNumberColumn.Index].Value;
                NetSwitchSetting netSwitch = m_netSwitches.GetNetSwitch( index );

                // The network handler reports whether a network was queued for removal, which
                // decides between a full rebuild and a single-row rebuild below.
                if( NetSwitchesGrid.CurrentCell.ColumnIndex == NetworkNameColumn.Index )
                {
                    refresh = HandleCellValueChangedInNetworkNameColumn( row, index );
                }
                else if( NetSwitchesGrid.CurrentCell.ColumnIndex == CovertColumn.Index )
                {
                    HandleCellValueChangedInCovertColumn( row, netSwitch );
                }
                else if( NetSwitchesGrid.CurrentCell.ColumnIndex == VOXGroupColumn.Index )
                {
                    HandleCellValueChangedInVoxGroupColumn( row, netSwitch );
                }
                else if( NetSwitchesGrid.CurrentCell.ColumnIndex == VoxAuxAudioPttColumn.Index )
                {
                    // Checkbox columns write straight into the setting. The row rebuild below may
                    // clear the aux audio flags again.
                    netSwitch.VoxAuxAudioPTT = (bool)row.Cells[VoxAuxAudioPttColumn.Index].Value;
                }
                else if( NetSwitchesGrid.CurrentCell.ColumnIndex == AuxAudioPTT1Column.Index )
                {
                    netSwitch[0].AuxAudioPTT = (bool)row.Cells[AuxAudioPTT1Column.Index].Value;
                }
                else if( NetSwitchesGrid.CurrentCell.ColumnIndex == AuxAudioPTT2Column.Index )
                {
                    netSwitch[1].AuxAudioPTT = (bool)row.Cells[AuxAudioPTT2Column.Index].Value;
                }
                else if( NetSwitchesGrid.CurrentCell.ColumnIndex == OverridePTTColumn.Index )
                {
                    HandleCellValueChangedInOverridePttColumn( row, netSwitch );
                }
                else if( ( NetSwitchesGrid.CurrentCell.ColumnIndex >= PTT1Column.Index ) && ( NetSwitchesGrid.CurrentCell.ColumnIndex <= PTT5Column.Index ) )
                {
                    HandleCellValueChangedInPttColumn( row, netSwitch );
                }

                // A full rebuild is needed when a network was queued for removal, because every
                // row's network list must drop it. Otherwise only this row is rebuilt, which also
                // puts back any cell whose change a handler refused.
                if( refresh )
                {
                    InitializeDisplayData();
                }
                else
                {
                    UpdateSingleRow( index );
                }
                // Pushes the rebuilt values into any open editing control.
                NetSwitchesGrid.RefreshEdit();
            }
        }

        private void HandleCellValueChangedInPttColumn( DataGridViewRow row, NetSwitchSetting netSwitch )
        {
            // The GMR test decides below whether the selected text is parsed as "function over
            // talk group" or taken as a bare function.
            bool isGMR = ( netSwitch.Network.Preset is ITGW2Waveform );
            int column = NetSwitchesGrid.CurrentCell.ColumnIndex;
            DataGridViewComboBoxCell pttCell = row.Cells[column] as DataGridViewComboBoxCell;
            if( pttCell == null )
            {
                // user messed up cell somehow
                return;
            }

            // Maps a column back to its PTT number by undoing the aux audio gaps: PTT1 gives 0,
            // PTT2 (PTT1+2) gives 1, OK Button (PTT1+4) gives 2, Ext PTT1 gives 3 and Ext PTT2
            // gives 4.
            int pttIndex = (column - PTT1Column.Index);
            if (column > PTT1Column.Index)
            {
                pttIndex--;
            }
            if (column > PTT2Column.Index)
            {
                pttIndex--;
            }
            string cellValue = (string)row.Cells[column].Value;
            // Selecting None clears both the function and the talk group.
            if( cellValue == PTTSetting.FunctionToString( PTTSetting.FunctionEnum.None ) )
            {
                netSwitch[pttIndex].TalkGroup = PTTSetting.TalkGroupEnum.None;
                netSwitch[pttIndex].Function = PTTSetting.FunctionEnum.None;
            }
            else
            {
                if( isGMR )
                {
                    // A GMR entry is split back into function and talk group. Text that does not
                    // split into exactly two parts leaves the setting unchanged.
                    string[] split = cellValue.Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
                    if( split.Length == 2 )
                    {
                        netSwitch[pttIndex].Function = PTTSetting.StringToFunction( split[0] );
                        netSwitch[pttIndex].TalkGroup = PTTSetting.StringToTalkGroup( split[1] );
                    }
                }
                else
                {
                    // Non-GMR entries hold only a function, so the talk group is set to Talk1. A
                    // None talk group would make UpdateSingleRow show the None text while override
                    // is on.
                    netSwitch[pttIndex].Function = PTTSetting.StringToFunction( cellValue );
                    netSwitch[pttIndex].TalkGroup = PTTSetting.TalkGroupEnum.Talk1;
                }
            }
        }

        private void HandleCellValueChangedInOverridePttColumn( DataGridViewRow row, NetSwitchSetting netSwitch )
        {
            bool isGMR = ( netSwitch.Network.Preset is ITGW2Waveform );
            bool overrideVal = (bool)row.Cells[OverridePTTColumn.Index].Value;
            bool changeValue = true;
            // Only turning override on is limited. PlanSizeData.IsIncreaseOk must allow another
            // OVERRIDE_PTT; otherwise a message is shown and the setting stays off, and the row
            // rebuild that follows unticks the box again.
            if( !netSwitch.OverridePTT )
            {
                if( overrideVal && !PlanSizeData.IsIncreaseOk( PlanSizeData.OVERRIDE_PTT ) )
                {
                    MessageBox.Show( CoreResource.CannotModifySwitchesOverrideMsg, CoreResource.CannotModifySwitchesTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );

                    changeValue = false;
                }
            }

            if( changeValue )
            {
                netSwitch.OverridePTT = overrideVal;

                // Turning override on seeds each PTT of the setting from the preset's PTT1 to PTTn
                // properties, so the editable cells start at the network's own values. Turning it
                // off changes no PTT here; UpdateSingleRow then shows the preset values read-only.
                for( int ii = 0; ii < netSwitch.NumberPTTs; ii++ )
                {
                    StringBuilder prop = new StringBuilder();

                    if( netSwitch.OverridePTT )
                    {
                        prop.Length = 0;
                        prop.Append( "PTT" );
                        prop.Append( ii + 1 );
                        string pttval = netSwitch.Network.Preset.GetPropertyValue( prop.ToString() );
                        if( isGMR )
                        {
                            // A GMR value must read "function over talk group"; anything else
                            // resets that PTT to None with aux audio off. A leader keeps its
                            // current aux audio ticks for PTT1 and PTT2.
                            string[] split = pttval.Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
                            if( split.Length == 2 )
                            {
                                bool auxAudioPtt = false;
                                if( IsLeader )
                                {
                                    if( ii == 0 )
                                    {
                                        auxAudioPtt = (bool)row.Cells[AuxAudioPTT1Column.Index].Value;
                                    }
                                    else if( ii == 1 )
                                    {
                                        auxAudioPtt = (bool)row.Cells[AuxAudioPTT2Column.Index].Value;
                                    }
                                }

                                netSwitch[ii].TalkGroup = PTTSetting.StringToTalkGroup( split[1] );
                                netSwitch[ii].Function = PTTSetting.StringToFunction( split[0] );
                                netSwitch[ii].AuxAudioPTT = auxAudioPtt;
                            }
                            else
                            {
                                netSwitch[ii].TalkGroup = PTTSetting.TalkGroupEnum.None;
                                netSwitch[ii].Function = PTTSetting.FunctionEnum.None;
                                netSwitch[ii].AuxAudioPTT = false;
                            }
                        }
                        else
                        {
                            // A non-GMR preset gives a bare function name, and the talk group is
                            // fixed at Talk1, as in HandleCellValueChangedInPttColumn.
                            netSwitch[ii].TalkGroup = PTTSetting.TalkGroupEnum.Talk1;
                            netSwitch[ii].Function = PTTSetting.StringToFunction( pttval );
                            netSwitch[ii].AuxAudioPTT = false;
                        }
                    }
                }
            }
        }

        private void HandleCellValueChangedInVoxGroupColumn( DataGridViewRow row, NetSwitchSetting netSwitch )
        {
            netSwitch.VOXGroup = NetSwitchSetting.StringToVOXGroup( (string)row.Cells[VOXGroupColumn.Index].Value );
            // Any VOX group other than None on a radio whose headset has ALC set adds a warning
            // notification. The new VOX group is still kept.
            if( netSwitch.VOXGroup != NetSwitchSetting.VOXGroupEnum.None && m_netSwitches.Parent.Headset.ALC )
            {
                m_netSwitches.Parent.PlatformServices.UserNotificationService.AddNotification( m_netSwitches.Parent, 
                                                                                               m_netSwitches.Parent.ResourceManager.GetString( "NetSwitchVOXWarning" ), 
                                                                                               UserNotificationMessageType.Warning );
            }
        }

        private void HandleCellValueChangedInCovertColumn( DataGridViewRow row, NetSwitchSetting netSwitch )
        {
            netSwitch.Covert = (bool)row.Cells[CovertColumn.Index].Value;
            // Turning Covert off with override on turns any tone PTT into Talk, because tone
            // functions are offered only while Covert is set. For example, a PTT set to Tone1250
            // becomes Talk. Without override nothing changes here, since those PTTs are shown from
            // the preset.
            if( !netSwitch.Covert && netSwitch.OverridePTT )
            {
                for( int ii = 0; ii < netSwitch.NumberPTTs; ii++ )
                {
                    if( ( netSwitch[ii].Function == PTTSetting.FunctionEnum.Tone400 ) || ( netSwitch[ii].Function == PTTSetting.FunctionEnum.Tone1250 ) )
                    {
                        netSwitch[ii].Function = PTTSetting.FunctionEnum.Talk;
                    }

                    string strTone = PTTSetting.FunctionToString( PTTSetting.FunctionEnum.Tone400 );
                    // Uses the same PTT-to-column mapping as UpdateSingleRow, skipping the aux
                    // audio columns after PTT1 and PTT2.
                    int pttIndex = PTT1Column.Index + ii;
                    if (ii > 0)
                    {
                        pttIndex++;
                    }
                    if (ii > 1)
                    {
                        pttIndex++;
                    }
                    DataGridViewComboBoxCell cell = row.Cells[pttIndex] as DataGridViewComboBoxCell;
                    if( cell != null )
                    {
                        // The tone entries are dropped from the drop-down right away, and the row
                        // rebuild that follows also leaves them out.
                        cell.Items.Remove( strTone );

                        strTone = PTTSetting.FunctionToString( PTTSetting.FunctionEnum.Tone1250 );
                        cell.Items.Remove( strTone );
                    }
                }
            }
        }

        private bool HandleCellValueChangedInNetworkNameColumn( DataGridViewRow row, int index )
        {
            bool refresh = false;
            string newNetValue = (string)row.Cells[NetworkNameColumn.Index].Value;

            // Assigning a network to an empty slot counts as a new net switch and needs
            // PlanSizeData to allow one more. If it does not, a message is shown and nothing
            // changes, and the row rebuild puts back the not-assigned text.
            if( ( m_netSwitches.GetNetSwitch( index ) == null ) && ( !PlanSizeData.IsIncreaseOk( PlanSizeData.NET_SWITCH ) ) )
            {
                MessageBox.Show( CoreResource.CannotModifySwitchesMsg, CoreResource.CannotModifySwitchesTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
            }
            else
            {
                // The remove question is asked only when the slot already has a switch and no
                // other switch uses that switch's network. The answer applies whether the new
                // value is not-assigned or another network.
                bool removeVisible = m_netSwitches.GetNetSwitch( index ) != null && ShouldRemoveNetwork( m_netSwitches.GetNetSwitch( index ).NetName, index );
                DialogResult removeFromNetDialogResult = DialogResult.No;
                if( removeVisible )
                {
                    removeFromNetDialogResult = MessageBox.Show( string.Format( CoreResource.RemoveStationMsg, m_netSwitches.Parent.Name, m_netSwitches.GetNetSwitch( index ).NetName ),
                                                                                CoreResource.RemoveStationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning );
                }
                // Clearing the switch: if the question was asked, only Yes removes the switch and
                // queues its network. No keeps the old assignment, which the row rebuild puts
                // back. If no question was asked, the switch is simply removed.
                if( newNetValue == CoreResource.NOT_ASSIGNED )
                {
                    // user deleted the net switch
                    if( removeVisible )
                    {
                        if( removeFromNetDialogResult == DialogResult.Yes )
                        {
                            // The network is read before RemoveNetSwitch, while the setting can
                            // still be found by its number.
                            m_netsToRemoveFrom.Add( m_netSwitches.GetNetSwitch( index ).Network );
                            refresh = true;
                            m_netSwitches.RemoveNetSwitch( index );
                        }
                    }
                    else
                    {
                        m_netSwitches.RemoveNetSwitch( index );
                    }
                }
                else
                {
                    // don't remove or they opted not to remove
                    if( !removeVisible || ( removeFromNetDialogResult != DialogResult.No ) )
                    {
                        if( removeFromNetDialogResult == DialogResult.Yes )
                        {
                            m_netsToRemoveFrom.Add( m_netSwitches.GetNetSwitch( index ).Network );
                            refresh = true;
                        }
                        // The new setting is built from the network whose name matches the
                        // selection. If no name matches, nothing is added.
                        foreach( INetwork net in m_netSwitches.Parent.ContainingNetworks )
                        {
                            if( net.Name == newNetValue )
                            {
                                m_netSwitches.AddNetSwitch( new NetSwitchSetting( index, net ) );
                                break;
                            }
                        }
                    }
                }
            }
            // True only when a network was queued, which makes the caller rebuild every row.
            return refresh;
        }

        private void NetSwitchesGrid_SelectionChanged( object sender, EventArgs e )
        {
            SetButtonStates();
        }

        private void OKButton_Click( object sender, EventArgs e )
        {
            // Only sets DialogResult, which closes the form when it is shown with ShowDialog. The
            // edits are already in m_netSwitches.
            DialogResult = DialogResult.OK;
        }

        private void NetSwitchesGrid_DataError( object sender, DataGridViewDataErrorEventArgs e )
        {
            // The grid's data error is swallowed and shown as error text on both the row and the
            // cell. The text is the cell's value, then ": ", then the exception message.
            // UpdateSingleRow clears it on the next rebuild.
            e.Cancel = true;
            e.ThrowException = false;

            DataGridView view = (DataGridView)sender;
            StringBuilder sb = new StringBuilder();
            sb.Append( view.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() );
            sb.Append( COLON_SPACE );
            sb.Append( e.Exception.Message );
            string errorText = sb.ToString();

            view.Rows[e.RowIndex].ErrorText = errorText;
            view.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = errorText;
        }

        private void NetSwitchesGrid_ColumnWidthChanged( object sender, DataGridViewColumnEventArgs e )
        {
            DataGridView grid = (DataGridView)sender;
            Point point = new Point();

            // Keeps the Up/Down buttons at the right edge of the network column, the second
            // column, shifted back by the horizontal scroll offset. For example, a grid at X 12
            // with column widths 40 and 53, a 20-wide button and no scroll gives X 85.
            point.X = grid.Location.X + grid.Columns[0].Width + grid.Columns[1].Width - UpButton.Width -
                                  grid.HorizontalScrollingOffset;
            point.Y = UpButton.Location.Y;
            UpButton.Location = point;

            point.Y = DownButton.Location.Y;
            DownButton.Location = point;

            // The grid width is the sum of the visible column widths plus 0.5 for each column,
            // truncated. For example, visible widths 40, 53 and 40 sum to 133, plus 1.5, giving
            // 134.
            float width = 0;
            foreach( DataGridViewColumn col in grid.Columns )
            {
                if( col.Visible )
                {
                    width += col.Width + 0.5f; // add 0.5 for fractional widths
                }
            }

            grid.Width = (int)width;

            int leftBorder = grid.Location.X;
            // The form is sized to the grid with equal left and right margins plus one pixel. For
            // example, a grid 134 wide at X 12 gives 134 + 24 + 1 = 159.
            this.Width = grid.Width + (leftBorder * 2) + 1;

            point.X = grid.Location.X + grid.Width - cancelButton.Width;
            point.Y = grid.Location.Y + grid.Height + 15;
            // Cancel is right-aligned under the grid, and OK is placed 6 pixels to its left; both
            // sit 15 pixels below the grid.
            cancelButton.Location = point;

            point.X = grid.Location.X + grid.Width - OKButton.Width - cancelButton.Width - 6;
            point.Y = grid.Location.Y + grid.Height + 15;
            OKButton.Location = point;

            // bottomBorder is the non-client height, so the form ends 15 pixels below the bottom
            // of the OK button.
            int bottomBorder = Height - ClientSize.Height;
            Height = OKButton.Location.Y + OKButton.Height + bottomBorder + 15;

            // reposition after size change
            if( checkBoxCenter.Checked )
            {
                // Resizing moves the form's edges, so it is re-centred while the box is ticked.
                CenterToParent();
            }
        }

        private void NetSwitchesGrid_Scroll( object sender, ScrollEventArgs e )
        {
            if( e.ScrollOrientation == ScrollOrientation.HorizontalScroll )
            {
                DataGridView grid = (DataGridView)sender;
                Point point = new Point();

                // Same X as in NetSwitchesGrid_ColumnWidthChanged, but using the event's new
                // scroll value as the offset.
                point.X = grid.Location.X + grid.Columns[0].Width + grid.Columns[1].Width -
                          UpButton.Width - e.NewValue;
                point.Y = UpButton.Location.Y;
                UpButton.Location = point;

                point.Y = DownButton.Location.Y;
                DownButton.Location = point;
            }
        }

        private void checkBoxCenter_CheckedChanged( object sender, EventArgs e )
        {
            // Centres the form as soon as the box is ticked. Unticking leaves the form where it
            // is.
            if( checkBoxCenter.Checked )
            {
                CenterToParent();
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">optional</param>
        protected override void Dispose( bool disposing )
        {
            // components holds designer-created components that are not controls on the form.
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion Dispose

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private DataGridViewEx NetSwitchesGrid;
        private DataGridViewTextBoxColumn SwitchNumberColumn;
        private DataGridViewComboBoxColumn NetworkNameColumn;
        private DataGridViewExCheckBoxColumn CovertColumn;
        private DataGridViewComboBoxColumn VOXGroupColumn;
        private DataGridViewCheckBoxColumn VoxAuxAudioPttColumn;
        private DataGridViewExCheckBoxColumn OverridePTTColumn;
        /// <summary>
        /// The index arithmetic depends on PTT1, AuxAudioPTT1, PTT2, AuxAudioPTT2, PTT3, PTT4 and
        /// PTT5 being consecutive in this order in Columns, as added by InitializeComponent. A user
        /// reordering columns changes only their display order, not their Index.
        /// </summary>
        private DataGridViewComboBoxColumn PTT1Column;
        private DataGridViewCheckBoxColumn AuxAudioPTT1Column;
        private DataGridViewComboBoxColumn PTT2Column;
        private DataGridViewCheckBoxColumn AuxAudioPTT2Column;
        private DataGridViewComboBoxColumn PTT3Column;
        private DataGridViewComboBoxColumn PTT4Column;
        private DataGridViewComboBoxColumn PTT5Column;
        private Button OKButton;
        private Button cancelButton;
        private Button UpButton;
        private Button DownButton;
        private CheckBox checkBoxCenter;
        #endregion

        #region  InitializeComponent
        /// <summary>
        /// Initialize the control
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.OKButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.UpButton = new System.Windows.Forms.Button();
            this.DownButton = new System.Windows.Forms.Button();
            this.NetSwitchesGrid = new TorteMex.PPS.UI.Core.DataGridViewEx();
            this.SwitchNumberColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NetworkNameColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.CovertColumn = new TorteMex.PPS.UI.Core.DataGridViewExCheckBoxColumn();
            this.VOXGroupColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.VoxAuxAudioPttColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.OverridePTTColumn = new TorteMex.PPS.UI.Core.DataGridViewExCheckBoxColumn();
            this.PTT1Column = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.AuxAudioPTT1Column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.PTT2Column = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.AuxAudioPTT2Column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.PTT3Column = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.PTT4Column = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.PTT5Column = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.checkBoxCenter = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.NetSwitchesGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.Location = new System.Drawing.Point(852, 368);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(933, 368);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // UpButton
            // 
            this.UpButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.UpButton.Image = global::TorteMex.PPS.Plugin.RF7800S.Core.CoreResource.Up;
            this.UpButton.Location = new System.Drawing.Point(85, 15);
            this.UpButton.Name = "UpButton";
            this.UpButton.Size = new System.Drawing.Size(20, 15);
            this.UpButton.TabIndex = 3;
            this.UpButton.UseVisualStyleBackColor = true;
            this.UpButton.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // DownButton
            // 
            this.DownButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.DownButton.Image = global::TorteMex.PPS.Plugin.RF7800S.Core.CoreResource.Down;
            this.DownButton.Location = new System.Drawing.Point(85, 29);
            this.DownButton.Name = "DownButton";
            this.DownButton.Size = new System.Drawing.Size(20, 15);
            this.DownButton.TabIndex = 4;
            this.DownButton.UseVisualStyleBackColor = true;
            this.DownButton.Click += new System.EventHandler(this.DownButton_Click);
            // 
            // NetSwitchesGrid
            // 
            this.NetSwitchesGrid.AllowUserToAddRows = false;
            this.NetSwitchesGrid.AllowUserToDeleteRows = false;
            this.NetSwitchesGrid.AllowUserToOrderColumns = true;
            this.NetSwitchesGrid.AllowUserToResizeRows = false;
            this.NetSwitchesGrid.BackgroundColor = System.Drawing.SystemColors.Control;
            this.NetSwitchesGrid.ClearSelectionWhenBackgroundClicked = false;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.NetSwitchesGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            this.NetSwitchesGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.NetSwitchesGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SwitchNumberColumn,
            this.NetworkNameColumn,
            this.CovertColumn,
            this.VOXGroupColumn,
            this.VoxAuxAudioPttColumn,
            this.OverridePTTColumn,
            this.PTT1Column,
            this.AuxAudioPTT1Column,
            this.PTT2Column,
            this.AuxAudioPTT2Column,
            this.PTT3Column,
            this.PTT4Column,
            this.PTT5Column});
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle10.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle10.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle10.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle10.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle10.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.NetSwitchesGrid.DefaultCellStyle = dataGridViewCellStyle10;
            this.NetSwitchesGrid.DisableLastChecked = false;
            this.NetSwitchesGrid.EnterKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExEnterBehavior.Normal;
            this.NetSwitchesGrid.FirstEditColumnIndex = 0;
            this.NetSwitchesGrid.LastEditColumnIndex = 6;
            this.NetSwitchesGrid.Location = new System.Drawing.Point(12, 12);
            this.NetSwitchesGrid.Name = "NetSwitchesGrid";
            this.NetSwitchesGrid.RowHeadersVisible = false;
            this.NetSwitchesGrid.Size = new System.Drawing.Size(996, 341);
            this.NetSwitchesGrid.TabIndex = 0;
            this.NetSwitchesGrid.TabKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExTabBehavior.UseStandardTabProperty;
            this.NetSwitchesGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.NetSwitchesGrid_CellValueChanged);
            this.NetSwitchesGrid.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.NetSwitchesGrid_ColumnWidthChanged);
            this.NetSwitchesGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.NetSwitchesGrid_DataError);
            this.NetSwitchesGrid.Scroll += new System.Windows.Forms.ScrollEventHandler(this.NetSwitchesGrid_Scroll);
            this.NetSwitchesGrid.SelectionChanged += new System.EventHandler(this.NetSwitchesGrid_SelectionChanged);
            // 
            // SwitchNumberColumn
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.SwitchNumberColumn.DefaultCellStyle = dataGridViewCellStyle8;
            this.SwitchNumberColumn.HeaderText = "Net Switch";
            this.SwitchNumberColumn.Name = "SwitchNumberColumn";
            this.SwitchNumberColumn.ReadOnly = true;
            this.SwitchNumberColumn.Width = 40;
            // 
            // NetworkNameColumn
            // 
            this.NetworkNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.NetworkNameColumn.DefaultCellStyle = dataGridViewCellStyle9;
            this.NetworkNameColumn.HeaderText = "Network";
            this.NetworkNameColumn.Name = "NetworkNameColumn";
            this.NetworkNameColumn.Width = 53;
            // 
            // CovertColumn
            // 
            this.CovertColumn.HeaderText = "Covert";
            this.CovertColumn.Name = "CovertColumn";
            this.CovertColumn.Width = 40;
            // 
            // VOXGroupColumn
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.VOXGroupColumn.DefaultCellStyle = dataGridViewCellStyle3;
            this.VOXGroupColumn.HeaderText = "VOX Group";
            this.VOXGroupColumn.Name = "VOXGroupColumn";
            this.VOXGroupColumn.Width = 90;
            // 
            // VoxAuxAudioPttColumn
            // 
            this.VoxAuxAudioPttColumn.HeaderText = "VOX Aux Audio PTT";
            this.VoxAuxAudioPttColumn.Name = "VoxAuxAudioPttColumn";
            this.VoxAuxAudioPttColumn.Width = 64;
            // 
            // OverridePTTColumn
            // 
            this.OverridePTTColumn.HeaderText = "Override Net PTT";
            this.OverridePTTColumn.Name = "OverridePTTColumn";
            this.OverridePTTColumn.Width = 55;
            // 
            // PTT1Column
            // 
            this.PTT1Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.PTT1Column.DefaultCellStyle = dataGridViewCellStyle4;
            this.PTT1Column.HeaderText = "PTT1";
            this.PTT1Column.Name = "PTT1Column";
            this.PTT1Column.Width = 40;
            // 
            // AuxAudioPTT1Column
            // 
            this.AuxAudioPTT1Column.HeaderText = "Aux Audio PTT1";
            this.AuxAudioPTT1Column.Name = "AuxAudioPTT1Column";
            this.AuxAudioPTT1Column.Width = 61;
            // 
            // PTT2Column
            // 
            this.PTT2Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.PTT2Column.DefaultCellStyle = dataGridViewCellStyle5;
            this.PTT2Column.HeaderText = "PTT2";
            this.PTT2Column.Name = "PTT2Column";
            this.PTT2Column.Width = 40;
            // 
            // AuxAudioPTT2Column
            // 
            this.AuxAudioPTT2Column.HeaderText = "Aux Audio PTT2";
            this.AuxAudioPTT2Column.Name = "AuxAudioPTT2Column";
            this.AuxAudioPTT2Column.Width = 61;
            // 
            // PTT3Column
            // 
            this.PTT3Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.PTT3Column.HeaderText = "OK Button";
            this.PTT3Column.Name = "PTT3Column";
            this.PTT3Column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.PTT3Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.PTT3Column.Width = 75;
            // 
            // PTT4Column
            // 
            this.PTT4Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.PTT4Column.HeaderText = "Ext PTT1";
            this.PTT4Column.Name = "PTT4Column";
            this.PTT4Column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.PTT4Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.PTT4Column.Width = 71;
            // 
            // PTT5Column
            // 
            this.PTT5Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.PTT5Column.HeaderText = "Ext PTT2";
            this.PTT5Column.Name = "PTT5Column";
            this.PTT5Column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.PTT5Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.PTT5Column.Width = 71;
            // 
            // checkBoxCenter
            // 
            this.checkBoxCenter.AutoSize = true;
            this.checkBoxCenter.Location = new System.Drawing.Point(12, 368);
            this.checkBoxCenter.Name = "checkBoxCenter";
            this.checkBoxCenter.Size = new System.Drawing.Size(152, 17);
            this.checkBoxCenter.TabIndex = 5;
            this.checkBoxCenter.Text = "Automatically center dialog";
            this.checkBoxCenter.UseVisualStyleBackColor = true;
            this.checkBoxCenter.CheckedChanged += new System.EventHandler(this.checkBoxCenter_CheckedChanged);
            // 
            // NetSwitchesConfigDialog
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(1024, 400);
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxCenter);
            this.Controls.Add(this.DownButton);
            this.Controls.Add(this.UpButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.NetSwitchesGrid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetSwitchesConfigDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Network Switches Configuration";
            this.Load += new System.EventHandler(this.NetSwitchesConfigDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.NetSwitchesGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
