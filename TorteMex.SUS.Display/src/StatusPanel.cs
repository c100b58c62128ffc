/*
 * Fills a user control's value labels from three separate status responses: mission, battery and
 * net change. Each Update method checks its response with IsValid and either copies its fields
 * into the matching labels or writes the resource default text, so a later call always overwrites
 * values left by an earlier one. The three methods touch disjoint sets of labels, so they can be
 * called independently and in any order, for example when only one status arrives. The net labels
 * other than the name go through SetNetDisplayText, which the net update uses for both the
 * disabled-channel case and the invalid case.
 */
using System.Windows.Forms;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// A panel that displays the OTAR Status Information.
    /// </summary>
    public partial class StatusPanel : UserControl
    {
        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public StatusPanel()
        {
            // Creates every label and group box field. The Update methods dereference those
            // fields, so this must run first; the other constructor chains here through this() for
            // that reason.
            InitializeComponent();
        }

        /// <summary>
        /// Alternate Constructor. Sets the labels to the received information.
        /// </summary>
        public StatusPanel(MissionStatusResponse missionResponse, 
            BatteryStatusResponse batteryResponse, NetChangeStatusResponse netResponse)
            : this()
        {
            // Each call writes only its own group of labels, so the panel starts fully populated
            // with either real values or default text in all three groups.
            UpdateMissionStatus(missionResponse);
            UpdateBatteryStatus(batteryResponse);
            UpdateNetStatus(netResponse);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the OTAR Status Information on the form.
        /// </summary>
        /// <param name="missionResponse">Mission status response to be formatted and displayed.</param>
        public void UpdateMissionStatus(MissionStatusResponse missionResponse)
        {
            // An invalid response does not leave old values on screen. All five mission labels are
            // reset to the default text.
            if(missionResponse.IsValid())
            {
                roleIDLabel.Text = missionResponse.RoleID;
                fillFileLabel.Text = missionResponse.FillFileDetails;
                keyFileLabel.Text = missionResponse.KeyFileDetails;
                roleFileLabel.Text = missionResponse.RoleFileDetails;
                powerOnBITLabel.Text = missionResponse.BitResult;
            }
            else
            {
                roleIDLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                fillFileLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                keyFileLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                roleFileLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                powerOnBITLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
            }
        }

        /// <summary>
        /// Updates the battery status information on the form.
        /// </summary>
        /// <param name="batteryResponse">The battery response to be formatted and displayed.</param>
        public void UpdateBatteryStatus(BatteryStatusResponse batteryResponse)
        {
            if (batteryResponse.IsValid())
            {
                // For alkaline batteries only the type and status carry real data. The seven
                // detailed readings, such as temperature, capacities and volts, are shown as
                // default text.
                if (batteryResponse.Type == BatteryType.ALKALINE)
                {
                    batteryTypeLabel.Text = Properties.Resources.StatusPanelAlkalineDisplayText;
                    batteryStatusLabel.Text = batteryResponse.DisplayableStatus;
                    batteryTemperatureLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryIdLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryNomCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryCompCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryDesignCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryLastDischargeLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryVoltsLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                }
                else if (batteryResponse.Type == BatteryType.LITHIUM)
                {
                    // Lithium is the one branch that fills all nine battery labels from the
                    // response. The numeric fields are shown through plain ToString with no extra
                    // formatting.
                    batteryTypeLabel.Text = Properties.Resources.StatusPanelLithiumDisplayText;
                    batteryStatusLabel.Text = batteryResponse.DisplayableStatus;
                    batteryTemperatureLabel.Text = batteryResponse.Temperature.ToString();
                    batteryIdLabel.Text = batteryResponse.Id;
                    batteryNomCapacityLabel.Text = batteryResponse.NominalCapacity.ToString();
                    batteryCompCapacityLabel.Text = batteryResponse.CompensatedCapacity.ToString();
                    batteryDesignCapacityLabel.Text = batteryResponse.DesignCapacity.ToString();
                    batteryLastDischargeLabel.Text = batteryResponse.LastDischarge.ToString();
                    batteryVoltsLabel.Text = batteryResponse.Volts.ToString();
                }
                else
                {
                    // A valid response whose Type is neither alkaline nor lithium is treated like
                    // an invalid one. Even the status text is replaced with the default.
                    batteryTypeLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryStatusLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryTemperatureLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryIdLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryNomCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryCompCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryDesignCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryLastDischargeLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                    batteryVoltsLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                }
            }
            else
            {
                // The same nine labels are reset here as in the unknown-type branch, so no stale
                // battery values survive an invalid response.
                batteryTypeLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryStatusLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryTemperatureLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryIdLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryNomCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryCompCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryDesignCapacityLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryLastDischargeLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
                batteryVoltsLabel.Text = Properties.Resources.StatusPanelDefaultDisplayText;
            }
        }

        /// <summary>
        /// Updates the net status information on the form.
        /// </summary>
        /// <param name="netResponse">The net response to be formatted and displayed.</param>
        public void UpdateNetStatus(NetChangeStatusResponse netResponse)
        {
            if (netResponse.IsValid())
            {
                // The net name is shown whenever the response is valid, including when the channel
                // is disabled.
                netNameLabel.Text = netResponse.NetName;

                if (netResponse.ChannelDisabled)
                {
                    // For a disabled channel the seven detail labels are blanked with an empty
                    // string. This differs from the default text used for an invalid response, so
                    // the two cases look different on screen.
                    SetNetDisplayText(string.Empty);
                }
                else
                {
                    netFrequencyLabel.Text = netResponse.Frequency.ToString();
                    netBandwidthLabel.Text = netResponse.Bandwidth;
                    netRadioModeLabel.Text = netResponse.RadioMode;
                    netCovertLabel.Text = netResponse.Covert.ToString();
                    netMedicBeaconLabel.Text = netResponse.Beacon.ToString();
                    netPlainTextLabel.Text = netResponse.PlainText.ToString();
                    // Power is turned into a string first and then mapped by
                    // PowerLevelStringConverter.XmlToDisplay. The label therefore shows the
                    // converter's output, not the raw value.
                    netPowerLabel.Text = PowerLevelStringConverter.XmlToDisplay(netResponse.Power.ToString());
                }
            }
            else
            {
                // The default text is read once and reused for the name label and the seven labels
                // set by SetNetDisplayText.
                string defaultText = Properties.Resources.StatusPanelDefaultDisplayText;

                netNameLabel.Text = defaultText;
                SetNetDisplayText(defaultText);
            }
        }

        #endregion

        /// <summary>
        /// Sets the status information to a certian value.
        /// </summary>
        /// <param name="text">The value that the information should be set to.</param>
        private void SetNetDisplayText(string text)
        {
            // Covers the seven net detail labels but not netNameLabel. Callers set the name
            // themselves, as both branches of UpdateNetStatus do.
            netFrequencyLabel.Text = text;
            netBandwidthLabel.Text = text;
            netRadioModeLabel.Text = text;
            netCovertLabel.Text = text;
            netMedicBeaconLabel.Text = text;
            netPlainTextLabel.Text = text;
            netPowerLabel.Text = text;
        }
    }
}
