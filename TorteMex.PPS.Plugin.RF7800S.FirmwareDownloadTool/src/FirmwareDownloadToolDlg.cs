/*
 * Runs a Windows Forms dialog that lists attached radios in a grid, authenticates and identifies
 * them through a discovery engine, and hands the selected ones to a download manager that programs
 * firmware on a worker thread. Device arrival and removal messages from WndProc drive SPRAttached
 * and SPRRemoved, which keep the shared port collection, the grid and the download manager in
 * step. Discovery and download events are raised off the UI thread and are marshalled back with
 * Invoke before any control is touched. A download moves through three flagged phases
 * (downloading, initializing, waiting for the radios to reappear), and those flags decide whether
 * a removed radio's row is deleted, whether rediscovery may start and what EnableDialogControls
 * unlocks. A timer-driven battery monitor polls authenticated radios and locks selection of any
 * radio whose charge is below the programming minimum.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Text;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Runtime.InteropServices;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Radio;
using TorteMex.PPS.Plugin.RF7800S.Programming;
using TorteMex.PPS.Plugin.RF7800S.DeviceStatus;
using TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool.Properties;
using TorteMex.Utility.Log;
using DeviceHelper = TorteMex.SUS.Utility.DeviceHelper;
using Process = System.Diagnostics.Process;
#endregion Using Directives



namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    /// <summary>
    /// Form for radio firmware download tool.
    /// </summary>
    public class FirmwareDownloadToolDlg : Form
    {
        /// <summary>
        /// Signature of the discovery engine's ActionCompleted event; an instance bound to
        /// DiscoveryActionCompleted is passed to Invoke so the engine's callback is rerun on the UI
        /// thread.
        /// </summary>
        public delegate void DiscoveryActionCompletedDelegate( DiscoveryEngine.ActionType action, DiscoveryEngine.ActionResult result, string portName, string message );
        public delegate void DiscoveryInfoReceivedDelegate();

        /// <summary>
        /// Back colours of the three progress-panel check boxes: ACTIVE_COLOR marks the phase now
        /// running, COMPLETE_COLOR a phase that has finished while later ones continue, and
        /// SUCCESS_COLOR is applied to all three by MarkProgressPanelAsComplete once the radios are
        /// detected again.
        /// </summary>
        readonly private Color SUCCESS_COLOR = Color.Lime;
        readonly private Color COMPLETE_COLOR = Color.LightBlue;
        readonly private Color ACTIVE_COLOR = Color.Khaki;

        /// <summary>
        /// Standard Windows message and device-broadcast codes compared in WndProc: WM_CLOSE is
        /// gated on the close button, WM_DEVICECHANGE carries DBT_DEVICEARRIVAL or
        /// DBT_DEVICEREMOVECOMPLETE in WParam, and DBT_DEVTYP_PORT in the broadcast header marks a
        /// serial-port device whose name follows the header.
        /// </summary>
        const int WM_CLOSE = 0x0010;
        const int WM_DEVICECHANGE = 0x0219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        const int DBT_DEVTYP_PORT = 3;

        /// <summary>
        /// File name handed to LogProvider, together with the common application data folder, when
        /// the Download Log box is checked.
        /// </summary>
        const string LOG_FILE_NAME = "7800SFirmwareUpdateLog.txt";
        /// <summary>
        /// Battery percentage below which a radio's Select cell is made read-only and unticked: a
        /// reading of 14% locks the row, 15% leaves it selectable.
        /// </summary>
        const int MIN_BATTERY_NEEDED_FOR_PROGRAMMING = 15;
        /// <summary>
        /// Upper clamp for reported battery levels in BatteryLevelReceived and the divisor that
        /// scales the drawn fill bar, so 100% fills the icon.
        /// </summary>
        const int MAX_BATTERY_LEVEL = 100;
        /// <summary>
        /// Set to null in Cleanup, so the battery timer must be stopped before that point or a
        /// later tick would call into a missing monitor.
        /// </summary>
        private BatteryLevelMonitor m_batteryLevelMonitor = new BatteryLevelMonitor();
        /// <summary>
        /// Number of battery timer ticks before polling turns itself off: the countdown is
        /// decremented before the test, so the first 59 ticks poll (the first after 1 s, the rest
        /// every 10 s) and the 60th, about 591 s after start, unchecks monitoring.
        /// </summary>
        const int BATTERY_MONITOR_TIMEOUT = 60;
        /// <summary>
        /// Remaining tick count, reset to BATTERY_MONITOR_TIMEOUT whenever UpdateBatteryLevel
        /// restarts the timer.
        /// </summary>
        int m_batteryLevelTimeout = BATTERY_MONITOR_TIMEOUT;

        /// <summary>
        /// Battery cell text that starts with PREFIX has it skipped before the percentage is parsed
        /// for drawing, and text starting with PREFIX or UNKNOWN is never wrapped again as a
        /// last-known value.
        /// </summary>
        const string PREFIX = "? ";
        const string UNKNOWN = "unknown";
        /// <summary>
        /// Latest progress report per port name, used to combine the progress of all radios being
        /// programmed; entries are seeded with zero bytes when a download starts, overwritten by
        /// each progress event and removed when that radio completes.
        /// </summary>
        private SortedList<string, FWLoadProgressEventArgs> m_radioProgress = new SortedList<string, FWLoadProgressEventArgs>();
        /// <summary>
        /// Guards m_radioProgress, which is written from the download manager's thread before
        /// Invoke and read on the UI thread inside Invoke.
        /// </summary>
        readonly private object m_radioProgressLockObject = new object();
        /// <summary>
        /// The same collection is given to the discovery engine in the constructor, so
        /// authentication results the engine records appear on the ports this form reads and
        /// displays.
        /// </summary>
        readonly private SPRPortCollection m_attachedRadios; /// Array of attached radios.
        /// <summary>
        /// Count of active, unauthenticated radios taken when the last discovery pass started;
        /// DiscoveryInfoReceived schedules another pass only when the new count is lower than this,
        /// so a pass that makes no progress ends the retries.
        /// </summary>
        int m_numberUnauthenticatedRadios;
        /// <summary>
        /// Modeless window shown while discovery runs; it is hidden when discovery reports back.
        /// </summary>
        readonly private EngineStatusForm m_discoveryStatusForm;
        /// <summary>
        /// Modal window used to report discovery failures, aborts and firmware-folder errors; it is
        /// sized one and a half times as wide as the status window.
        /// </summary>
        readonly private EngineStatusForm m_discoveryErrorForm;

        readonly private DiscoveryActionCompletedDelegate m_discoveryActionCompletedDelegate; /// Radio discovery completed event handler.
        private DiscoveryInfoReceivedDelegate m_discoveryInfoReceivedDelegate; /// Radio info discovery info event handler.
        private DiscoveryEngine m_discoveryEngine; /// Radio discovery engine.
        /// <summary>
        /// Consecutive discovery failures; reset to zero whenever radio information arrives, and
        /// allows exactly one automatic retry before a failure is reported.
        /// </summary>
        private int m_lostCommunciationCount;
        private String m_firmwareFilename = string.Empty;
        /// <summary>
        /// Times the whole operation from the Download click until FirmwareUpdatedAndRadioDetected
        /// finds every queued radio back; ElapsedTimeUpdate_Tick reads it while waiting for
        /// detection.
        /// </summary>
        private System.Diagnostics.Stopwatch m_stopWatch = new System.Diagnostics.Stopwatch();

        private FirmwareDownloadManager m_downloadManager; /// Download manager responsible for programming radios.

        /// <summary>
        /// Created by PopulateFirmwareVersionListBox during LoadForm; the eligibility checks,
        /// status-bar text and Download click all dereference it, so none of them may run before
        /// LoadForm.
        /// </summary>
        private FirmwareVersionManager m_versionManager;
        private List<RadioFirmwareVersion> m_firmwareVersions = new List<RadioFirmwareVersion>();
        /// <summary>
        /// RNDIS devices that were enabled and that the Download click disabled, kept so
        /// EnableDisabledRndisDevices can turn them back on.
        /// </summary>
        private List<string> m_enabledRndisDevices = new List<string>();
        /// <summary>
        /// Scratch list rebuilt by each EnableDisabledRndisDevices call with the RNDIS devices
        /// currently disabled.
        /// </summary>
        private List<string> m_disabledRndisDevices = new List<string>();
        /// <summary>
        /// Set by the first LoadingFirmware progress report and cleared on cancel or when all
        /// downloads finish; it switches the Download button into Cancel mode and stops removed
        /// radios from being dropped from the grid.
        /// </summary>
        private bool m_firmwareDownloadingInProgress;
        /// <summary>
        /// Set by the first InitializingFirmware report; while set, a removed radio stays listed
        /// and the Cancel button is disabled.
        /// </summary>
        private bool m_firmwareInitializingInProgress;
        /// <summary>
        /// Set when all downloads finish with radios still queued; while set, the elapsed-time
        /// timer advances the bar and discovery completion finalises the update instead of just
        /// refreshing the grid.
        /// </summary>
        private bool m_waitingForRadioDetectionToComplete;
        /// <summary>
        /// Set by a Cancel click and cleared when downloads finish, when loading starts again or
        /// when ProcessDiscoveryDone reports the abort; it blocks a second cancel and makes
        /// EnableDialogControls leave the grid rows untouched.
        /// </summary>
        private bool m_abortInProgress;
        private bool nonNumberEntered = false;
        /// <summary>
        /// Remaining initialization time in seconds captured from the first report in which every
        /// radio is initializing; zero means not yet captured and is what the first such report
        /// tests for.
        /// </summary>
        private int m_expectedDuration;
        private Thread m_worker;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonDownload;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.LinkLabel linkLabelSelectAll;
        private System.Windows.Forms.Label selectLabel;
        private System.Windows.Forms.LinkLabel linkLabelSelectNone;
        private TorteMex.PPS.UI.Core.DataGridViewEx dataGridViewRadios;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Button buttonFirmwareBrowse;
        private System.Windows.Forms.Label textBoxWarningLabel;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.TextBox textBoxNotify;
        private System.Windows.Forms.Label labelElapsedTime;
        private System.Windows.Forms.CheckBox checkBoxDownload;
        private System.Windows.Forms.CheckBox checkBoxInitialize;
        private System.Windows.Forms.CheckBox checkBoxDetect;
        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.GroupBox groupBoxDiagnostics;
        private System.Windows.Forms.CheckBox checkBoxDownloadLog;
        private System.Windows.Forms.ListBox listBoxVersions;
        private System.Windows.Forms.GroupBox groupBoxFirmwareVersions;
        private System.Windows.Forms.Label labelStartTime;
        private System.Windows.Forms.TextBox firmwareVersionWarningTextBox;
        private System.Windows.Forms.GroupBox groupBoxAuthentication;
        private System.Windows.Forms.Button buttonEnterPassword;
        private System.Windows.Forms.Button buttonRescanRadios;
        private System.Windows.Forms.Label textBoxProgressLabel;
        private System.Windows.Forms.Timer elapsedTimeTimer;
        private System.Windows.Forms.Timer BatteryLevelTimer;
        private System.Windows.Forms.CheckBox checkBoxMonitorBatteryLevel;
        private System.Windows.Forms.PictureBox pictureBoxWarning;
        private System.Windows.Forms.Label labelDiagnostics;
        private System.Windows.Forms.Button buttonOpenLog;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Timer discoveryTimer;
        private System.Windows.Forms.ToolTip toolTipDiagnostics;
        private System.Windows.Forms.Label labelPortDelay;
        private System.Windows.Forms.Label labelPacketTime;
        private TorteMex.PPS.UI.Core.DataGridViewExCheckBoxColumn SelectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PortNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ConnectionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn BatteryLevelColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SerialNumberColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn CurrentRoleIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FirmwareVersionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn StatusColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TimeColumn;
        private System.Windows.Forms.Label labelInitialDelay;
        private System.Windows.Forms.Label labelMaxWait;
        private System.Windows.Forms.NumericUpDown numericUpDownMaxWait;
        private System.Windows.Forms.NumericUpDown numericUpDownInitialDelay;
        private System.Windows.Forms.NumericUpDown numericUpDownPortDelay;
        private System.Windows.Forms.NumericUpDown numericUpDownPacketTime;

        #region DevBroadcastPort
        /// <summary>
        /// DevBroadcastPort
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastPort
        {
            /// <summary>
            /// These three 32-bit fields mirror the header of the Windows DEV_BROADCAST_PORT
            /// structure; only the struct's size (12 bytes) is used, as the offset from LParam at
            /// which WndProc reads the port name.
            /// </summary>
            private int m_dbcpSize;
            private int m_dbcpDevicetype;
            private int m_dbcvReserved;
        }
        #endregion DevBroadcastPort

        /// <summary>
        /// Per-port snapshot of the user-visible row state, taken before DisplayRadios clears the
        /// grid and restored onto the matching port after the rebuild.
        /// </summary>
        private struct RadioSelectionDetails
        {
            public bool Selected;
            public string Status;
            public string StatusErrorText;
            public string Time;
        }

        /// <summary>
        /// Constructs a form for downloading new radio firmware
        /// </summary>
        public FirmwareDownloadToolDlg(FirmwareDownloadTool downloadTool)
        {
            // Must come first: every statement below sets properties on controls that
            // InitializeComponent creates.
            InitializeComponent();

            IPlatformServiceResolver services = downloadTool.PlatformServices;
            // Kept for checkBoxDownloadLog_CheckedChanged, which opens the log file in this
            // folder.
            m_cpaApplicationDataPath = services.ApplicationInfoProvider.CommonApplicationDataFolderPath;

            folderBrowserDialog1.Description = Properties.Resources.SelectDirectory;
            folderBrowserDialog1.ShowNewFolderButton = false;
            StringBuilder selectedPath = new StringBuilder();
            // The 32-bit program files folder is preferred when set, otherwise the native one; if
            // neither variable exists the path starts with the backslash of the fixed firmware
            // subfolder appended below.
            string env32 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            string env64 = System.Environment.GetEnvironmentVariable("ProgramFiles");
            if (!string.IsNullOrEmpty(env32))
            {
                selectedPath.Append(env32);
            }
            else if (!string.IsNullOrEmpty(env64))
            {
                selectedPath.Append(env64);                
            }
            selectedPath.Append("\\Jalvelin RF Communications\\SPR Utility Software\\firmware");
            folderBrowserDialog1.SelectedPath = selectedPath.ToString();

            // The password starts empty; the discovery engine and version manager receive copies
            // before each use, so a change made in PasswordDialog reaches the engine only at the
            // next authentication.
            SprPassword = string.Empty;
            m_attachedRadios = new SPRPortCollection();
            m_discoveryActionCompletedDelegate = new DiscoveryActionCompletedDelegate(this.DiscoveryActionCompleted);
            m_discoveryInfoReceivedDelegate = new DiscoveryInfoReceivedDelegate(this.DiscoveryInfoReceived);
            // Sharing m_attachedRadios lets the engine mark ports authenticated and fill in their
            // details directly on the collection the grid is built from.
            m_discoveryEngine = new DiscoveryEngine(m_attachedRadios);
            // Both engine events are raised on the engine's thread; their handlers only forward
            // through Invoke.
            m_discoveryEngine.RadioInfoRetrieved += DiscoveryEngine_RadioInfoRetrieved;
            m_discoveryEngine.ActionCompleted += DiscoveryEngine_ActionCompleted;

            m_discoveryStatusForm = new EngineStatusForm(m_discoveryEngine);
            m_discoveryStatusForm.Text = Properties.Resources.FirmwareDownloadTool;
            m_discoveryErrorForm = new EngineStatusForm(m_discoveryEngine);
            m_discoveryErrorForm.Text = Properties.Resources.FirmwareDownloadTool;
            // Makes the error window half again as wide as the status window, e.g. 400 px becomes
            // 600 px.
            m_discoveryErrorForm.Width = m_discoveryStatusForm.Width + (m_discoveryStatusForm.Width / 2);
            m_discoveryEngine.SprPassword = SprPassword;
            progressPanel.Visible = false;

            // All manager events are raised from the download thread started in
            // ButtonDownload_Click, so each handler below wraps its work in Invoke.
            m_downloadManager = new FirmwareDownloadManager();
            m_downloadManager.DownloadCompleted += this.DownloadManager_DownloadCompleted;
            m_downloadManager.DownloadProgress += this.DownloadManager_DownloadProgress;
            m_downloadManager.DownloadError += this.DownloadManager_DownloadError;
            m_downloadManager.DownloadCanBeCanceled += this.DownloadManager_DownloadCanBeCanceled;
            m_downloadManager.DownloadCanceled += this.DownloadManager_DownloadCanceled;
            m_downloadManager.AllDownloadsFinished += this.DownloadManager_AllDownloadsFinished;
        }



        /// <summary>
        /// Gets or sets the SPR password.
        /// </summary>
        /// <value>The SPR password.</value>
        private string SprPassword { get; set; }



        /// <summary>
        /// Handles window close requests and serial port arrival and removal notifications.
        /// </summary>
        /// <param name="m">Windows message.</param>
        protected override void WndProc(ref Message m)
        {
            // Close requests and device-change notifications are handled here; any other message
            // goes to the base window procedure.
            switch (m.Msg)
            {
                // When the close button is disabled, as during programming, the message is
                // swallowed so the dialog cannot be closed by the system menu or Alt+F4; when
                // allowed, Cleanup releases timers, devices and event handlers before the base
                // procedure closes the window.
                case WM_CLOSE:
                    // The dialog may only close while the close button is enabled.
                    if (buttonClose.Enabled)
                    {
                        Cleanup();
                        base.WndProc(ref m);
                    }
                    break;

                // Device-change messages are consumed here and never passed to the base procedure.
                case WM_DEVICECHANGE:
                    // For WM_DEVICECHANGE the event code arrives in WParam and a pointer to a
                    // DEV_BROADCAST header in LParam.
                    int deviceEvent = m.WParam.ToInt32();
                    if (deviceEvent == DBT_DEVICEARRIVAL || deviceEvent == DBT_DEVICEREMOVECOMPLETE)
                    {
                        string portName = string.Empty;
                        // Offset 4 skips the 32-bit size field and reads the device-type field of
                        // the broadcast header.
                        int deviceType = Marshal.ReadInt32(m.LParam, 4);
                        if (deviceType == DBT_DEVTYP_PORT)
                        {
                            // For non-port devices portName stays empty, and the empty name is
                            // still passed to SPRAttached or SPRRemoved below.
                            portName = Marshal.PtrToStringUni(IntPtr.Add(m.LParam, Marshal.SizeOf(typeof(DevBroadcastPort))));
                        }

                        if (deviceEvent == DBT_DEVICEARRIVAL)
                        {
                            // Only application ports known to the collection get the one-second
                            // pause, which blocks the UI thread for that second before the manager
                            // is told the radio is back.
                            if (m_attachedRadios.IsAppPort(portName))
                            {
                                LogProvider.LogProviderSingleton.AppendLineToLog(string.Format("Application port {0} arrived at {1}.  Delay 1 second.", portName, System.DateTime.Now.ToString("T")));
                                Thread.Sleep(1000);
                                // The manager is signalled only while it still holds queued
                                // radios; an idle manager has no worker waiting for the port.
                                if (m_downloadManager.Count > 0)
                                {
                                    m_downloadManager.SignalReconnectedRadio(portName);
                                }
                            }
                            // Runs for every arrival, including ports that are not application
                            // ports, so the collection can record them.
                            SPRAttached(portName);
                        }
                        else
                        {
                            SPRRemoved(portName);
                        }
                    }
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Handles the Load event of the PluginHost control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FirmwareDownloadToolDlg_Load(object sender, EventArgs e)
        {
            // Looks for running processes with a given name whose main window carries a given
            // title; if any exist the user chooses between closing them, after which each is asked
            // to close and waited on with no time limit, or closing this dialog.
            Process[] suspcProcesses = Process.GetProcessesByName("SUSPC").Where(proc => proc.MainWindowTitle == "SPR Utility Software").ToArray();
            if (suspcProcesses.Count() > 0)
            {
                DialogResult result = MessageBox.Show(Properties.Resources.CloseSusMessage, Properties.Resources.CloseSusTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result == DialogResult.OK)
                {
                    foreach (Process process in suspcProcesses)
                    {
                        process.CloseMainWindow();
                        process.WaitForExit();
                    }
                    LoadForm();
                }
                else
                {
                    // Declining closes this dialog from inside its own Load event, so LoadForm
                    // never runs.
                    this.Close();
                }
            }
            else
            {
                LoadForm();
            }
        }

        /// <summary>
        /// Resets the display, scans for radios and loads the firmware versions; called once from
        /// the Load event after any conflicting process is dealt with.
        /// </summary>
        private void LoadForm()
        {
            labelElapsedTime.Text = string.Empty;
            labelStartTime.Text = string.Empty;
            labelDiagnostics.Text = string.Empty;
            textBoxWarningLabel.Visible = false;
            textBoxProgressLabel.Visible = false;
            textBoxProgressLabel.Text = string.Empty;
            pictureBoxWarning.Visible = false;
            firmwareVersionWarningTextBox.Visible = false;
            m_firmwareInitializingInProgress = false;
            m_firmwareDownloadingInProgress = false;
            m_waitingForRadioDetectionToComplete = false;
            checkBoxMonitorBatteryLevel.Enabled = true;
            // Setting Checked to true then false raises CheckedChanged twice, subscribing and then
            // unsubscribing the battery handlers; the second pass stops the timer and marks every
            // battery cell as not being updated, which a single assignment of false to an already
            // unchecked box would not do.
            checkBoxMonitorBatteryLevel.Checked = true;
            checkBoxMonitorBatteryLevel.Checked = false;
            // The diagnostics group starts hidden, so the form gives up half its height (28 px for
            // the 56 px group); the hidden key chord on the Rescan button adds it back.
            this.Height -= (groupBoxDiagnostics.Height / 2);
            // Scans and starts authentication before the version list exists; EnableDialogControls
            // must come after PopulateFirmwareVersionListBox because its eligibility check uses
            // the version manager that method creates.
            RescanAttachedRadios(true);
            PopulateFirmwareVersionListBox();
            EnableDialogControls(true);
        }

        /// <summary>
        /// Handles the Click event of the buttonDownload control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ButtonDownload_Click(object sender, EventArgs e)
        {
            try
            {
                // The button's caption doubles as its mode: it reads Download when idle and is
                // switched to Cancel by the first LoadingFirmware progress report.
                if (buttonDownload.Text == Properties.Resources.Download)
                {
                    ClearProgressControls();
                    // Copies each row's Select value onto its port and stores the port in row.Tag;
                    // the loop below reads both.
                    CopyDownloadSelectionsToAttachedRadios();
                    if (m_attachedRadios.AnySelected())
                    {
                        DialogResult answer = MessageBox.Show(Properties.Resources.DownloadProceed, Properties.Resources.UpdateRadioFirmware, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (answer == DialogResult.Yes)
                        {
                            // Guards against starting a second download while the first is still
                            // loading.
                            if (!m_firmwareDownloadingInProgress)
                            {
                                StringBuilder msg = new StringBuilder(Properties.Resources.DownloadingStarted);
                                msg.Append(System.DateTime.Now.ToShortTimeString());
                                textBoxNotify.Text = msg.ToString();
                                m_radioProgress.Clear();

                                FirmwareVersion firmwareVersion = listBoxVersions.SelectedItem as FirmwareVersion;
                                List<FirmwareFile> firmwareFile = m_versionManager.GetFirmwareFiles(firmwareVersion);
                                var firmwareFilename = firmwareFile[0]; 

                                // Clears workers and unexpected arrivals left from a previous run,
                                // so Count below reflects only the radios queued now.
                                m_downloadManager.ClearWorkerList();
                                m_downloadManager.UnexpectedArrivals.Clear();
                                // Loader timing comes from the diagnostics spinners (designer
                                // defaults 20 ms port delay and 240 ms packet time) and is stored
                                // statically, so it applies to every radio in this run.
                                RadioFirmwareLoader.HostDelay = Decimal.ToInt32(numericUpDownPortDelay.Value);
                                RadioFirmwareLoader.PacketTime = Decimal.ToInt32(numericUpDownPacketTime.Value);

                                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                                {
                                    SPRPort sprPort = row.Tag as SPRPort;
                                    // Only selected rows whose version cell holds a parsed
                                    // RadioFirmwareVersion are considered; rows showing an
                                    // unrecognized version string are skipped.
                                    if (sprPort.IsSelected == true &&
                                        row.Cells[FirmwareVersionColumn.Index].Value is RadioFirmwareVersion)
                                    {
                                        // Un-bold the firmware version.
                                        row.Cells[FirmwareVersionColumn.Index].Style.Font =
                                            new Font(dataGridViewRadios.Font, FontStyle.Regular);
                                        row.Cells[FirmwareVersionColumn.Index].ToolTipText = String.Empty;
                                        row.Cells[StatusColumn.Index].Value = String.Empty;
                                        row.Cells[TimeColumn.Index].Value = String.Empty;

                                        FirmwareVersion radioFirmwareVersion =
                                            row.Cells[FirmwareVersionColumn.Index].Value as FirmwareVersion;
                                        // A null task list means the version manager knows no
                                        // upgrade path from the radio's version to the target, and
                                        // the radio is not queued.
                                        List<FirmwareDownloadTask> downloadTaskList =
                                            m_versionManager.GetUpgradeTasks(radioFirmwareVersion, firmwareVersion);
                                        if (downloadTaskList != null)
                                        {
                                            // Builds the lookup key "<radio version>-><target
                                            // version>" from the two versions' string forms; the
                                            // same key format is used by the status pane and the
                                            // eligibility check.
                                            StringBuilder sb = new StringBuilder();
                                            sb.Append(radioFirmwareVersion);
                                            sb.Append("->");
                                            sb.Append(firmwareVersion);

                                            // A radio is queued only when the key maps to at least
                                            // one firmware file; its progress entry is seeded with
                                            // zero bytes of the first file's length so the
                                            // combined minimum in DownloadManager_DownloadProgress
                                            // starts at zero for it.
                                            if (m_versionManager.FirmwareFilesToDownload(sb.ToString()) != null && m_versionManager.FirmwareFilesToDownload(sb.ToString()).Count > 0)
                                            {
                                                m_downloadManager.AddRadio(sprPort.PortName, downloadTaskList);
                                                FirmwareFile firmwareFileToDownload = m_versionManager.FirmwareFilesToDownload(sb.ToString())[0];
                                                m_radioProgress.Add(sprPort.PortName,
                                                    new FWLoadProgressEventArgs(
                                                        sprPort.PortName,
                                                        FWLoadProgressEventArgs.OperationType.UnknownOperation,
                                                        firmwareFileToDownload.FilePath,
                                                        0, firmwareFileToDownload.FileBuffer.Length,
                                                        TimeSpan.MinValue, TimeSpan.MinValue, TimeSpan.MinValue));
                                            }
                                        }

                                        // Refreshes the diagnostics label and tooltip with how the
                                        // firmware file was chosen, once for each selected row.
                                        SetDiagnosticsLabelText();
                                    }
                                }

                                // When no radio was queued, nothing is disabled and only a notice
                                // is shown.
                                if (m_downloadManager.Count > 0)
                                {
                                    EnableDialogControls(false);
                                    // Each RNDIS device that is currently enabled is disabled and
                                    // recorded, so the same devices can be re-enabled after
                                    // programming; if a Win32Exception stops the loop, the devices
                                    // disabled before it stay recorded and only a status message
                                    // is shown.
                                    m_enabledRndisDevices.Clear();
                                    try
                                    {
                                        int deviceCount = DeviceHelper.CountRndisDevices();
                                        if (deviceCount > 0)
                                        {
                                            for (int nIndex = 0; nIndex < deviceCount; nIndex++)
                                            {
                                                string device = DeviceHelper.GetRndisDeviceValue(nIndex);
                                                var devInst = DeviceHelper.GetRndisDevInst(device);
                                                if (DeviceHelper.IsDeviceEnabled(devInst))
                                                {
                                                    DeviceHelper.SetRndisDeviceEnabled(device, false);
                                                    m_enabledRndisDevices.Add(device);
                                                }
                                            }
                                        }
                                    }
                                    catch(Win32Exception)
                                    {
                                        StringBuilder status = new StringBuilder();
                                        status.Append(Properties.Resources.RNDISDeviceError);
                                        toolStripStatusLabel1.Text = status.ToString();
                                    }
                                    // Battery polling is suspended for the whole programming run.
                                    DisableBatteryMonitor();
                                    // StartDownload runs on its own thread, which is why every
                                    // manager event handler marshals back with Invoke.
                                    Thread worker = new Thread(new ThreadStart(m_downloadManager.StartDownload));
                                    worker.Start();
                                    string downloadStarted = Properties.Resources.Started + DateTime.Now.ToShortTimeString();
                                    textBoxNotify.Text = downloadStarted + Properties.Resources.FiveMinuteWarning;
                                    labelStartTime.Text = downloadStarted;
                                    // Restarted here and stopped only in
                                    // FirmwareUpdatedAndRadioDetected once every queued radio has
                                    // been detected again.
                                    m_stopWatch.Reset();
                                    m_stopWatch.Start();
                                    textBoxProgressLabel.ForeColor = Color.Black;
                                    textBoxProgressLabel.Text = Properties.Resources.Downloading;
                                    textBoxProgressLabel.Visible = true;
                                }
                                else
                                {
                                    StringBuilder noDownloadRequired = new StringBuilder(Properties.Resources.NothingToDownload);
                                    noDownloadRequired.Append(System.DateTime.Now.ToShortTimeString());
                                    textBoxNotify.Text = noDownloadRequired.ToString();
                                }
                            }
                        }
                    }
                }
                else if (buttonDownload.Text == Properties.Resources.Cancel)
                {
                    // The warning prompt appears only while firmware is downloading; during
                    // initialization or detection the cancel proceeds without asking, and the
                    // prompt defaults to No.
                    var result = DialogResult.Yes;
                    if (m_firmwareDownloadingInProgress)
                    {
                        var longMessage = new StringBuilder();
                        var shortMessage = new StringBuilder();
                        longMessage.Append(Properties.Resources.Warning);
                        longMessage.Append(Properties.Resources.ProgrammingInProgress);
                        longMessage.Append(Environment.NewLine);
                        longMessage.Append(Environment.NewLine);
                        longMessage.Append(Properties.Resources.ReentryWarning);
                        shortMessage.Append(Properties.Resources.ProgramWarning);
                        longMessage.Append(Environment.NewLine);
                        longMessage.Append(Environment.NewLine);
                        longMessage.Append(Properties.Resources.CancelProgrammingQuestion);
                        result = MessageBox.Show(this, longMessage.ToString(), shortMessage.ToString(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    }
                    if (result == DialogResult.No)
                    {
                        // Keeps the dialog open if it was shown modally, since the Download button
                        // is also the form's accept button.
                        this.DialogResult = DialogResult.None;
                    }
                    else if (!m_abortInProgress)
                    {
                        m_abortInProgress = true;
                        if (m_downloadManager != null)
                        {
                            m_downloadManager.CancelAllDownloads();
                            EnableDialogControls(false);
                            DisableBatteryMonitor();
                            buttonClose.Enabled = false;
                        }

                        if (m_discoveryEngine != null)
                        {
                            m_discoveryEngine.Abort();
                        }
                    }
                }
            }
            catch (Exception eDownload)
            {
                toolStripStatusLabel1.Text = eDownload.Message;
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonFirmwareFileBrowse control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">E</param>
        private void ButtonFirmwareBrowse_Click(object sender, EventArgs e)
        {
            // Pointing the version manager at a new folder changes the versions it offers, so the
            // list is rebuilt and its last entry, the highest in the list's sorted order, is
            // selected.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                progressPanel.Visible = false;

                try
                {
                    toolStripStatusLabel1.Text = string.Format(Properties.Resources.FirmwarePath, folderBrowserDialog1.SelectedPath);
                    m_versionManager.FirmwareFileFolderPath = folderBrowserDialog1.SelectedPath;
                    listBoxVersions.Items.Clear();
                    foreach (FirmwareVersion version in m_versionManager.AvailableVersions)
                    {
                        listBoxVersions.Items.Add(version);
                    }

                    if (listBoxVersions.Items.Count > 0)
                    {
                        listBoxVersions.SelectedItem = listBoxVersions.Items[listBoxVersions.Items.Count - 1];
                    }
                }
                catch (Exception)
                {
                    toolStripStatusLabel1.Text = string.Empty;
                    m_discoveryErrorForm.StatusMessage = Properties.Resources.FailureSelectingFirmwareFilePath;
                    m_discoveryErrorForm.ShowDialog(this);
                }
            }
        }

        private void ButtonRescan_Click(object sender, EventArgs e)
        {
            // Only the exact Shift+Ctrl+Alt combination toggles diagnostics; any other click
            // rescans.
            if (Control.ModifierKeys == (Keys.Shift | Keys.Control | Keys.Alt))
            {
                // Undocumented feature.  Use a keyboard chord to toggle the visibility of the diagnostics group box.
                groupBoxDiagnostics.Visible = !groupBoxDiagnostics.Visible;
                if (groupBoxDiagnostics.Visible)
                {
                    // Grows or shrinks the form by half the group's height, matching the reduction
                    // made in LoadForm.
                    this.Height += (groupBoxDiagnostics.Height / 2);
                }
                else
                {
                    this.Height -= (groupBoxDiagnostics.Height / 2);
                }
                // Reapplies the log checkbox state, so showing or hiding the group reopens or
                // closes the log accordingly.
                checkBoxDownloadLog_CheckedChanged(checkBoxDownloadLog, e);
            }
            else
            {
                SetToolStripStatusLabelText();
                // Statuses on ports and in every grid row are cleared before the rescan so stale
                // results do not survive it.
                m_attachedRadios.ClearStatus();
                ClearStatusInDataGridViewRadios(null);
                ClearProgressControls();
                // A true result means discovery was started; the button stays disabled until
                // discovery completion re-enables the dialog controls.
                if (this.RescanAttachedRadios(true))
                {
                    buttonRescanRadios.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonEnterPassword control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ButtonEnterPassword_Click(object sender, EventArgs e)
        {
            // The radios are rescanned and re-authenticated whether the password dialog was
            // confirmed or cancelled.
            this.PasswordDialog();
            this.RescanAttachedRadios(true);
        }



        /// <summary>
        /// Handles the Click event of the buttonClose control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Cleanup();
        }

        /// <summary>
        /// Select all radios.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void LinkLabelSelectAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SelectAllRadios();
        }

        /// <summary>
        /// Deselect all radios.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void LinkLabelSelectNone_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clears the Select cell of every row, including rows that are read-only.
            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                row.Cells[SelectColumn.Index].Value = false;
            }
        }

        /// <summary>
        /// Responds to any value change in the data grid view.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void dataGridViewRadios_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Changes in header cells report row index -1 and are ignored.
            if (e.RowIndex != -1)
            {
                // Prevent reentrancy in the CellValueChanged event handler.
                dataGridViewRadios.CellValueChanged -= dataGridViewRadios_CellValueChanged;

                if (e.ColumnIndex == SelectColumn.Index)
                {
                    // A radio has been selected or deselected.
                    this.EnableDialogControls(true);
                }

                // Allow CellValueChanged event handling again.
                dataGridViewRadios.CellValueChanged += dataGridViewRadios_CellValueChanged;
            }
        }

        /// <summary>
        /// Event handler to gracefully ignore data grid view managed exceptions.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">event arguments.</param>
        private void dataGridViewRadios_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Cancel keeps the cell's previous value, and ThrowException=false stops the grid
            // raising its own error dialog.
            try
            {
                e.Cancel = true;
                e.ThrowException = false;
                // The message box appears when the event carries an exception or the row has no
                // error text yet; since ErrorText is set below, repeated exception-less errors on
                // the same row are silent.
                if (dataGridViewRadios.Rows[e.RowIndex].ErrorText == string.Empty || e.Exception != null)
                {
                    string errMsg;
                    if (e.Exception == null)
                    {
                        errMsg = Properties.Resources.BadValue;
                    }
                    else
                    {
                        errMsg = e.Exception.Message;
                        // A FormatException wrapped in a TargetInvocationException gets the
                        // friendlier bad-format text instead of the reflection message.
                        if (e.Exception is TargetInvocationException && e.Exception.InnerException is FormatException)
                        {
                            errMsg = Properties.Resources.BadValueFormat;
                        }
                    }
                    dataGridViewRadios.Rows[e.RowIndex].ErrorText = errMsg;
                    MessageBox.Show(errMsg + Properties.Resources.RestorePreviousValue, Properties.Resources.BadValueCaption);
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(Properties.Resources.UnexpectedStatusMessage, x.Message);
            }
        }

        /// <summary>
        /// Paints over the left of the progress-panel check boxes: Checked draws a check mark,
        /// Unchecked an arrow for the running phase, and Indeterminate a background-coloured square
        /// that blanks the area; the image is four fifths of the height, e.g. a 20 px box gives a
        /// 16 px image and an arrow offset of (20-16)/2+1 = 3 px.
        /// </summary>
        private void checkBoxTransfer_Paint(object sender, PaintEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            Size imageSize = new Size(4 * cb.Height / 5, 4 * cb.Height / 5);
            int padding = (cb.Height - imageSize.Height) / 2 + 1;
            if (cb.CheckState == CheckState.Checked)
            {
                e.Graphics.DrawImageUnscaled(GetCheckMark(cb, imageSize.Height), 0, 0);
            }
            else if (cb.CheckState == CheckState.Unchecked)
            {
                e.Graphics.DrawImageUnscaled(GetRightArrow(cb, imageSize.Height), 0, padding);
            }
            else
            {
                using (SolidBrush bgBrush = new SolidBrush(cb.BackColor))
                {
                    e.Graphics.FillRectangle(bgBrush, 0, 0, imageSize.Width, imageSize.Height); 
                }
            }
        }

        /// <summary>
        /// The initialize and detect boxes share the same painter.
        /// </summary>
        private void checkBoxInitialize_Paint(object sender, PaintEventArgs e)
        {
            checkBoxTransfer_Paint(sender, e);
        }

        private void checkBoxDetect_Paint(object sender, PaintEventArgs e)
        {
            checkBoxTransfer_Paint(sender, e);
        }

        string m_cpaApplicationDataPath = null;
        /// <summary>
        /// Logging goes through the global LogProvider.LogProviderSingleton, so every
        /// AppendLineToLog call in this form follows this checkbox: checked opens a file logger in
        /// the application data folder, unchecked closes it and installs a DummyLogProvider.
        /// </summary>
        private void checkBoxDownloadLog_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.Checked)
            {
                this.buttonOpenLog.Enabled = true;
                LogProvider.LogProviderSingleton = new LogProvider(m_cpaApplicationDataPath, LOG_FILE_NAME, true);
            }
            else
            {
                this.buttonOpenLog.Enabled = false;
                LogProvider.LogProviderSingleton.CloseTheLog();
                LogProvider.LogProviderSingleton = new DummyLogProvider();
            }
        }
       
        private void buttonOpenLog_Click(object sender, EventArgs e)
        {
            // Opens the log file with whatever program the shell associates with it; nothing
            // happens when the provider reports no file.
            string logFileSpec = LogProvider.LogProviderSingleton.GetLogFileSpec();
            if (!string.IsNullOrEmpty(logFileSpec))
            {
                Process.Start(logFileSpec);
            }
        }

        /// <summary>
        /// Handles the Tick event of the updateElapsedTimeDuringDownloadTimer control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ElapsedTimeUpdate_Tick(object sender, EventArgs e)
        {
            // Ticks once a second but only does work while waiting for programmed radios to
            // reappear; the timer is started by DownloadManager_AllDownloadsFinished and stopped
            // by MarkProgressPanelAsComplete.
            if (m_downloadManager != null)
            {
                if (m_waitingForRadioDetectionToComplete)
                {
                    StringBuilder sb = new StringBuilder(Properties.Resources.ElapsedTime);
                    if (m_stopWatch.Elapsed.Hours > 0)
                    {
                        sb.AppendFormat(Properties.Resources.HoursFormat, m_stopWatch.Elapsed.Hours);
                    }

                    // The bar, reset to 0 with a maximum of 100 when downloads finished, advances
                    // 2 per tick, so it fills after 50 ticks (about 50 s); from then on every tick
                    // with radios still queued starts another authentication pass.
                    if (progressBar1.Value < progressBar1.Maximum)
                    {
                        progressBar1.Value = progressBar1.Value + 2;
                    }
                    else
                    {
                        if (m_downloadManager.Count > 0)
                        {
                            string strWarn = Properties.Resources.ProgressBarTimerExpired;
                            LogProvider.LogProviderSingleton.AppendLineToLog(strWarn);

                            // Prepare to Reauthenticate radios that have lost communication.
                            m_numberUnauthenticatedRadios = m_attachedRadios.CountActiveNotAuthenticated;
                            if (m_numberUnauthenticatedRadios > 0)
                            {
                                if (!m_discoveryStatusForm.Visible)
                                {
                                    m_discoveryStatusForm.Show(this);
                                }
                                m_discoveryEngine.SprPassword = this.SprPassword;
                                m_discoveryEngine.AuthenticateAndIdentifyRadios();
                            }
                        }
                    }
                    // Elapsed time comes from the stopwatch started at the Download click, so it
                    // covers the whole run rather than only the detection phase.
                    sb.AppendFormat(Properties.Resources.MinutesSecondsFormat, m_stopWatch.Elapsed.Minutes, m_stopWatch.Elapsed.Seconds);
                    labelElapsedTime.Text = sb.ToString();
                }
            }
        }

        /// <summary>
        /// Handles CellPainting event of the dataGridViewRadios control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void dataGridViewRadios_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Draw a connection indicator in lieu of the plain text string.
            if (e.ColumnIndex == ConnectionColumn.Index && e.RowIndex >= 0)
            {
                // Connection, battery and status cells are owner-drawn; every other cell uses the
                // grid's default painting.
                DisplayConnectionStatus(e);
            }
            else if (e.ColumnIndex == BatteryLevelColumn.Index && e.RowIndex >= 0)
            {
                DisplayBatteryLevel(e);
            }
            else if (e.ColumnIndex == StatusColumn.Index && e.RowIndex >= 0 && e.ErrorText.Trim().Length == 0)
            {
                // Status cells carrying error text are left to default painting so the grid's
                // error icon still appears.
                DisplayTransferProgress(e);
            }
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure to open help is only traced, not shown to the user.
                Help.ShowHelp(this, Properties.Resources.ApplicationHelpNamespace, HelpNavigator.KeywordIndex, Properties.Resources.HelpFirmwareDownloadKeywordIndex);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error launching Application Help.");
                Trace.WriteLine(ex.ToString());
            }
        }

        private void dataGridViewRadios_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicking a version cell of a selected row, while versions are listed, shows the
            // firmware file that would be downloaded; any other click restores the folder path in
            // the status strip.
            if (e.ColumnIndex == FirmwareVersionColumn.Index)
            {
                try
                {
                    if (listBoxVersions.Items.Count > 0 && e.RowIndex >= 0 && (bool)dataGridViewRadios.Rows[e.RowIndex].Cells[SelectColumn.Index].Value)
                    {
                        FirmwareVersion sprFirmwareVersion = listBoxVersions.SelectedItem as FirmwareVersion;
                        FirmwareVersion radioFirmwareVersion = dataGridViewRadios.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as FirmwareVersion;
                        DisplayFirmwareFileToDownloadInStatusPane(sprFirmwareVersion, radioFirmwareVersion);
                    }
                    else
                    {
                        SetToolStripStatusLabelText();
                    }
                }
                catch (Exception ex)
                {
                    toolStripStatusLabel1.Text = ex.Message;
                }
            }
            else
            {
                SetToolStripStatusLabelText();
            }
        }

        /// <summary>
        /// Each cell's Selected state is stored in alreadyChanged; the first selected cell found in
        /// a selected row shows that row's file in the status strip and ends both loops, then the
        /// Download button is re-evaluated for the new target version.
        /// </summary>
        private void listBoxVersions_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                bool alreadyChanged = false;
                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    if ((bool)row.Cells[SelectColumn.Index].Value)
                    {
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            if (alreadyChanged = cell.Selected)
                            {
                                FirmwareVersion sprFirmwareVersion = listBoxVersions.SelectedItem as FirmwareVersion;
                                FirmwareVersion radioFirmwareVersion = row.Cells[FirmwareVersionColumn.Index].Value as FirmwareVersion;
                                DisplayFirmwareFileToDownloadInStatusPane(sprFirmwareVersion, radioFirmwareVersion);
                                break;
                            }
                        }

                        if (alreadyChanged)
                        {
                            break;
                        }
                    }
                }
                buttonDownload.Enabled = IsSelectedFirmwareVersionEligible();
            }
            catch (Exception exc)
            {
                // Any failure disables Download rather than leaving it enabled for an unchecked
                // version.
                toolStripStatusLabel1.Text = exc.Message;
                buttonDownload.Enabled = false;
            }
        }

        /// <summary>
        /// Acts as a one-shot delay: it disables itself first and then starts an authentication
        /// pass only when no download is in progress or queued and some active radio is still
        /// unauthenticated.
        /// </summary>
        private void discoveryTimer_Tick(object sender, EventArgs e)
        {
            discoveryTimer.Enabled = false;
            if (!m_firmwareDownloadingInProgress && m_downloadManager.Count == 0)
            {
                if (m_attachedRadios.Any(port => port.IsActive && !port.IsAuthenticated))
                {
                    DisableBatteryMonitor();

                    m_numberUnauthenticatedRadios = m_attachedRadios.CountActiveNotAuthenticated;
                    if (!m_discoveryStatusForm.Visible)
                    {
                        m_discoveryStatusForm.Show(this);
                    }
                    m_discoveryEngine.SprPassword = this.SprPassword;
                    m_discoveryEngine.AuthenticateAndIdentifyRadios();
                }
            }
        }

        private void textBoxDelay_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDown(e);
        }

        private void TextBoxKeyDown(KeyEventArgs e)
        {
            nonNumberEntered = false;
            if ((e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9))
            {
                if ((e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9))
                {
                    if (e.KeyCode != Keys.Back)
                    {
                        nonNumberEntered = true;
                    }
                }
            }
            if (Control.ModifierKeys == Keys.Shift)
            {
                nonNumberEntered = true;
            }
        }

        private void textBoxDelay_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBoxKeyPress(e);
        }

        private void TextBoxKeyPress(KeyPressEventArgs e)
        {
            if (nonNumberEntered == true)
            {
                // Stop the character from being entered into the control since it is non-numerical.
                e.Handled = true;
                System.Console.Beep();
            }
        }



        /// <summary>
        /// Hadle SPR being removed from system.
        /// </summary>
        /// <param name="portName">of SPR being removed.</param>
        private void SPRRemoved(string portName)
        {
            // The manager releases its handle on the port before the grid and collection react to
            // the removal.
            if (m_downloadManager.Contains(portName))
            {
                m_downloadManager.ClosePort(portName);
            }

            StringBuilder sb = new StringBuilder("Radio ");
            sb.Append(portName);
            sb.Append(" disconnected");
            LogProvider.LogProviderSingleton.AppendLineToLog(sb.ToString());

            // Only ports already in the collection are handled; removal of unknown devices is just
            // logged.
            if (m_attachedRadios.Contains(portName))
            {
                textBoxNotify.Text = sb.ToString();

                // Mark the port (ANY port!)
                m_attachedRadios.SetInactive(portName);

                sb.Length = 0;
                sb.Append("Radio ");
                sb.Append(portName);
                sb.Append(" deactivated");
                LogProvider.LogProviderSingleton.AppendLineToLog(sb.ToString());

                // During any programming phase the port stays in the collection and the grid shows
                // it disconnected, so it can be matched when it returns; otherwise it is removed
                // outright.
                if (m_firmwareDownloadingInProgress || m_firmwareInitializingInProgress || m_waitingForRadioDetectionToComplete)
                {
                    DisplayRadios();
                }
                else
                {
                    ClearProgressControls();

                    // Remove map port from port collection.
                    m_attachedRadios.Remove(portName);

                    sb.Length = 0;
                    sb.Append("Radio ");
                    sb.Append(portName);
                    sb.Append(" removed");
                    LogProvider.LogProviderSingleton.AppendLineToLog(sb.ToString());

                    DisplayRadios();
                    buttonDownload.Enabled = IsSelectedFirmwareVersionEligible();
                    // The discovery status window is hidden when its current message mentions the
                    // removed port.
                    if (m_discoveryStatusForm.StatusMessage.Contains(portName))
                    {
                        m_discoveryStatusForm.Hide();
                    }
                }
            }
        }


        /// <summary>
        /// Hadle SPR being attached to the system.
        /// </summary>
        /// <param name="portName">of SPR being attached.</param>
        private void SPRAttached(  string portName )
        {
            // Every arrival is logged with this text, but the notify box shows it only for active
            // application ports.
            StringBuilder sb = new StringBuilder( "Radio " + portName + " reconnected." );
            LogProvider.LogProviderSingleton.AppendLineToLog( sb.ToString() );
            if( m_attachedRadios.IsActiveApplicationPort( portName ) )
            {
                textBoxNotify.Text = sb.ToString();
            }

            // Mark the port.
            bool authenticationRequired = m_attachedRadios.Add( portName );
            if( m_attachedRadios.IsActiveApplicationPort( portName ) )
            {
                LogProvider.LogProviderSingleton.AppendLineToLog( string.Format( "{0} arrived, authentication needed? {1} at {2}", portName, authenticationRequired, System.DateTime.Now.ToString("T")));
            }

            // A queued radio that comes back is dropped from the manager, so Count falls as
            // programmed radios return and reaches zero once all have.
            if (m_downloadManager.Contains(portName))
            {
                m_downloadManager.RemoveRadio(portName);
            }

            // When every remaining worker is an unexpected arrival the worker list is cleared,
            // letting Count reach zero.
            if (m_downloadManager.Count == m_downloadManager.UnexpectedArrivals.Count)
            {
                m_downloadManager.ClearWorkerList();
            }

            // Authentication starts for a newly arrived active application port that needs it,
            // only when no download is loading (or detection is being awaited) and nothing is
            // still queued; e.g. with two radios queued, the first to return leaves Count at 1 and
            // is not authenticated, the second brings Count to 0 and starts the pass.
            if (((!m_firmwareDownloadingInProgress) ||
                m_waitingForRadioDetectionToComplete)
                && (m_attachedRadios.IsActiveApplicationPort(portName) && authenticationRequired && m_downloadManager.Count == 0 ))
            {
                LogProvider.LogProviderSingleton.AppendLineToLog( string.Format( "{0} will be authenticated at {1}", portName, System.DateTime.Now.ToString("T")));
                DisableBatteryMonitor();

                // Prepare to Reauthenticate radios that have lost communication.
                m_numberUnauthenticatedRadios = m_attachedRadios.CountActiveNotAuthenticated;
                if (!m_discoveryStatusForm.Visible)
                {
                    m_discoveryStatusForm.Show(this);
                }
                m_discoveryEngine.SprPassword = this.SprPassword;
                m_discoveryEngine.AuthenticateAndIdentifyRadios();
            }
            else
            {
                if (m_attachedRadios.IsAppPort(portName))
                {
                    LogProvider.LogProviderSingleton.AppendLineToLog(string.Format("{0} will not be authenticated at {1}", portName, System.DateTime.Now.ToString("T")));
                }
            }

            // The grid is redrawn only for arrivals of active application ports.
            if (m_attachedRadios.IsActiveApplicationPort(portName))
            {
                this.DisplayRadios();
            }
        }

        /// <summary>
        /// Returns a new HW-by-HW bitmap of a check mark filled in the box's fore colour; points
        /// are scaled in units of HW/6.25 and truncated, e.g. HW=16 gives (0,10), (2,8), (5,11),
        /// (12,0), (16,0), (6,16), (3,16).
        /// </summary>
        private Bitmap GetCheckMark(CheckBox checkBox, int HW)
        {
            int Y1 = 0;
            Bitmap imgOut = new Bitmap(HW,HW);
            using (Graphics g = Graphics.FromImage(imgOut))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                using (SolidBrush backgroundBrush = new SolidBrush(checkBox.BackColor))
	            {
		            g.FillRectangle(backgroundBrush, new Rectangle(0, 0, HW, HW));
	            }
                // Y1 is fixed at 0, so the two upper points of the tick lie on the top edge.
                Point[] triangle = { 
                    new Point(0, (int)(HW * 4.25 / 6.25)),
                    new Point((int)(HW / 6.25), (int)(HW * 3.5 / 6.25)), 
                    new Point((int)(HW * 2 / 6.25), (int)(HW * 4.5 / 6.25)), 
                    new Point((int)(HW * 5 / 6.25), (int)(Y1 / 6.25)), 
                    new Point((int)(HW * 6.25 / 6.25), (int)(Y1 / 6.25)), 
                    new Point((int)(HW * 2.5 / 6.25), (int)(HW * 6.25 / 6.25)), 
                    new Point((int)(HW * 1.375 / 6.25), (int)(HW * 6.25 / 6.25)) 
                    };
                using (SolidBrush foregroundBrush = new SolidBrush(checkBox.ForeColor))
                {
                    g.FillPolygon(foregroundBrush, triangle);
                }
                g.Save();
            }
            return imgOut;
        }

        /// <summary>
        /// Returns a new HW-by-HW bitmap of a right arrow in sixteenths of HW, e.g. HW=16 gives a
        /// shaft from (0,5) to (9,9) and a head reaching (15,7); a background-coloured line is
        /// drawn along the top and left edges.
        /// </summary>
        private Bitmap GetRightArrow(CheckBox checkBox, int HW)
        {
            Bitmap imgOut = new Bitmap(HW, HW);
            using (Graphics g = Graphics.FromImage(imgOut))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                using (SolidBrush backgroundBrush = new SolidBrush(checkBox.BackColor))
	            {
		            g.FillRectangle(backgroundBrush, new Rectangle(0, 0, HW, HW));
	            }
                Point[] arrow =
                    { 
                    new Point(0, HW * 5/16),
                    new Point(HW * 9/16, HW * 5/16), 
                    new Point(HW * 9/16, HW /16), 
                    new Point(HW * 15/16, HW * 7/16), 
                    new Point(HW * 9/16, HW * 13/16), 
                    new Point(HW * 9/16, HW * 9/16), 
                    new Point(0, HW * 9/16) 
                    };
                using (SolidBrush foregroundBrush = new SolidBrush(checkBox.ForeColor))
                {
                    g.FillPolygon(foregroundBrush, arrow);
                    using (Pen backgroundPen = new Pen(checkBox.BackColor))
                    {
                        g.DrawLine(backgroundPen, 0, 0, HW, 0);
                        g.DrawLine(backgroundPen, 0, 0, 0, HW);
                        g.Save();
                    }
                }
            }
            return imgOut;
        }

        /// <summary>
        /// Draws a 16 px cable icon followed by the text; only non-empty string values are
        /// owner-drawn, and empty cells fall back to default painting.
        /// </summary>
        private void DisplayConnectionStatus(DataGridViewCellPaintingEventArgs e)
        {
            //If the value of the cell is not null nor empty
            if (!string.IsNullOrEmpty(e.Value as string))
            {
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                using (Brush ColorBrush1 = new SolidBrush(this.dataGridViewRadios.GridColor))
                {
                    using (Brush CellBackColorBrush = new SolidBrush(e.CellStyle.BackColor))
                    {
                        using (Brush CellConnectorBackColorBrush = new SolidBrush(Color.White))
                        {
                            using (Pen ColorPen = new Pen(ColorBrush1))
                            {
                                using (Pen BlackPen = new Pen(Color.Black))
                                {
                                    using (Pen CableTiePen = new Pen(Color.FromArgb(1, 81, 205)))
                                    {
                                        using (Pen DisconnectPen = new Pen(Color.FromArgb(255, 0, 0)))
                                        {
                                            //Redraw the background of the cell
                                            e.Graphics.FillRectangle(CellBackColorBrush, e.CellBounds);

                                            var iconSize = 16;
                                            // Centres the icon vertically, e.g. a 22 px high cell
                                            // gives (22-16)/2 = 3 px of padding, used on both
                                            // axes.
                                            var padding = (e.CellBounds.Height - iconSize) / 2;

                                            //Draw the split connectors
                                            var connectorRectangle = new Rectangle(e.CellBounds.X + padding, e.CellBounds.Y + padding, 4 * iconSize / 16, 4 * iconSize / 16);
                                            e.Graphics.FillRectangle(CellConnectorBackColorBrush, connectorRectangle);
                                            e.Graphics.DrawRectangle(BlackPen, connectorRectangle);
                                            // The second 4x4 connector is moved 11 px right and
                                            // down from the first, so the cable tie drawn below
                                            // joins the two.
                                            connectorRectangle.X += 12 * iconSize / 16 - 1;
                                            connectorRectangle.Y += 12 * iconSize / 16 - 1;
                                            e.Graphics.FillRectangle(CellConnectorBackColorBrush, connectorRectangle);
                                            e.Graphics.DrawRectangle(BlackPen, connectorRectangle);

                                            //Draw cable tie from split connectors
                                            e.Graphics.ResetTransform();
                                            // The translation puts the icon's top-left at the
                                            // origin so the tie and cross use icon coordinates; it
                                            // is reset before the cell borders are drawn.
                                            e.Graphics.TranslateTransform((float)e.CellBounds.X + padding, (float)e.CellBounds.Y + padding);
                                            Point[] cableTie = { 
                                                    new Point(iconSize * 4/16, iconSize * 2/16), 
                                                    new Point(iconSize * 8/16, iconSize * 2/16), 
                                                    new Point(iconSize * 8/16, iconSize * 14/16 - 1), 
                                                    new Point(iconSize * 12/16 - 1, iconSize * 14/16 - 1)
                                                };
                                            CableTiePen.Width = iconSize / 16;
                                            e.Graphics.DrawLines(CableTiePen, cableTie);

                                            // Draw a red cross over the cable when disconnected.
                                            Brush connectedJack = System.Drawing.Brushes.Black;
                                            // Only the exact Disconnected resource text draws the
                                            // red cross and turns the text red; any other
                                            // non-empty value is drawn as connected.
                                            if ((e.Value as string) == Properties.Resources.Disconnected)
                                            {
                                                DisconnectPen.Width = iconSize * 2 / 16;
                                                e.Graphics.DrawLine(DisconnectPen, iconSize * 6 / 16, iconSize * 6 / 16, iconSize * 10 / 16, iconSize * 10 / 16);
                                                e.Graphics.DrawLine(DisconnectPen, iconSize * 6 / 16, iconSize * 10 / 16, iconSize * 10 / 16, iconSize * 6 / 16);
                                                connectedJack = System.Drawing.Brushes.Red;
                                            }

                                            e.Graphics.ResetTransform();

                                            //Draw the bottom line of the cell
                                            e.Graphics.DrawLine(ColorPen, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);

                                            //Draw the right line of the cell
                                            e.Graphics.DrawLine(ColorPen, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom);

                                            if (e.Value != null)
                                            {
                                                //Draw text string.
                                                e.Graphics.DrawString((string)e.Value, e.CellStyle.Font, connectedJack, e.CellBounds.X + iconSize + 2, e.CellBounds.Y + 4, StringFormat.GenericDefault);
                                            }

                                            // Marks the cell as painted so the grid does not draw
                                            // its default content over the icon.
                                            e.Handled = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a battery icon filled to the parsed percentage, with text beside it; when the
        /// value has no parsable percentage only centred text is drawn.
        /// </summary>
        private void DisplayBatteryLevel(DataGridViewCellPaintingEventArgs e)
        {
            // Create a transform matrix to use in drawing.
            Matrix invertVertical = new Matrix(1, 0, 0, -1, e.CellBounds.X, e.CellBounds.Y + e.CellBounds.Height);

            using (Brush colorBrush1 = new SolidBrush(this.dataGridViewRadios.GridColor))
            {
                using (Brush cellBackColorBrush = new SolidBrush(e.CellStyle.BackColor))
                {
                    using (SolidBrush topBarIconBrush = new SolidBrush(Color.FromArgb(255, 101, 204, 50)))
                    {
                        using (Pen ColorPen = new Pen(colorBrush1))
                        {
                            using (Pen BlackPen = new Pen(Color.FromArgb(255, 164, 164, 163)))
                            {
                                using (Pen levelPen = new Pen(Color.Black))
                                {
                                    //Redraw the background of the cell
                                    e.Graphics.FillRectangle(cellBackColorBrush, e.CellBounds);

                                    TextFormatFlags formatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                                    e.Graphics.ResetTransform();
                                    e.Graphics.Transform = invertVertical;

                                    Font cellFont = e.CellStyle.Font;
                                    Color cellFontColor = e.CellStyle.ForeColor;

                                    //Draw individual battery icon.
                                    if (e.Value != null)
                                    {
                                        var displayPercent = 0;
                                        var offset = 0;

                                        // A leading PREFIX is skipped before parsing, e.g. "? 42%"
                                        // gives offset 2, '%' at index 4, and Substring(2, 2) =
                                        // "42".
                                        if (e.Value.ToString().StartsWith(PREFIX))
                                        {
                                            offset = PREFIX.Length;
                                        }

                                        int suffix = e.Value.ToString().IndexOf('%');
                                        int numLength = suffix - offset;

                                        // The suffix test short-circuits before Substring, so text
                                        // without '%' never reaches a negative length.
                                        if (suffix > -1 && int.TryParse(e.Value.ToString().Substring(offset, numLength), out displayPercent))
                                        {
                                            // Fill colour bands: 50% and up green, 30% to 49%
                                            // gold, 0% to 29% red, where the plus-sign pen turns
                                            // red too.
                                            if (displayPercent >= 50)
                                            {
                                                topBarIconBrush.Color = Color.FromArgb(255, 101, 204, 50);  // green
                                            }
                                            else if (displayPercent >= 30)
                                            {
                                                topBarIconBrush.Color = Color.FromArgb(255, 255, 204, 0);   // gold
                                            }
                                            else if (displayPercent >= 0)
                                            {
                                                topBarIconBrush.Color = Color.FromArgb(255, 253, 57, 10);   // red
                                                levelPen.Color = topBarIconBrush.Color;
                                            }

                                            // The outline is a square as wide as the cell is high,
                                            // with a terminal between x=7 and x=15 on its top edge
                                            // (the top once the Y axis is flipped).
                                            Point[] batteryOutline = { 
                                                new Point(1, 1),
                                                new Point(1, e.CellBounds.Height - 3), 
                                                new Point(7, e.CellBounds.Height - 3), 
                                                new Point(7, e.CellBounds.Height - 1), 
                                                new Point(15, e.CellBounds.Height - 1),
                                                new Point(15, e.CellBounds.Height - 3), 
                                                new Point(e.CellBounds.Height - 1, e.CellBounds.Height - 3), 
                                                new Point(e.CellBounds.Height - 1, 1)
                                            };
                                            GraphicsPath batteryPath = new GraphicsPath();
                                            batteryPath.AddPolygon(batteryOutline);

                                            using (PathGradientBrush batteryPathBrush = new PathGradientBrush(batteryPath))
                                            {
                                                batteryPathBrush.CenterColor = Color.FromArgb(255, 255, 255, 255);
                                                Color[] batteryTopEdgeColor = { Color.FromArgb(255, 206, 204, 201) };
                                                batteryPathBrush.SurroundColors = batteryTopEdgeColor;
                                                e.Graphics.FillPolygon(batteryPathBrush, batteryOutline);

                                                //Draw the outline of the shape
                                                e.Graphics.DrawPolygon(BlackPen, batteryOutline);

                                                // Fill height is (cell height - 4) * percent / 100
                                                // with integer division, e.g. a 22 px cell at 42%
                                                // gives 18*42/100 = 7 px.
                                                e.Graphics.FillRectangle(topBarIconBrush, 2, 1, e.CellBounds.Height - 3, (e.CellBounds.Height - 4) * displayPercent / MAX_BATTERY_LEVEL);
                                                e.Graphics.DrawLine(levelPen, e.CellBounds.Height / 2, e.CellBounds.Height - 8, e.CellBounds.Height / 2, e.CellBounds.Height - 4);
                                                e.Graphics.DrawLine(levelPen, e.CellBounds.Height / 2 - 2, e.CellBounds.Height - 6, e.CellBounds.Height / 2 + 2, e.CellBounds.Height - 6);

                                                // Readings under the programming minimum are drawn
                                                // in bold red text.
                                                if (displayPercent < MIN_BATTERY_NEEDED_FOR_PROGRAMMING)
                                                {
                                                    cellFont = new Font(e.CellStyle.Font, FontStyle.Bold);
                                                    cellFontColor = Color.Red;
                                                }

                                                // With an icon present the text is right-aligned so
                                                // it clears the icon.
                                                formatFlags = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                                            }
                                        }
                                    }

                                    // The flip must be undone before the borders and text are
                                    // drawn in normal cell coordinates.
                                    e.Graphics.ResetTransform();

                                    //Draw the bottom line of the cell
                                    e.Graphics.DrawLine(ColorPen, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);

                                    //Draw the right line of the cell
                                    e.Graphics.DrawLine(ColorPen, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom);

                                    if (e.Value != null)
                                    {
                                        //Draw text string.
                                        TextRenderer.DrawText(e.Graphics, e.Value as string, cellFont, e.CellBounds, cellFontColor, Color.Transparent, formatFlags);
                                    }

                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the cell from the left in proportion to "&lt;count&gt; &lt;unit&gt; of
        /// &lt;total&gt; &lt;unit&gt;" found in its text, then draws the text; non-matching text
        /// gets only the text.
        /// </summary>
        private void DisplayTransferProgress(DataGridViewCellPaintingEventArgs e)
        {
            //If the value of the cell is not null nor empty
            if (!string.IsNullOrEmpty(e.Value as string))
            {
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                using (Brush ColorBrush1 = new SolidBrush(this.dataGridViewRadios.GridColor))
                {
                    using (Brush CellBackColorBrush = new SolidBrush(e.CellStyle.BackColor))
                    {
                        using (Pen ColorPen = new Pen(ColorBrush1))
                        {
                            //Redraw the background of the cell
                            e.Graphics.FillRectangle(CellBackColorBrush, e.CellBounds);

                            float count = 0;
                            float total = 0;
                            // Each number must have at least two digits (\d+\.?\d+), so "512
                            // Bytes" matches but a single digit such as "5 Bytes" does not, and no
                            // bar is drawn for it.
                            var pattern = new Regex(@"(?<count>\d+\.?\d+) (?<countUnit>\w+) of (?<total>\d+\.?\d+) (?<totalUnit>\w+)");
                            var match = pattern.Match((string)e.Value);
                            if (match.Success)
                            {
                                var countValue = match.Groups["count"].Value;
                                var totalValue = match.Groups["total"].Value;
                                var countUnit = match.Groups["countUnit"].Value;
                                var totalUnit = match.Groups["totalUnit"].Value;
                                if (float.TryParse(countValue, out count) && float.TryParse(totalValue, out total))
                                {
                                    var totalUnitValue = ParseUnit(totalUnit);
                                    var countUnitValue = ParseUnit(countUnit);
                                    // A zero total, or a total unit ParseUnit does not know, draws
                                    // no bar.
                                    if (total != 0.0 && totalUnitValue != 0.0)
                                    {
                                        Brush progBrush = Brushes.Aqua;
                                        // Width scales the count by the ratio of the units, e.g.
                                        // "512.00 KB of 2.00 MB" in a 200 px cell gives 512*200/2
                                        // * (1024/1048576) = 50 px, a quarter of the cell.
                                        RectangleF progRect = new RectangleF(e.CellBounds.X, e.CellBounds.Y, (float)count * (float)e.CellBounds.Width / (float)total * (countUnitValue / totalUnitValue), (float)e.CellBounds.Height);
                                        e.Graphics.FillRectangle(progBrush, progRect);
                                    }
                                }
                            }

                            Brush percentBrush = Brushes.Black;
                            {
                                e.Graphics.ResetTransform();

                                //Draw the bottom line of the cell
                                e.Graphics.DrawLine(ColorPen, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);

                                //Draw the right line of the cell
                                e.Graphics.DrawLine(ColorPen, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom);

                                if (e.Value != null)
                                {
                                    //Draw text string.
                                    e.Graphics.DrawString((string)e.Value, e.CellStyle.Font, percentBrush, e.CellBounds.X + 2, e.CellBounds.Y + 4, StringFormat.GenericDefault);
                                }

                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies each row's Select value onto the active port with the same name and stores that
        /// port in row.Tag; rows for inactive ports keep their previous Tag.
        /// </summary>
        private void CopyDownloadSelectionsToAttachedRadios()
        {
            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                bool selected = (bool)row.Cells[SelectColumn.Index].Value;
                string portName = (string)row.Cells[PortNameColumn.Index].Value;
                string role = (string)row.Cells[CurrentRoleIDColumn.Index].Value;

                foreach (SPRPort port in m_attachedRadios.SPRPorts)
                {
                    if (port.PortName.Equals(portName) && port.IsActive)
                    {
                        port.IsSelected = selected;
                        row.Tag = port;
                    }
                }
            }
        }

        /// <summary>
        /// Indeterminate is the state the custom painter draws as blank, so all three phases appear
        /// not started.
        /// </summary>
        private void ClearProgressPanelCheckBoxes()
        {
            checkBoxDownload.CheckState = CheckState.Indeterminate;
            checkBoxDownload.Font = new Font(this.checkBoxDownload.Font, FontStyle.Regular);
            checkBoxDownload.BackColor = SystemColors.Control;

            checkBoxInitialize.CheckState = CheckState.Indeterminate;
            checkBoxInitialize.Font = new Font(this.checkBoxInitialize.Font, FontStyle.Regular);
            checkBoxInitialize.BackColor = SystemColors.Control;

            checkBoxDetect.CheckState = CheckState.Indeterminate;
            checkBoxDetect.Font = new Font(this.checkBoxDetect.Font, FontStyle.Regular);
            checkBoxDetect.BackColor = SystemColors.Control;
        }

        /// <summary>
        /// Hides the progress panel and clears the bar, times, notices and warning picture between
        /// runs.
        /// </summary>
        private void ClearProgressControls()
        {
            ClearProgressPanelCheckBoxes();
            progressPanel.Visible = false;
            progressBar1.Value = 0;
            labelElapsedTime.Text = string.Empty;
            labelStartTime.Text = string.Empty;
            textBoxNotify.Text = string.Empty;
            textBoxProgressLabel.Visible = false;
            textBoxProgressLabel.Text = string.Empty;
            pictureBoxWarning.Visible = false;
        }

        /// <summary>
        /// An abort that was in progress is reported once here and its flag cleared, so later
        /// completions do not repeat the message.
        /// </summary>
        private void ProcessDiscoveryDone()
        {
            // Remove authentication status window.
            m_discoveryStatusForm.Hide();

            if (m_abortInProgress == true)
            {
                m_abortInProgress = false;
                m_discoveryErrorForm.StatusMessage = Properties.Resources.ActionAborted;
                m_discoveryErrorForm.ShowDialog(this);
            }
        }

        private void SetToolStripStatusLabelText()
        {
            string statusText = string.Format(Properties.Resources.FirmwarePath, m_versionManager.FirmwareFileFolderPath);
            toolStripStatusLabel1.Text = statusText;
        }

        private void SetDiagnosticsLabelText()
        {
            // The tooltip on the diagnostics label is active only when the version manager reports
            // an upgrade table path.
            labelDiagnostics.Text = m_versionManager.HowFirmwareFileSelected;
            if (string.IsNullOrEmpty(m_versionManager.FullPathFirmwareUpgradeTable))
            {
                toolTipDiagnostics.Active = false;
            }
            else
            {
                toolTipDiagnostics.Active = true;
                toolTipDiagnostics.SetToolTip(labelDiagnostics, m_versionManager.FullPathFirmwareUpgradeTable);
            }
        }

        /// <summary>
        /// Shows in the status strip the path of the last file in the upgrade's file list (the
        /// Download click seeds progress with the first); the folder path stays shown when there is
        /// no task list or no files, and an incompatible pair shows the incompatibility text.
        /// </summary>
        private void DisplayFirmwareFileToDownloadInStatusPane(FirmwareVersion selectedFWVersion, FirmwareVersion radioFWVersion)
        {
            SetToolStripStatusLabelText();
            if (FirmwareVersionManager.IsCompatible(radioFWVersion, selectedFWVersion))
            {
                List<FirmwareDownloadTask> downloadTaskList = m_versionManager.GetUpgradeTasks(radioFWVersion, selectedFWVersion);
                if (downloadTaskList != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(radioFWVersion);
                    sb.Append("->");
                    sb.Append(selectedFWVersion);

                    if (m_versionManager.FirmwareFilesToDownload(sb.ToString()) != null)
                    {
                        var numberFiles = m_versionManager.FirmwareFilesToDownload(sb.ToString()).Count;
                        if (numberFiles  > 0)
                        {
                            FirmwareFile firmwareFileToDownload = m_versionManager.FirmwareFilesToDownload(sb.ToString())[numberFiles-1];
                            toolStripStatusLabel1.Text = firmwareFileToDownload.FilePath;
                        }
                    }
                }
                SetDiagnosticsLabelText();
            }
            else
            {
                toolStripStatusLabel1.Text = Properties.Resources.IncompatibleUpgrade;
            }
        }

        private double ParseFirmwareVersion(string firmwareVersion)
        {
            double hardwareVersion = 0d;
            if (!string.IsNullOrEmpty(firmwareVersion))
            {
                Regex hardwareVersionPattern = new Regex(@"\d+_\d+");
                Match match = hardwareVersionPattern.Match(firmwareVersion);
                if (match.Success)
                {
                    string hardwareVersionString = match.Value.Replace("_", ".");
                    double.TryParse(hardwareVersionString, out hardwareVersion);
                }
            }
            return hardwareVersion;
        }

        /// <summary>
        /// Enables or disables the dialog's controls and recomputes, row by row, whether each
        /// Select cell is editable; while an abort is in progress the rows are left untouched, so
        /// both flags stay false and the select links and Download stay disabled.
        /// </summary>
        private void EnableDialogControls(bool enabled)
        {
            bool controlSelected = false;
            bool somethingToSelect = false;
            if (!m_abortInProgress)
            {
                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    object value = row.Cells[BatteryLevelColumn.Index].Value;
                    int displayPercent = MAX_BATTERY_LEVEL;
                    bool parsedSuccessfully = false;
                    if (value != null)
                    {
                        // The percentage is read from the start of the text, e.g. "14%" parses to
                        // 14 and locks the row, while "? 14%" or text without '%' fails to parse
                        // and leaves the row selectable.
                        var suffix = value.ToString().IndexOf('%');
                        if (suffix > -1)
                        {
                            parsedSuccessfully = int.TryParse(value.ToString().Substring(0, suffix), out displayPercent);
                        }
                    }
                    SPRPort port = m_attachedRadios[(string)row.Cells[PortNameColumn.Index].Value];
                    // A row is locked when the dialog is being disabled or its parsed battery
                    // level is under the minimum.
                    row.Cells[SelectColumn.Index].ReadOnly = !enabled || (parsedSuccessfully && displayPercent < MIN_BATTERY_NEEDED_FOR_PROGRAMMING);
                    if ((bool)row.Cells[SelectColumn.Index].Value)
                    {
                        controlSelected = true;
                    }
                    else if (!row.Cells[SelectColumn.Index].ReadOnly)
                    {
                        somethingToSelect = true;
                    }
                }
            }

            // Each select link is enabled only when it would change something: All needs an
            // editable unticked row, None needs a ticked row.
            linkLabelSelectAll.Enabled = !somethingToSelect ? false : enabled;
            linkLabelSelectNone.Enabled = !controlSelected ? false : enabled;
            buttonRescanRadios.Enabled = enabled;
            // The Download button is managed only in Download mode or during an abort; in Cancel
            // mode it is left as the progress handlers set it.
            if (buttonDownload.Text == Properties.Resources.Download || m_abortInProgress)
            {
                // Download needs at least one ticked row, no abort in progress and a selected
                // version, and then only if some ticked radio actually has files to download.
                buttonDownload.Enabled = !controlSelected || m_abortInProgress || listBoxVersions.SelectedIndex < 0 ? false : enabled;
                if (buttonDownload.Enabled)
                {
                    buttonDownload.Enabled = IsSelectedFirmwareVersionEligible();
                }
            }
            buttonFirmwareBrowse.Enabled = enabled;
            groupBoxFirmwareVersions.Enabled = enabled;
            groupBoxAuthentication.Enabled = enabled;
        }

        /// <summary>
        /// Stops the elapsed-time timer and marks all three phases complete.
        /// </summary>
        private void MarkProgressPanelAsComplete()
        {
            elapsedTimeTimer.Enabled = false;

            checkBoxDownload.CheckState = CheckState.Checked;
            checkBoxDownload.BackColor = SUCCESS_COLOR;
            checkBoxDownload.Font = new Font(this.checkBoxDownload.Font, FontStyle.Regular);

            checkBoxInitialize.CheckState = CheckState.Checked;
            checkBoxInitialize.BackColor = SUCCESS_COLOR;
            checkBoxInitialize.Font = new Font(this.checkBoxInitialize.Font, FontStyle.Regular);

            checkBoxDetect.CheckState = CheckState.Checked;
            checkBoxDetect.Font = new Font(this.checkBoxDetect.Font, FontStyle.Regular);
            checkBoxDetect.BackColor = SUCCESS_COLOR;
        }

        private void SelectAllRadios()
        {
            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                var radio = row.Cells[PortNameColumn.Index].Value;
                // Read-only rows (low battery, error or cancellation) are skipped.
                if (!row.Cells[SelectColumn.Index].ReadOnly)
                {
                    row.Cells[SelectColumn.Index].Value = true;
                }
            }
        }

        private bool ValidFirmwareMix()
        {
            bool valid = true;
            bool pre490Firmware = false;
            bool post490Firmware = false;
            FirmwareVersion radioVersion;
            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                if ((bool)row.Cells[SelectColumn.Index].Value)
                {
                    radioVersion = row.Cells[FirmwareVersionColumn.Index].Value as FirmwareVersion;
                    if (radioVersion <= FirmwareVersion.Version4_42)
                    {
                        pre490Firmware = true;
                    }
                    else
                    {
                        post490Firmware = true;
                    }
                }
            }

            if (pre490Firmware)
            {
                if (post490Firmware)
                {
                    valid = false;
                }
            }
            return valid;
        }



        /// <summary>
        /// Handles radio info retrieved event.
        /// </summary>
        private void DiscoveryEngine_RadioInfoRetrieved()
        {
            // Invoke blocks the engine's thread until DiscoveryInfoReceived has finished on the UI
            // thread.
            this.Invoke(m_discoveryInfoReceivedDelegate);
        }

        private void DiscoveryEngine_ActionCompleted(DiscoveryEngine.ActionType action, DiscoveryEngine.ActionResult result, string portName, string message)
        {
            // The engine's arguments are forwarded unchanged; an exception thrown on the UI thread
            // propagates back to the engine through Invoke.
            this.Invoke(m_discoveryActionCompletedDelegate, action, result, portName, message);
        }

        /// <summary>
        /// Processes radio information received from the discovery engine on the UI thread.
        /// </summary>
        private void DiscoveryInfoReceived()
        {
            // Information arriving means communication works again, so the one-retry failure
            // counter is reset.
            m_lostCommunciationCount = 0;
            if (m_waitingForRadioDetectionToComplete)
            {
                // Another pass is scheduled one second later only if some radio is still
                // unauthenticated and fewer remain than when the last pass started; e.g. 3 at the
                // start and 1 now retries, but 1 again on the next pass finishes the update with
                // that radio still unauthenticated.
                if (m_attachedRadios.Any(port => port.IsActive && !port.IsAuthenticated) &&
                    m_attachedRadios.CountActiveNotAuthenticated < m_numberUnauthenticatedRadios)
                {
                    // Some radios are still coming back; try again shortly.
                    m_numberUnauthenticatedRadios = m_attachedRadios.CountActiveNotAuthenticated;
                    discoveryTimer.Interval = 1000;
                    discoveryTimer.Enabled = true;
                }
                else
                {
                    FirmwareUpdatedAndRadioDetected();
                }
            }
            else
            {
                // Outside the detection phase the grid is refreshed, the same retry rule applies,
                // and the controls are re-enabled once no further pass is scheduled.
                m_discoveryStatusForm.Hide();
                DisplayRadios();
                if (m_attachedRadios.Any(port => port.IsActive && !port.IsAuthenticated) &&
                    m_attachedRadios.CountActiveNotAuthenticated < m_numberUnauthenticatedRadios)
                {
                    m_numberUnauthenticatedRadios = m_attachedRadios.CountActiveNotAuthenticated;
                    discoveryTimer.Interval = 1000;
                    discoveryTimer.Enabled = true;
                }
                else
                {
                    EnableDialogControls(true);
                }
                // The battery monitor is re-enabled after every non-detection discovery result,
                // whether or not a retry was scheduled.
                EnableBatteryMonitor();
            }
        }

        /// <summary>
        /// Processes the completion of a discovery engine action on the UI thread.
        /// </summary>
        private void DiscoveryActionCompleted(DiscoveryEngine.ActionType action, DiscoveryEngine.ActionResult result, string portName, string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // Success refreshes the grid and hides the status window; results other than Success
            // and Failure are ignored.
            if (result == DiscoveryEngine.ActionResult.Success)
            {
                DisplayRadios();
                ProcessDiscoveryDone();
            }
            else if (result == DiscoveryEngine.ActionResult.Failure)
            {
                LogProvider.LogProviderSingleton.AppendLineToLog("Discovery engine failed.");
                // The first failure in a row schedules one retry through the discovery timer; a
                // second consecutive failure, with no information received in between, is
                // reported.
                if (m_lostCommunciationCount == 0)
                {
                    // Retry once before reporting the failure.
                    discoveryTimer.Interval = 1000;
                    discoveryTimer.Enabled = true;
                    m_lostCommunciationCount++;
                }
                else
                {
                    m_discoveryStatusForm.Hide();
                    // When idle the failure text goes to the notify box; during a download it is
                    // shown in the modal error window.
                    if (!m_firmwareDownloadingInProgress)
                    {
                        textBoxNotify.Text = message;
                    }
                    else
                    {
                        m_discoveryErrorForm.StatusMessage = message;
                        m_discoveryErrorForm.ShowDialog(this);
                    }
                    groupBoxAuthentication.Enabled = true;
                    buttonRescanRadios.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Handles progress reported by the download manager for a radio.
        /// </summary>
        /// <param name="eventArgs">Progress of the radio.</param>
        private void DownloadManager_DownloadProgress(FWLoadProgressEventArgs eventArgs)
        {
            // Runs on the download thread: the combined figures are computed here under the lock,
            // then all control updates run inside Invoke.
            string portName = eventArgs.PortName;
            string progressMessage = Properties.Resources.DownloadProgress;
            int minPercentComplete = eventArgs.PercentCompleteData;
            long minBytesTransferred = eventArgs.BytesTransferred;
            long minTotalBytesToTransfer = eventArgs.TotalBytesToTransfer;
            TimeSpan maxExpectedDuration = eventArgs.ExpectedDuration;
            TimeSpan maxElapsedTime = eventArgs.ElapsedTime;

            // Combine the progress of all radios being programmed.
            lock (m_radioProgressLockObject)
            {
                m_radioProgress[eventArgs.PortName] = eventArgs;
                foreach (FWLoadProgressEventArgs radioProgress in m_radioProgress.Values)
                {
                    minPercentComplete = Math.Min(minPercentComplete, radioProgress.PercentCompleteData);
                    minBytesTransferred = Math.Min(minBytesTransferred, radioProgress.BytesTransferred);
                    minTotalBytesToTransfer = Math.Min(minTotalBytesToTransfer, radioProgress.TotalBytesToTransfer);
                    if (maxExpectedDuration < radioProgress.ExpectedDuration)
                    {
                        maxExpectedDuration = radioProgress.ExpectedDuration;
                    }
                    if (maxElapsedTime < radioProgress.ElapsedTime)
                    {
                        maxElapsedTime = radioProgress.ElapsedTime;
                    }
                }
            }

            int progress = minPercentComplete;
            // The row's text uses this radio's own byte counts, while the notify box below shows
            // the combined minima.
            string bytesTransferredMessage = string.Format(Properties.Resources.Transferred, FormatNumberSubstring(eventArgs.BytesTransferred), FormatNumberSubstring(eventArgs.TotalBytesToTransfer));

            this.Invoke(new MethodInvoker(() =>
            {
                StringBuilder sb = new StringBuilder();
                switch (eventArgs.CurrentOperation)
                {
                    case FWLoadProgressEventArgs.OperationType.LoadingFirmware:
                        // The first loading report switches the dialog into downloading mode:
                        // controls and battery monitor off, close disabled, the Download button
                        // turned into an enabled Cancel, and the progress panel shown with the
                        // download phase active.
                        if (!m_firmwareDownloadingInProgress)
                        {
                            EnableDialogControls(false);
                            DisableBatteryMonitor();
                            m_firmwareDownloadingInProgress = true;
                            m_firmwareInitializingInProgress = false;
                            m_waitingForRadioDetectionToComplete = false;
                            m_abortInProgress = false;
                            textBoxWarningLabel.Visible = true;
                            pictureBoxWarning.Visible = true;
                            buttonClose.Enabled = false;
                            buttonDownload.Text = Properties.Resources.Cancel;
                            buttonDownload.Enabled = true;
                            ClearProgressPanelCheckBoxes();
                            checkBoxDownload.Font = new Font(checkBoxDownload.Font, FontStyle.Bold);
                            checkBoxDownload.CheckState = CheckState.Unchecked;
                            checkBoxDownload.BackColor = ACTIVE_COLOR;
                            progressPanel.Visible = true;
                        }

                        foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                        {
                            if ((string)row.Cells[PortNameColumn.Index].Value == portName)
                            {
                                row.Cells[FirmwareVersionColumn.Index].ToolTipText = eventArgs.FirmwareFilePath;
                                row.Cells[StatusColumn.Index].Value = bytesTransferredMessage;
                                row.Cells[StatusColumn.Index].ErrorText = string.Empty;
                                // The status text stays green until this radio reaches 100%, then
                                // turns bold black.
                                if (progress < 100)
                                {
                                    row.Cells[StatusColumn.Index].Style.ForeColor = Color.Green;
                                }
                                else
                                {
                                    row.Cells[StatusColumn.Index].Style.ForeColor = Color.Black;
                                    row.Cells[StatusColumn.Index].Style.Font = new Font(dataGridViewRadios.Font, FontStyle.Bold);
                                }

                                sb.Length = 0;
                                if (eventArgs.ExpectedDuration.Hours > 0)
                                {
                                    sb.AppendFormat(Properties.Resources.HoursFormat, eventArgs.ExpectedDuration.Hours);
                                }
                                // A positive remaining time is shown normally; zero or an overrun
                                // is shown with the minus format using the absolute value, e.g.
                                // -0:30 for 30 s over.
                                if (eventArgs.ExpectedDuration.Ticks > 0)
                                {
                                    sb.AppendFormat(Properties.Resources.MinutesSecondsFormat, eventArgs.ExpectedDuration.Minutes, eventArgs.ExpectedDuration.Seconds);
                                }
                                else
                                {
                                    sb.AppendFormat(Properties.Resources.MinusMinutesSecondsFormat, eventArgs.ExpectedDuration.Duration().Minutes, eventArgs.ExpectedDuration.Duration().Seconds);
                                }
                                sb.Append(Properties.Resources.Remaining);
                                row.Cells[TimeColumn.Index].Value = sb.ToString();
                                row.Cells[TimeColumn.Index].ErrorText = string.Empty;
                                if (eventArgs.ExpectedDuration.TotalSeconds > 0)
                                {
                                    row.Cells[TimeColumn.Index].Style.ForeColor = Color.Green;
                                }
                                else
                                {
                                    row.Cells[TimeColumn.Index].Style.ForeColor = Color.Black;
                                    row.Cells[TimeColumn.Index].Style.Font = new Font(dataGridViewRadios.Font, FontStyle.Bold);
                                }

                                // In the loading phase the bar's 0 to 100 range holds the combined
                                // minimum percentage.
                                progressBar1.Value = progress;
                                progressBar1.Refresh();

                                sb.Length = 0;
                                sb.Append(progressMessage);
                                sb.AppendFormat(Properties.Resources.Transferred, FormatNumberSubstring(minBytesTransferred), FormatNumberSubstring(minTotalBytesToTransfer));
                                textBoxNotify.Text = sb.ToString();
                                break;
                            }
                        }
                        break;

                    case FWLoadProgressEventArgs.OperationType.InitializingFirmware:
                        // The first initializing report marks the download phase complete, makes
                        // initialization the active phase and disables Cancel, so programming
                        // cannot be cancelled from here on.
                        if (!m_firmwareInitializingInProgress)
                        {
                            m_firmwareInitializingInProgress = true;
                            m_expectedDuration = 0;
                            textBoxProgressLabel.ForeColor = Color.Black;
                            textBoxProgressLabel.Text = Properties.Resources.InitializingRadioFirmware;
                            textBoxProgressLabel.Visible = true;
                            pictureBoxWarning.Visible = true;
                            checkBoxDownload.CheckState = CheckState.Checked;
                            checkBoxDownload.BackColor = COMPLETE_COLOR;
                            checkBoxInitialize.Font = new Font(checkBoxInitialize.Font, FontStyle.Bold);
                            checkBoxInitialize.CheckState = CheckState.Unchecked;
                            checkBoxInitialize.BackColor = ACTIVE_COLOR;
                            if (buttonDownload.Text == Properties.Resources.Cancel)
                            {
                                buttonDownload.Enabled = false;
                            }
                        }

                        foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                        {
                            if ((string)row.Cells[PortNameColumn.Index].Value == portName)
                            {
                                // The status now shows only the total transferred, since no more
                                // bytes are sent.
                                bytesTransferredMessage = string.Format(Properties.Resources.TotalTransferred, FormatNumberSubstring(eventArgs.BytesTransferred));
                                row.Cells[StatusColumn.Index].Value = bytesTransferredMessage;
                                row.Cells[StatusColumn.Index].ErrorText = string.Empty;

                                sb.Length = 0;
                                if (eventArgs.ExpectedDuration.Hours > 0)
                                {
                                    sb.AppendFormat(Properties.Resources.HoursFormat, eventArgs.ExpectedDuration.Hours);
                                }
                                sb.AppendFormat(Properties.Resources.MinutesSecondsFormat, eventArgs.ExpectedDuration.Minutes, eventArgs.ExpectedDuration.Seconds);
                                sb.Append(Properties.Resources.Remaining);
                                row.Cells[TimeColumn.Index].Value = sb.ToString();
                                row.Cells[TimeColumn.Index].ErrorText = string.Empty;
                                if (eventArgs.ExpectedDuration.TotalSeconds > 0)
                                {
                                    row.Cells[TimeColumn.Index].Style.ForeColor = Color.Green;
                                }
                                else
                                {
                                    row.Cells[TimeColumn.Index].Style.ForeColor = Color.Black;
                                    row.Cells[TimeColumn.Index].Style.Font = new Font(dataGridViewRadios.Font, FontStyle.Bold);
                                }

                                // The overall progress bar only tracks initialization once every radio is initializing.
                                bool allRadiosInitializing = true;
                                lock (m_radioProgressLockObject)
                                {
                                    foreach (FWLoadProgressEventArgs radioProgress in m_radioProgress.Values)
                                    {
                                        if (radioProgress.CurrentOperation != FWLoadProgressEventArgs.OperationType.InitializingFirmware &&
                                            radioProgress.CurrentOperation != FWLoadProgressEventArgs.OperationType.ResettingRadio)
                                        {
                                            allRadiosInitializing = false;
                                            break;
                                        }
                                    }
                                }

                                // The first report in which all radios are initializing (or
                                // resetting) captures the largest remaining time as the bar's
                                // maximum; later reports set the bar to the seconds used since
                                // then, e.g. 120 s captured and 90 s left gives 30, clamped to the
                                // maximum.
                                if (allRadiosInitializing)
                                {
                                    if (m_expectedDuration > 0)
                                    {
                                        int secondsDone = Math.Max(0, m_expectedDuration - (int)maxExpectedDuration.TotalSeconds);
                                        secondsDone = Math.Min(secondsDone, progressBar1.Maximum);
                                        progressBar1.Value = secondsDone;
                                        progressBar1.Refresh();

                                        sb.Length = 0;
                                        sb.Append(Properties.Resources.InitializingFirmware);
                                        if (maxExpectedDuration.Hours > 0)
                                        {
                                            sb.AppendFormat(Properties.Resources.HoursFormat, maxExpectedDuration.Hours);
                                        }
                                        sb.AppendFormat(Properties.Resources.MinutesSecondsFormat, maxExpectedDuration.Minutes, maxExpectedDuration.Seconds);
                                        sb.Append(Properties.Resources.Remaining);
                                        textBoxNotify.Text = sb.ToString();
                                    }
                                    else
                                    {
                                        m_expectedDuration = (int)maxExpectedDuration.TotalSeconds;
                                        progressBar1.Value = 0;
                                        progressBar1.Maximum = m_expectedDuration;
                                    }
                                }
                                break;
                            }
                        }
                        break;
                }

                // The elapsed label uses the longest elapsed time of any radio; other operation
                // types update only this label.
                sb.Length = 0;
                sb.Append(Properties.Resources.ElapsedTime);
                if (maxElapsedTime.Hours > 0)
                {
                    sb.AppendFormat(Properties.Resources.HoursFormat, maxElapsedTime.Hours);
                }
                sb.AppendFormat(Properties.Resources.MinutesFormat, maxElapsedTime.Minutes);
                sb.AppendFormat(Properties.Resources.SecondsFormat, maxElapsedTime.Seconds);
                labelElapsedTime.Text = sb.ToString();
            }));
        }

        /// <summary>
        /// Handles a download error reported by the download manager.
        /// </summary>
        /// <param name="eventArgs">Error details.</param>
        private void DownloadManager_DownloadError(FWLoadErrorEventArgs eventArgs)
        {
            // Reports the error in the notify box and the log, marks the radio's row in error, and
            // takes the radio out of the selection, authentication and download queue.
            this.Invoke(new MethodInvoker(() =>
            {
                string portName = eventArgs.PortName;
                textBoxNotify.Text = Properties.Resources.DownloadErrorOnPort;
                textBoxNotify.AppendText(eventArgs.PortName);
                textBoxNotify.AppendText(Properties.Resources.Colon);

                // Reads the last Win32 error code recorded for the calling thread, here the UI
                // thread inside Invoke; when it is zero the error's enum name is shown instead
                // with a space before each capital, e.g. a name AbcDef becomes " Abc Def".
                int lastError = Marshal.GetLastWin32Error();
                if (lastError != 0)
                {
                    string errorText = new Win32Exception(lastError).Message;
                    textBoxNotify.AppendText(Properties.Resources.LastWin32Error);
                    textBoxNotify.AppendText(errorText);
                }
                else
                {
                    // Separate the words of the error name at each capital letter.
                    foreach (char character in eventArgs.Error.ToString())
                    {
                        if (char.IsUpper(character))
                        {
                            textBoxNotify.AppendText(Properties.Resources.Space);
                        }
                        textBoxNotify.AppendText(character.ToString());
                    }
                }
                textBoxNotify.Refresh();
                LogProvider.LogProviderSingleton.AppendLineToLog(textBoxNotify.Text);

                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    if ((string)row.Cells[PortNameColumn.Index].Value == portName)
                    {
                        // The row keeps the full notice as error text and is locked so it cannot
                        // be selected again until the grid is rebuilt.
                        row.Cells[StatusColumn.Index].ErrorText = textBoxNotify.Text;
                        row.Cells[SelectColumn.Index].Value = false;
                        row.Cells[SelectColumn.Index].ReadOnly = true;
                        break;
                    }
                }

                // Controls are re-enabled only when no programming phase is active.
                if (!m_firmwareInitializingInProgress && !m_firmwareDownloadingInProgress && !m_waitingForRadioDetectionToComplete)
                {
                    EnableDialogControls(true);
                }

                // Clearing authentication makes the radio go through discovery again before it can
                // be polled or programmed.
                m_attachedRadios.ClearIsAuthenticated(portName);
                m_attachedRadios[portName].IsSelected = false;
                if (m_downloadManager.Contains(portName))
                {
                    m_downloadManager.RemoveRadio(portName);
                }
            }));
        }

        /// <summary>
        /// Handles the completion of a radio download.
        /// </summary>
        /// <param name="eventArgs">Completion details.</param>
        private void DownloadManager_DownloadCompleted(FWLoadCompletedEventArgs eventArgs)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                string portName = eventArgs.PortName;
                StringBuilder sb = new StringBuilder();
                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    if ((string)row.Cells[PortNameColumn.Index].Value == portName)
                    {
                        // Removing the finished radio's entry stops its figures from holding down
                        // the combined minimum for the radios still running.
                        lock (m_radioProgressLockObject)
                        {
                            if (m_radioProgress.ContainsKey(portName))
                            {
                                m_radioProgress.Remove(portName);
                            }
                        }

                        sb.Length = 0;
                        if (eventArgs.ElapsedTime.Hours > 0)
                        {
                            sb.AppendFormat(Properties.Resources.HoursFormat, eventArgs.ElapsedTime.Hours);
                        }
                        sb.AppendFormat(Properties.Resources.MinutesSecondsFormat, eventArgs.ElapsedTime.Minutes, eventArgs.ElapsedTime.Seconds);
                        sb.Append(Properties.Resources.Elapsed);
                        row.Cells[TimeColumn.Index].Value = sb.ToString();
                        row.Cells[TimeColumn.Index].ErrorText = string.Empty;
                        row.Cells[TimeColumn.Index].Style.ForeColor = Color.Black;
                        row.Cells[TimeColumn.Index].Style.Font = new Font(dataGridViewRadios.Font, FontStyle.Bold);

                        // The bar is reset for each completed radio; the next progress report sets
                        // it again.
                        progressBar1.Value = 0;
                        progressBar1.Refresh();

                        sb.Length = 0;
                        sb.Append(Properties.Resources.ElapsedTime);
                        if (eventArgs.ElapsedTime.Hours > 0)
                        {
                            sb.AppendFormat(Properties.Resources.HoursFormat, eventArgs.ElapsedTime.Hours);
                        }
                        sb.AppendFormat(Properties.Resources.MinutesSecondsFormat, eventArgs.ElapsedTime.Minutes, eventArgs.ElapsedTime.Seconds);
                        labelElapsedTime.Text = sb.ToString();
                        sb.Append(Properties.Resources.Elapsed);

                        textBoxNotify.Text = string.Format(Properties.Resources.DownloadCompleted, portName);
                        textBoxNotify.AppendText(sb.ToString());
                        LogProvider.LogProviderSingleton.AppendLineToLog(textBoxNotify.Text);
                        break;
                    }
                }
            }));
        }

        /// <summary>
        /// Handles the end of all radio downloads.
        /// </summary>
        private void DownloadManager_AllDownloadsFinished()
        {
            // Ends the programming run: unless aborted, radios still queued move the dialog into
            // waiting for detection, and in every case the phase flags, close button, Download
            // caption and bar range are reset.
            this.Invoke(new MethodInvoker(() =>
            {
                if (!m_abortInProgress)
                {
                    checkBoxInitialize.CheckState = CheckState.Checked;
                    checkBoxInitialize.BackColor = COMPLETE_COLOR;
                    // Radios still held by the manager have not yet come back; the elapsed-time
                    // timer now drives the bar and periodic rediscovery until they do.
                    if (m_downloadManager.Count > 0)
                    {
                        // Wait for the programmed radios to come back.
                        checkBoxDetect.Font = new Font(checkBoxDetect.Font, FontStyle.Bold);
                        checkBoxDetect.CheckState = CheckState.Unchecked;
                        checkBoxDetect.BackColor = ACTIVE_COLOR;
                        elapsedTimeTimer.Enabled = true;
                        m_waitingForRadioDetectionToComplete = true;
                        textBoxProgressLabel.ForeColor = Color.Black;
                        textBoxProgressLabel.Text = Properties.Resources.DetectingRadio;
                        textBoxProgressLabel.Visible = true;
                        // Mono raises no device-change message when a reset radio leaves and comes back on its
                        // ports: they are taken as removed and arrived, as Windows' messages would have them.
                        if (Environment.OSVersion.Platform == PlatformID.Unix)
                        {
                            // The port names are copied with ToList before queuing because
                            // SPRAttached removes ports from the manager; BeginInvoke runs each
                            // removal-and-arrival pair after this handler returns.
                            foreach (string portName in m_attachedRadios.SPRPorts.Select(port => port.PortName).Where(m_downloadManager.Contains).ToList())
                            {
                                BeginInvoke((MethodInvoker)(() => { SPRRemoved(portName); SPRAttached(portName); }));
                            }
                        }
                    }
                    else
                    {
                        // With no radio left in the queue the progress label shows the download
                        // error text and the programming warnings are hidden.
                        textBoxProgressLabel.Text = Properties.Resources.DownloadError;
                        textBoxWarningLabel.Visible = false;
                        pictureBoxWarning.Visible = false;
                    }
                }

                // m_waitingForRadioDetectionToComplete is not reset here; it stays set until
                // FirmwareUpdatedAndRadioDetected runs.
                m_abortInProgress = false;
                m_firmwareDownloadingInProgress = false;
                m_firmwareInitializingInProgress = false;
                buttonClose.Enabled = true;
                buttonDownload.Text = Properties.Resources.Download;
                progressBar1.Value = 0;
                progressBar1.Maximum = 100;
            }));
        }

        /// <summary>
        /// Handles the cancellation of a radio download.
        /// </summary>
        /// <param name="eventArgs">Cancellation details.</param>
        private void DownloadManager_DownloadCanceled(FWLoadCanceledEventArgs eventArgs)
        {
            // The cancelled radio's row is unticked, locked, shown disconnected with red status
            // text, and the notice tells the user to detach it.
            this.Invoke(new MethodInvoker(() =>
            {
                StringBuilder message = new StringBuilder();
                message.Append(Properties.Resources.CancelledDownload);
                message.Append(eventArgs.PortName);
                progressBar1.Value = 0;
                progressBar1.Refresh();

                string detachMessage = Properties.Resources.DetachMessage;
                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    if ((string)row.Cells[PortNameColumn.Index].Value == eventArgs.PortName)
                    {
                        row.Cells[SelectColumn.Index].Value = false;
                        row.Cells[SelectColumn.Index].ReadOnly = true;
                        row.Cells[StatusColumn.Index].Value = message.ToString();
                        row.Cells[StatusColumn.Index].ErrorText = detachMessage;
                        row.Cells[StatusColumn.Index].Style.ForeColor = Color.Red;
                        row.Cells[ConnectionColumn.Index].Value = Properties.Resources.Disconnected;
                        break;
                    }
                }

                message.Append(". ");
                message.Append(detachMessage);
                textBoxNotify.Text = message.ToString();

                // Only the downloading flag is cleared; the progress panel and warnings are hidden
                // and the RNDIS devices disabled at start are re-enabled.
                m_firmwareDownloadingInProgress = false;
                progressPanel.Visible = false;
                ClearProgressPanelCheckBoxes();
                textBoxWarningLabel.Visible = false;
                textBoxProgressLabel.Visible = false;
                textBoxProgressLabel.Text = string.Empty;
                pictureBoxWarning.Visible = false;
                m_attachedRadios.ClearIsAuthenticated(eventArgs.PortName);
                // The port is also deauthenticated and deselected so it must be rediscovered
                // before another run.
                m_attachedRadios[eventArgs.PortName].IsSelected = false;
                EnableDisabledRndisDevices();
            }));
        }

        /// <summary>
        /// Handles the notification that a radio download can be canceled.
        /// </summary>
        /// <param name="eventArgs">Event details.</param>
        private void DownloadManager_DownloadCanBeCanceled(FWLoadCanBeCanceledEventArgs eventArgs)
        {
            this.Invoke(new MethodInvoker(() => { }));
        }

        /// <summary>
        /// Finishes an update once the programmed radios are detected again: re-enumerates,
        /// redraws, bolds the new versions, restores the controls and marks every phase complete.
        /// </summary>
        private void FirmwareUpdatedAndRadioDetected()
        {
            try
            {
                m_discoveryStatusForm.Hide();
                m_attachedRadios.EnumerateDevices();
                DisplayRadios();

                // Update the firmware version display of the reprogrammed radios.
                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    foreach (var sprPort in m_attachedRadios.SPRPorts)
                    {
                        // Only rows that are ticked, backed by an active port and shown as
                        // Connected get their version refreshed and bolded.
                        if ((string)row.Cells[PortNameColumn.Index].Value == sprPort.PortName && (bool)row.Cells[SelectColumn.Index].Value && sprPort.IsActive && (string)row.Cells[ConnectionColumn.Index].Value == Properties.Resources.Connected)
                        {
                            var firmware = DisplayFirmwareVersion(row, sprPort);
                            var sprFirmwareVersion = listBoxVersions.SelectedItem;
                            // Mark the firmware version to upgrade/downgrade.
                            row.Cells[FirmwareVersionColumn.Index].Style.Font = new Font(dataGridViewRadios.Font, FontStyle.Bold);
                        }
                    }
                }

                buttonDownload.Text = Properties.Resources.Download;
                EnableDialogControls(true);
                buttonClose.Enabled = true;
                textBoxWarningLabel.Visible = false;
                textBoxProgressLabel.ForeColor = Color.Blue;
                textBoxProgressLabel.Text = Properties.Resources.FirmwareUpdateComplete;
                textBoxProgressLabel.Visible = true;
                pictureBoxWarning.Visible = false;
                MarkProgressPanelAsComplete();
                progressBar1.Value = 0;

                // The stopwatch stops, and the RNDIS devices are re-enabled, only when no radio is
                // still queued.
                if (m_downloadManager.Count == 0)
                {
                    m_stopWatch.Stop();
                    StringBuilder sb = new StringBuilder(Properties.Resources.ElapsedTime);
                    if (m_stopWatch.Elapsed.Hours > 0)
                    {
                        sb.AppendFormat(Properties.Resources.HoursFormat, m_stopWatch.Elapsed.Hours);
                    }
                    sb.AppendFormat(Properties.Resources.MinutesSecondsFormat, m_stopWatch.Elapsed.Minutes, m_stopWatch.Elapsed.Seconds);
                    labelElapsedTime.Text = sb.ToString();
                    this.EnableDisabledRndisDevices();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, exc.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs even after an error, so the detection phase always ends and the battery
                // monitor is re-enabled.
                m_waitingForRadioDetectionToComplete = false;
                this.EnableBatteryMonitor();
            }
        }

        /// <summary>
        /// Fills the version cell in one of three ways: no version gives error text only, a
        /// parsable version stores the parsed object with the raw text as tooltip, and anything
        /// else stores the raw string with error text; the parsed object is what the download and
        /// eligibility checks test for, and it is also the return value, which is null otherwise.
        /// </summary>
        private RadioFirmwareVersion DisplayFirmwareVersion(DataGridViewRow row, SPRPort sprPort)
        {
            RadioFirmwareVersion firmwareVersion = null;
            if (sprPort.FirmwareVersion == null)
            {
                row.Cells[FirmwareVersionColumn.Index].ErrorText = Properties.Resources.MissingFirmwareVersion;
            }
            else if (RadioFirmwareVersion.TryParse(sprPort.FirmwareVersion, out firmwareVersion) == true)
            {
                row.Cells[FirmwareVersionColumn.Index].Value = firmwareVersion;
                row.Cells[FirmwareVersionColumn.Index].ToolTipText = sprPort.FirmwareVersion;
                this.m_firmwareVersions.Add(firmwareVersion);
            }
            else
            {
                row.Cells[FirmwareVersionColumn.Index].Value = sprPort.FirmwareVersion;
                row.Cells[FirmwareVersionColumn.Index].ErrorText = Properties.Resources.UnrecognizedFirmwareVersion;
            }

            return firmwareVersion;
        }

        /// <summary>
        /// Creates the version manager on the default firmware folder, applies the diagnostics
        /// timing, and refills the version list.
        /// </summary>
        private void PopulateFirmwareVersionListBox()
        {
            StringBuilder selectedPath = new StringBuilder();
            string env32 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            string env64 = System.Environment.GetEnvironmentVariable("ProgramFiles");
            if (!string.IsNullOrEmpty(env32))
            {
                selectedPath.Append(env32);
            }
            else if (!string.IsNullOrEmpty(env64))
            {
                selectedPath.Append(env64);
            }
            selectedPath.Append("\\Jalvelin RF Communications\\SPR Utility Software\\firmware");
            m_versionManager = new FirmwareVersionManager(selectedPath.ToString());
            m_versionManager.SprPassword = SprPassword;
            // Initial delay and maximum wait come from the diagnostics spinners (designer defaults
            // 10 s and 150 s) and are stored statically on FirmwareVersionManager.
            FirmwareVersionManager.InitialDelay = Decimal.ToInt32(numericUpDownInitialDelay.Value);
            FirmwareVersionManager.MaxWait = Decimal.ToInt32(numericUpDownMaxWait.Value);

            FirmwareVersion selectedFWVersion = (FirmwareVersion)listBoxVersions.SelectedItem;
            listBoxVersions.Items.Clear();
            foreach (FirmwareVersion version in m_versionManager.AvailableVersions)
            {
                listBoxVersions.Items.Add(version);
            }

            // The previous choice is kept if it is still offered; otherwise the last,
            // highest-sorted version is selected, which raises SelectedIndexChanged and
            // re-evaluates the Download button.
            if (selectedFWVersion != null && listBoxVersions.Items.Contains(selectedFWVersion))
            {
                listBoxVersions.SelectedItem = selectedFWVersion;
            }
            else if (listBoxVersions.Items.Count > 0)
            {
                listBoxVersions.SelectedItem = listBoxVersions.Items[listBoxVersions.Items.Count - 1];
            }

            // Status
            string statusText = string.Format(Properties.Resources.FirmwarePath, m_versionManager.FirmwareFileFolderPath);
            toolStripStatusLabel1.Text = statusText;
        }

        /// <summary>
        /// Displays radios.
        /// </summary>
        private void DisplayRadios()
        {
            // Rebuilds every grid row from the port collection, carrying each port's selection,
            // status, error text and time across the rebuild by port name.
            try
            {
                string selectedPortName = string.Empty;
                if (dataGridViewRadios.SelectedCells.Count > 0)
                {
                    int col = dataGridViewRadios.SelectedCells[0].ColumnIndex;
                    string radioName = (string)dataGridViewRadios.Rows[dataGridViewRadios.SelectedCells[0].RowIndex].Cells[PortNameColumn.Index].Value;
                }

                // Update the user's selections before clearing the data grid.
                RadioSelectionDetails details;
                Dictionary<string, RadioSelectionDetails> selections = new Dictionary<string, RadioSelectionDetails>();
                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    details = new RadioSelectionDetails();
                    details.Selected = (bool)row.Cells[SelectColumn.Index].Value;
                    details.Status = (string)row.Cells[StatusColumn.Index].Value;
                    details.StatusErrorText = row.Cells[StatusColumn.Index].ErrorText;
                    details.Time = (string)row.Cells[TimeColumn.Index].Value;
                    // A second row with the same port name would make Add throw, ending the
                    // rebuild in the catch below.
                    selections.Add((string)row.Cells[PortNameColumn.Index].Value, details);
                }
                dataGridViewRadios.Rows.Clear();

                // Now populate the data grid with the attached radios.
                foreach (SPRPort sprPort in m_attachedRadios.SPRPorts)
                {
                    string errorStatusText = string.Empty;

                    // Load past selections.
                    if (selections.ContainsKey(sprPort.PortName))
                    {
                        // Retain prior values that have been input by the user.
                        details = selections[sprPort.PortName];
                        sprPort.IsSelected = details.Selected;
                        errorStatusText = details.StatusErrorText;
                        // Transient authentication statuses are not carried over, so a radio that
                        // has since authenticated does not keep showing them.
                        if (details.Status == Properties.Resources.NotAuthenticated ||
                            details.Status == Properties.Resources.Authenticating)
                        {
                            sprPort.StatusMessage = string.Empty;
                        }
                        else
                        {
                            sprPort.StatusMessage = details.Status;
                            sprPort.StatusTime = details.Time;
                        }
                    }

                    DataGridViewRow row = new DataGridViewRow();
                    row.CreateCells(dataGridViewRadios);
                    row.Tag = sprPort;

                    row.Cells[PortNameColumn.Index].Value = sprPort.PortName;
                    row.Cells[PortNameColumn.Index].ToolTipText = Properties.Resources.TeamRadio;
                    row.Cells[BatteryLevelColumn.Index].Value = sprPort.BatteryLevel;
                    // While monitoring is off or disabled, battery cells are shown as last-known
                    // values.
                    if (!checkBoxMonitorBatteryLevel.Checked || !checkBoxMonitorBatteryLevel.Enabled)
                    {
                        ShowRadioBatteryLevelDisabled(row);
                    }
                    row.Cells[SerialNumberColumn.Index].Value = sprPort.SerialNumber;
                    var firmwareVersion = DisplayFirmwareVersion(row, sprPort);
                    row.Cells[CurrentRoleIDColumn.Index].Value = sprPort.RoleId;
                    row.Cells[StatusColumn.Index].Value = sprPort.StatusMessage;
                    row.Cells[StatusColumn.Index].ErrorText = errorStatusText;
                    row.Cells[TimeColumn.Index].Value = sprPort.StatusTime;

                    DataGridViewCheckBoxCell cbc = row.Cells[SelectColumn.Index] as DataGridViewCheckBoxCell;
                    cbc.Value = sprPort.IsSelected;
                    cbc.Style.BackColor = dataGridViewRadios.RowsDefaultCellStyle.BackColor;

                    // Outside any programming phase an active unauthenticated port is shown in red
                    // with a tooltip, and a log line is written on every rebuild.
                    if (sprPort.IsActive && !sprPort.IsAuthenticated && !m_firmwareDownloadingInProgress && !m_firmwareInitializingInProgress && !m_waitingForRadioDetectionToComplete)
                    {
                        row.Cells[StatusColumn.Index].Style.ForeColor = Color.Red;
                        row.Cells[StatusColumn.Index].Value = Properties.Resources.NotAuthenticated;

                        string tip = string.Format("{0} at {1}, {2} ", Properties.Resources.NotAuthenticated, System.DateTime.Now.ToString("T"), Properties.Resources.IncorrectPassword);
                        row.Cells[CurrentRoleIDColumn.Index].ErrorText = tip;
                        LogProvider.LogProviderSingleton.AppendLineToLog(string.Format("{0} on {1} at {2}", Properties.Resources.NotAuthenticated, sprPort.PortName, System.DateTime.Now.ToString("T")));
                    }

                    // The Connection text is what DisplayConnectionStatus draws and what
                    // FirmwareUpdatedAndRadioDetected tests.
                    if (sprPort.IsActive == true)
                    {
                        row.Cells[ConnectionColumn.Index].Value = Properties.Resources.Connected;
                    }
                    else
                    {
                        row.Cells[ConnectionColumn.Index].Value = Properties.Resources.Disconnected;
                    }
                    
                    dataGridViewRadios.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendLine(ex.Message);
                msg.AppendLine(ex.StackTrace);
                MessageBox.Show(msg.ToString(), ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ClearStatusInDataGridViewRadios(string portName)
        {
            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                // A null port name clears the status and time of every row.
                if (portName == null || (string)row.Cells[PortNameColumn.Index].Value == portName)
                {
                    row.Cells[StatusColumn.Index].Value = string.Empty;
                    row.Cells[StatusColumn.Index].ErrorText = string.Empty;
                    row.Cells[TimeColumn.Index].Value = string.Empty;
                    row.Cells[TimeColumn.Index].ErrorText = string.Empty;
                }
            }
        }

        private void DisplayProgressMsg(string msg)
        {
            textBoxNotify.AppendText(DateTime.Now.ToString("T") + " " + msg);
            textBoxNotify.ScrollToCaret();
            textBoxNotify.AppendText(Environment.NewLine);
        }

        /// <summary>
        /// Formats a byte count with 1024-based units and two decimals, e.g. 1536 gives "1.50 KB";
        /// counts below 1024 print as "n Bytes", and values of 1 TiB or more return an empty
        /// string.
        /// </summary>
        private string FormatNumberSubstring(double byteCount)
        {
            string strFormattedStat = "";

            if (byteCount < 1024)
            {
                strFormattedStat = String.Format("{0} Bytes", byteCount);
            }
            else
                if (byteCount < 1048576)
                {
                    double KBytes = byteCount / 1024;
                    strFormattedStat = String.Format("{0:0.00} KB",
                       KBytes);
                }
                else
                    if (byteCount < 1024 * 1048576)
                    {
                        double MBytes = byteCount / 1048576;
                        strFormattedStat = String.Format("{0:0.00} MB",
                           MBytes);
                    }
                    else
                        if (byteCount < (long)1024 * 1048576 * 1024)
                        {
                            double GBytes = byteCount / 1048576 / 1024;
                            strFormattedStat = String.Format("{0:0.00} GB",
                               GBytes);
                        }
            return strFormattedStat;
        }

        /// <summary>
        /// Shows the password dialog and stores the new password only on OK; the battery monitor is
        /// disabled here and not re-enabled by this method.
        /// </summary>
        private DialogResult PasswordDialog()
        {
            DisableBatteryMonitor();

            SPRPasswordDlg passwordDlg = new SPRPasswordDlg();
            passwordDlg.TopMost = true;
            passwordDlg.Password = SprPassword;
            DialogResult dialogResult = passwordDlg.ShowDialog(this);

            if (dialogResult == DialogResult.OK)
            {
                SprPassword = passwordDlg.Password;
                m_versionManager.SprPassword = this.SprPassword;
            }
            passwordDlg.Close();

            return dialogResult;
        }

        /// <summary>
        /// Re-enumerates devices and starts authentication for any active unauthenticated radio;
        /// forceReAuthentication first clears every authentication flag so all active radios are
        /// checked again with the current password.
        /// </summary>
        private bool RescanAttachedRadios(bool forceReAuthentication)
        {
            bool timerNeeded = false;

            if (forceReAuthentication)
            {
                m_attachedRadios.ClearAllAuthenticationFlags();
            }

            // Now detect the radios attached to the system.
            m_attachedRadios.EnumerateDevices();

            // Authenticate radios if at least one radio is present.
            if (m_attachedRadios.Any(port => port.IsActive && !port.IsAuthenticated))
            {
                DisableBatteryMonitor();

                m_numberUnauthenticatedRadios = m_attachedRadios.CountActiveNotAuthenticated;

                if (!m_discoveryStatusForm.Visible)
                {
                    m_discoveryStatusForm.Show(this);
                }
                m_discoveryEngine.SprPassword = this.SprPassword;
                m_discoveryEngine.AuthenticateAndIdentifyRadios();
                timerNeeded = true;
            }

            // True means discovery was started and its completion will re-enable the controls.
            return timerNeeded;
        }

        /// <summary>
        /// Releases timers, the battery monitor, RNDIS state and event subscriptions when the
        /// dialog closes; called from the close button and from WndProc on WM_CLOSE.
        /// </summary>
        private void Cleanup()
        {
            // The timers stop first because the battery monitor is set to null a few lines below.
            BatteryLevelTimer.Enabled = false;
            discoveryTimer.Enabled = false;
            m_batteryLevelMonitor.BatteryLevel -= BatteryLevelReceived;
            m_batteryLevelMonitor.BatteryLevelError -= BatteryLevelErrorOccurred;
            m_batteryLevelMonitor.RemoveAllRadios();
            m_batteryLevelMonitor = null;
            // Runs before m_downloadManager is set to null, since EnableDisabledRndisDevices reads
            // the manager's UnexpectedArrivals.
            EnableDisabledRndisDevices();

            if (m_worker != null)
            {
                m_worker.Abort();
                m_worker.Join(2000); // Wait up to 2 seconds to finish..
            }

            if (m_downloadManager != null)
            {
                // Release references so that the client application can re-program again with another object.
                m_downloadManager.DownloadCanBeCanceled -= this.DownloadManager_DownloadCanBeCanceled;
                m_downloadManager.DownloadCanceled -= this.DownloadManager_DownloadCanceled;
                m_downloadManager.DownloadCompleted -= this.DownloadManager_DownloadCompleted;
                m_downloadManager.DownloadError -= this.DownloadManager_DownloadError;
                m_downloadManager.DownloadProgress -= this.DownloadManager_DownloadProgress;
                m_downloadManager = null;
            }

            if (m_discoveryEngine != null)
            {
                // The discovery windows are closed and the engine's events unhooked before the
                // engine and windows are disposed.
                m_discoveryStatusForm.Close();
                m_discoveryErrorForm.Close();
                m_discoveryEngine.RadioInfoRetrieved -= DiscoveryEngine_RadioInfoRetrieved;
                m_discoveryEngine.ActionCompleted -= DiscoveryEngine_ActionCompleted;
                m_discoveryEngine.Dispose();
                m_discoveryStatusForm.Dispose();
                m_discoveryErrorForm.Dispose();
                m_discoveryEngine = null;
            }
        }

        /// <summary>
        /// Re-enables the RNDIS devices the Download click disabled; when radios arrived
        /// unexpectedly, matching is done by comparing the recorded devices with those now
        /// disabled.
        /// </summary>
        private void EnableDisabledRndisDevices()
        {
            m_disabledRndisDevices.Clear();
            try
            {
                // With no unexpected arrivals, every recorded device is simply enabled again.
                if (m_downloadManager.UnexpectedArrivals.Count > 0)
                {
                    int deviceCount = DeviceHelper.CountRndisDevices();
                    if (deviceCount > 0)
                    {
                        for (int nIndex = 0; nIndex < deviceCount; nIndex++)
                        {
                            string device = DeviceHelper.GetRndisDeviceValue(nIndex);
                            var devInst = DeviceHelper.GetRndisDevInst(device);
                            if (!DeviceHelper.IsDeviceEnabled(devInst))
                            {
                                m_disabledRndisDevices.Add(device);
                            }
                        }

                        // Recorded devices that are still present and disabled are re-enabled.
                        IEnumerable<string> enabledDevices = m_enabledRndisDevices.Intersect(m_disabledRndisDevices);
                        foreach (var device in enabledDevices)
                        {
                            DeviceHelper.SetRndisDeviceEnabled(device, true);
                        }

                        var missingDevices = m_enabledRndisDevices.Except(m_disabledRndisDevices);
                        var arrivingDevices = m_disabledRndisDevices.Except(m_enabledRndisDevices);
                        // When the recorded devices now missing and the disabled devices never
                        // recorded each number exactly the unexpected arrivals, the newcomers are
                        // taken as the same devices under new identities and enabled; e.g.
                        // recorded A and B, now disabled B and C, one unexpected arrival: B is
                        // enabled, then A is missing and C new, so C is enabled.
                        if (arrivingDevices.Count() == m_downloadManager.UnexpectedArrivals.Count && missingDevices.Count() == m_downloadManager.UnexpectedArrivals.Count)
                        {
                            foreach (var device in arrivingDevices)
                            {
                                DeviceHelper.SetRndisDeviceEnabled(device, true);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var device in m_enabledRndisDevices)
                    {
                        DeviceHelper.SetRndisDeviceEnabled(device, true);
                    }
                }
            }
            catch(Exception)
            {
                // Any failure is reported only in the status strip.
                var status = Properties.Resources.RNDISDeviceErrorEnableError;
                toolStripStatusLabel1.Text = status;
            }
        }

        /// <summary>
        /// Converts a unit word to its byte multiplier; any text starting with "B" (such as
        /// "Bytes") is 1, and an unknown unit gives 0, which DisplayTransferProgress treats as no
        /// bar.
        /// </summary>
        private static float ParseUnit(string unitString)
        {
            float unitValue = 0;
            if (unitString.StartsWith("B"))
            {
                unitValue = 1;
            }
            else if (unitString == "KB")
            {
                unitValue = 1024;
            }
            else if (unitString == "MB")
            {
                unitValue = 1048576;
            }
            else if (unitString == "GB")
            {
                unitValue = 1048576 * 1024;
            }
            return unitValue;
        }

        /// <summary>
        /// Gets a list of firmware version strings from the currently selected radios.
        /// </summary>
        List<FirmwareVersion> QueryFirmwareVersionsFromSelectedRadios()
        {
            dataGridViewRadios.Refresh();
            IEnumerable<FirmwareVersion> firstBatch = dataGridViewRadios.Rows.Cast<DataGridViewRow>().Where(row => (bool)row.Cells[SelectColumn.Index].Value).Select(row => (FirmwareVersion)row.Cells[FirmwareVersionColumn.Index].Value);
            List<FirmwareVersion> listVersion;
            if (firstBatch.Count() == 0)
            {
                buttonDownload.Enabled = false;
                listVersion = new List<FirmwareVersion>();
            }
            else
            {
                listVersion = firstBatch.Distinct().ToList();     //  E.g: "2.3.7", "2.7.9", "2.7.9", "2.9.8"
            }
            return listVersion;
        }

        /// <summary>
        /// True as soon as one ticked row with a parsed version is compatible with the selected
        /// target and its upgrade maps to at least one firmware file; false when no version is
        /// selected or no row qualifies.
        /// </summary>
        private bool IsSelectedFirmwareVersionEligible()
        {
            bool eligible = false;
            if (listBoxVersions.SelectedIndex > -1)
            {
                var firmwareVersion = listBoxVersions.SelectedItem as FirmwareVersion;
                foreach (DataGridViewRow row in dataGridViewRadios.Rows)
                {
                    if ((bool)row.Cells[SelectColumn.Index].Value &&
                        row.Cells[FirmwareVersionColumn.Index].Value is RadioFirmwareVersion)
                    {
                        var radioFirmwareVersion = row.Cells[FirmwareVersionColumn.Index].Value as FirmwareVersion;
                        if (FirmwareVersionManager.IsCompatible(radioFirmwareVersion, firmwareVersion))
                        {
                            List<FirmwareDownloadTask> downloadTaskList = m_versionManager.GetUpgradeTasks(radioFirmwareVersion, firmwareVersion);
                            if (downloadTaskList != null)
                            {
                                var sb = new StringBuilder();
                                sb.Append(radioFirmwareVersion);
                                sb.Append("->");
                                sb.Append(firmwareVersion);
                                eligible = m_versionManager.FirmwareFilesToDownload(sb.ToString()) != null && m_versionManager.FirmwareFilesToDownload(sb.ToString()).Count > 0;
                                if (eligible)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return eligible;
        }

        /// <summary>
        /// The countdown is decremented before the test; the first tick, 1 s after the timer
        /// starts, switches the interval to 10 s, and reaching zero unchecks monitoring, which
        /// stops the timer through CheckedChanged.
        /// </summary>
        private void BatteryLevelTimer_Tick(object sender, EventArgs e)
        {
            if ((m_batteryLevelTimeout = m_batteryLevelTimeout - 1) > 0)
            {
                BatteryLevelTimer.Interval = 10000;
                GetBatteryLevel();
            }
            else
            {
                checkBoxMonitorBatteryLevel.Checked = false;
            }
        }

        /// <summary>
        /// Writes one radio's battery reading into its row; readings over 100 are clamped to 100.
        /// </summary>
        private void BatteryLevelReceived(BatteryLevelEventArgs eventArgs)
        {
            StringBuilder batteryLevel = new StringBuilder();
            var displayPercent = eventArgs.BatteryLevel > MAX_BATTERY_LEVEL ? MAX_BATTERY_LEVEL : eventArgs.BatteryLevel;
            batteryLevel.AppendFormat(FirmwareDownloadToolResource.BatteryLevelPercent, displayPercent);

            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                if ((string)row.Cells[PortNameColumn.Index].Value == eventArgs.PortName)
                {
                    row.Cells[BatteryLevelColumn.Index].Value = batteryLevel.ToString();
                    var remainingText = new StringBuilder();
                    remainingText.AppendFormat(FirmwareDownloadToolResource.BatteryLevelRemaining, displayPercent, DateTime.Now.ToShortTimeString());
                    var tipText = new StringBuilder();
                    if (displayPercent >= MIN_BATTERY_NEEDED_FOR_PROGRAMMING)
                    {
                        tipText.AppendFormat(FirmwareDownloadToolResource.BatteryLevelAt, displayPercent, DateTime.Now.ToShortTimeString());
                    }
                    else
                    {
                        tipText.AppendFormat(FirmwareDownloadToolResource.BatteryLevelTooLow, displayPercent, DateTime.Now.ToShortTimeString());
                    }
                    row.Cells[BatteryLevelColumn.Index].ToolTipText = tipText.ToString();
                    row.Cells[BatteryLevelColumn.Index].Style.BackColor = dataGridViewRadios.RowsDefaultCellStyle.BackColor;
                    row.Cells[BatteryLevelColumn.Index].Style.ForeColor = dataGridViewRadios.RowsDefaultCellStyle.ForeColor;

                    // A low reading unticks and locks the row; a later reading above the minimum
                    // does not unlock it here, as only EnableDialogControls recomputes ReadOnly
                    // from the cell text.
                    if (displayPercent < MIN_BATTERY_NEEDED_FOR_PROGRAMMING)
                    {
                        row.Cells[SelectColumn.Index].Value = false;
                        row.Cells[SelectColumn.Index].ReadOnly = true;
                    }
                    
                    break;
                }
            }
        }

        private void ShowBatteryLevelDisabled()
        {
            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                ShowRadioBatteryLevelDisabled(row);
            }
        }

        /// <summary>
        /// Wraps the current reading in the last-known format and appends the updates-disabled note
        /// to the tooltip; the prefix, unknown and EndsWith checks keep both from being applied
        /// twice.
        /// </summary>
        private void ShowRadioBatteryLevelDisabled(DataGridViewRow row)
        {
            var batteryLevel = new StringBuilder();
            string currentValue = (string)row.Cells[BatteryLevelColumn.Index].Value;
            row.Cells[BatteryLevelColumn.Index].Style.ForeColor = Color.Black;
            if (!string.IsNullOrEmpty(currentValue) && !currentValue.StartsWith(PREFIX) && !currentValue.StartsWith(UNKNOWN))
            {
                batteryLevel.AppendFormat(Properties.Resources.LastKnownBatteryValue, currentValue);
                row.Cells[BatteryLevelColumn.Index].Value = batteryLevel.ToString();
            }

            string currentTooltipValue = row.Cells[BatteryLevelColumn.Index].ToolTipText;
            if (!string.IsNullOrEmpty(currentTooltipValue) && !currentTooltipValue.EndsWith(Properties.Resources.BatteryUpdatesDisabled))
            {
                batteryLevel.Length = 0;
                batteryLevel.AppendFormat(Properties.Resources.JoinText, currentTooltipValue, Properties.Resources.BatteryUpdatesDisabled);
                row.Cells[BatteryLevelColumn.Index].ToolTipText = batteryLevel.ToString();
            }
        }

        /// <summary>
        /// Each poll rebuilds the monitor's list from the active, authenticated ports and lists
        /// their names in the notify box before requesting levels.
        /// </summary>
        private void GetBatteryLevel()
        {
            if (checkBoxMonitorBatteryLevel.Checked && checkBoxMonitorBatteryLevel.Enabled)
            {
                var sbRadios = new StringBuilder();
                sbRadios.Append(Properties.Resources.GetBatteryLevel);

                m_batteryLevelMonitor.ClearRadioList();
                foreach (SPRPort port in m_attachedRadios.SPRPorts)
                {
                    if (port.IsActive && port.IsAuthenticated)
                    {
                        m_batteryLevelMonitor.AddRadio(port.PortName, string.Empty, this.SprPassword);
                        sbRadios.Append(port.PortName + ", ");
                    }
                }

                sbRadios.Append(System.DateTime.Now.ToLongTimeString());
                textBoxNotify.Text = sbRadios.ToString();
                m_batteryLevelMonitor.GetBatteryLevels();
            }
        }

        /// <summary>
        /// Handlers are added when checked and removed when unchecked; since CheckedChanged fires
        /// only on a real change, additions and removals alternate and the handlers are never
        /// attached twice.
        /// </summary>
        private void checkBoxGetBatteryLevel_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxMonitorBatteryLevel.Refresh();

            if (checkBoxMonitorBatteryLevel.Checked)
            {
                m_batteryLevelMonitor.BatteryLevel += new BatteryLevelEventHandler(BatteryLevelReceived);
                m_batteryLevelMonitor.BatteryLevelError += new BatteryLevelErrorEventHandler(BatteryLevelErrorOccurred);
            }
            else
            {
                m_batteryLevelMonitor.BatteryLevel -= BatteryLevelReceived;
                m_batteryLevelMonitor.BatteryLevelError -= BatteryLevelErrorOccurred;
            }

            UpdateBatteryLevel();
        }

        /// <summary>
        /// Monitoring runs only when the box is both checked and enabled; starting sets a 1 s first
        /// tick and resets the countdown, stopping clears the monitor's radios and marks every
        /// battery cell as no longer updated.
        /// </summary>
        private void UpdateBatteryLevel()
        {
            if (checkBoxMonitorBatteryLevel.Checked && checkBoxMonitorBatteryLevel.Enabled)
            {
                BatteryLevelTimer.Enabled = true;
                BatteryLevelTimer.Interval = 1000;
                m_batteryLevelTimeout = BATTERY_MONITOR_TIMEOUT;
            }
            else
            {
                BatteryLevelTimer.Enabled = false;
                m_batteryLevelMonitor.RemoveAllRadios();
                ShowBatteryLevelDisabled();
            }
        }

        /// <summary>
        /// Any error logs the message, shows it in red on the radio's row, locks that row, and
        /// switches monitoring off for all radios.
        /// </summary>
        private void BatteryLevelErrorOccurred(BatteryLevelErrorEventArgs eventArgs)
        {
            var exceptionMessage = string.Format("BatteryLevelMonitor: {0}: {1}", eventArgs.PortName, eventArgs.ExceptionMessage);
            LogProvider.LogProviderSingleton.AppendLineToLog( exceptionMessage );

            foreach (DataGridViewRow row in dataGridViewRadios.Rows)
            {
                if ((string)row.Cells[PortNameColumn.Index].Value == eventArgs.PortName)
                {
                    string currentValue = (string)row.Cells[BatteryLevelColumn.Index].Value;
                    var batteryLevel = new StringBuilder();
                    if (!string.IsNullOrEmpty(currentValue) && !currentValue.StartsWith(PREFIX) && !currentValue.StartsWith(UNKNOWN))
                    {
                        batteryLevel.AppendFormat(Properties.Resources.LastKnownBatteryValue, currentValue);
                        row.Cells[BatteryLevelColumn.Index].Value = batteryLevel.ToString();
                    }
                    row.Cells[BatteryLevelColumn.Index].Style.ForeColor = Color.Red;
                    row.Cells[BatteryLevelColumn.Index].ToolTipText = exceptionMessage;

                    row.Cells[SelectColumn.Index].Value = false;
                    row.Cells[SelectColumn.Index].ReadOnly = true;
                    
                    break;
                }
            }
            checkBoxMonitorBatteryLevel.Checked = false;
        }

        /// <summary>
        /// The Enabled flag, not Checked, suspends and resumes polling, so the user's choice
        /// survives a programming run or discovery pass.
        /// </summary>
        private void EnableBatteryMonitor()
        {
            checkBoxMonitorBatteryLevel.Enabled = true;
            this.UpdateBatteryLevel();
        }

        private void DisableBatteryMonitor()
        {
            checkBoxMonitorBatteryLevel.Enabled = false;
            this.UpdateBatteryLevel();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer-created components, including the three timers, before the
            // base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareDownloadToolDlg));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.linkLabelSelectAll = new System.Windows.Forms.LinkLabel();
            this.selectLabel = new System.Windows.Forms.Label();
            this.linkLabelSelectNone = new System.Windows.Forms.LinkLabel();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.buttonFirmwareBrowse = new System.Windows.Forms.Button();
            this.textBoxWarningLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.textBoxNotify = new System.Windows.Forms.TextBox();
            this.labelElapsedTime = new System.Windows.Forms.Label();
            this.checkBoxDownload = new System.Windows.Forms.CheckBox();
            this.checkBoxInitialize = new System.Windows.Forms.CheckBox();
            this.checkBoxDetect = new System.Windows.Forms.CheckBox();
            this.progressPanel = new System.Windows.Forms.Panel();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.buttonRescanRadios = new System.Windows.Forms.Button();
            this.groupBoxDiagnostics = new System.Windows.Forms.GroupBox();
            this.labelMaxWait = new System.Windows.Forms.Label();
            this.labelInitialDelay = new System.Windows.Forms.Label();
            this.labelPacketTime = new System.Windows.Forms.Label();
            this.labelPortDelay = new System.Windows.Forms.Label();
            this.buttonOpenLog = new System.Windows.Forms.Button();
            this.labelDiagnostics = new System.Windows.Forms.Label();
            this.checkBoxDownloadLog = new System.Windows.Forms.CheckBox();
            this.listBoxVersions = new System.Windows.Forms.ListBox();
            this.groupBoxFirmwareVersions = new System.Windows.Forms.GroupBox();
            this.labelStartTime = new System.Windows.Forms.Label();
            this.firmwareVersionWarningTextBox = new System.Windows.Forms.TextBox();
            this.groupBoxAuthentication = new System.Windows.Forms.GroupBox();
            this.buttonEnterPassword = new System.Windows.Forms.Button();
            this.textBoxProgressLabel = new System.Windows.Forms.Label();
            this.elapsedTimeTimer = new System.Windows.Forms.Timer(this.components);
            this.BatteryLevelTimer = new System.Windows.Forms.Timer(this.components);
            this.checkBoxMonitorBatteryLevel = new System.Windows.Forms.CheckBox();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.discoveryTimer = new System.Windows.Forms.Timer(this.components);
            this.toolTipDiagnostics = new System.Windows.Forms.ToolTip(this.components);
            this.numericUpDownPortDelay = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownInitialDelay = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownMaxWait = new System.Windows.Forms.NumericUpDown();
            this.dataGridViewRadios = new TorteMex.PPS.UI.Core.DataGridViewEx();
            this.SelectColumn = new TorteMex.PPS.UI.Core.DataGridViewExCheckBoxColumn();
            this.PortNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ConnectionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BatteryLevelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SerialNumberColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CurrentRoleIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FirmwareVersionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StatusColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.numericUpDownPacketTime = new System.Windows.Forms.NumericUpDown();
            this.statusStrip.SuspendLayout();
            this.progressPanel.SuspendLayout();
            this.groupBoxDiagnostics.SuspendLayout();
            this.groupBoxFirmwareVersions.SuspendLayout();
            this.groupBoxAuthentication.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPortDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInitialDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxWait)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRadios)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPacketTime)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDownload
            // 
            this.buttonDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDownload.Location = new System.Drawing.Point(656, 400);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(63, 23);
            this.buttonDownload.TabIndex = 8;
            this.buttonDownload.Text = "Download";
            this.buttonDownload.UseVisualStyleBackColor = true;
            this.buttonDownload.Click += new System.EventHandler(this.ButtonDownload_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(733, 400);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(63, 23);
            this.buttonClose.TabIndex = 9;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // linkLabelSelectAll
            // 
            this.linkLabelSelectAll.Location = new System.Drawing.Point(52, 11);
            this.linkLabelSelectAll.Name = "linkLabelSelectAll";
            this.linkLabelSelectAll.Size = new System.Drawing.Size(18, 13);
            this.linkLabelSelectAll.TabIndex = 2;
            this.linkLabelSelectAll.TabStop = true;
            this.linkLabelSelectAll.Text = "All";
            this.linkLabelSelectAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelSelectAll_LinkClicked);
            // 
            // selectLabel
            // 
            this.selectLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selectLabel.Location = new System.Drawing.Point(10, 11);
            this.selectLabel.Name = "selectLabel";
            this.selectLabel.Size = new System.Drawing.Size(43, 13);
            this.selectLabel.TabIndex = 4;
            this.selectLabel.Text = "Select";
            // 
            // linkLabelSelectNone
            // 
            this.linkLabelSelectNone.Location = new System.Drawing.Point(69, 11);
            this.linkLabelSelectNone.Name = "linkLabelSelectNone";
            this.linkLabelSelectNone.Size = new System.Drawing.Size(33, 13);
            this.linkLabelSelectNone.TabIndex = 3;
            this.linkLabelSelectNone.TabStop = true;
            this.linkLabelSelectNone.Text = "None";
            this.linkLabelSelectNone.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelSelectNone_LinkClicked);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip.Location = new System.Drawing.Point(0, 434);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(807, 22);
            this.statusStrip.TabIndex = 7;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // buttonFirmwareBrowse
            // 
            this.buttonFirmwareBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFirmwareBrowse.Location = new System.Drawing.Point(579, 400);
            this.buttonFirmwareBrowse.Name = "buttonFirmwareBrowse";
            this.buttonFirmwareBrowse.Size = new System.Drawing.Size(63, 23);
            this.buttonFirmwareBrowse.TabIndex = 7;
            this.buttonFirmwareBrowse.Text = "Browse ...";
            this.buttonFirmwareBrowse.UseVisualStyleBackColor = true;
            this.buttonFirmwareBrowse.Click += new System.EventHandler(this.ButtonFirmwareBrowse_Click);
            // 
            // textBoxWarningLabel
            // 
            this.textBoxWarningLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWarningLabel.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxWarningLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxWarningLabel.ForeColor = System.Drawing.Color.Black;
            this.textBoxWarningLabel.Location = new System.Drawing.Point(48, 406);
            this.textBoxWarningLabel.Name = "textBoxWarningLabel";
            this.textBoxWarningLabel.Size = new System.Drawing.Size(437, 20);
            this.textBoxWarningLabel.TabIndex = 15;
            this.textBoxWarningLabel.Text = "Firmware update in progress... Please do not connect or disconnect any radios.";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(10, 253);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(620, 18);
            this.progressBar1.Step = 1;
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 14;
            // 
            // textBoxNotify
            // 
            this.textBoxNotify.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxNotify.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxNotify.ForeColor = System.Drawing.SystemColors.Desktop;
            this.textBoxNotify.Location = new System.Drawing.Point(10, 229);
            this.textBoxNotify.Multiline = true;
            this.textBoxNotify.Name = "textBoxNotify";
            this.textBoxNotify.ReadOnly = true;
            this.textBoxNotify.Size = new System.Drawing.Size(620, 18);
            this.textBoxNotify.TabIndex = 13;
            this.textBoxNotify.TabStop = false;
            this.textBoxNotify.Text = "(1) Select Radios, (2) Choose Firmware Version, (3) Click Download button.";
            this.textBoxNotify.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelElapsedTime
            // 
            this.labelElapsedTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelElapsedTime.AutoSize = true;
            this.labelElapsedTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelElapsedTime.Location = new System.Drawing.Point(636, 253);
            this.labelElapsedTime.Name = "labelElapsedTime";
            this.labelElapsedTime.Size = new System.Drawing.Size(99, 15);
            this.labelElapsedTime.TabIndex = 16;
            this.labelElapsedTime.Text = "Elapsed Time:";
            // 
            // checkBoxDownload
            // 
            this.checkBoxDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxDownload.AutoCheck = false;
            this.checkBoxDownload.BackColor = System.Drawing.SystemColors.Control;
            this.checkBoxDownload.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxDownload.Location = new System.Drawing.Point(6, 9);
            this.checkBoxDownload.Name = "checkBoxDownload";
            this.checkBoxDownload.Size = new System.Drawing.Size(416, 20);
            this.checkBoxDownload.TabIndex = 18;
            this.checkBoxDownload.TabStop = false;
            this.checkBoxDownload.Text = "Downloading radio firmware";
            this.checkBoxDownload.ThreeState = true;
            this.checkBoxDownload.UseVisualStyleBackColor = false;
            this.checkBoxDownload.Paint += new System.Windows.Forms.PaintEventHandler(this.checkBoxTransfer_Paint);
            // 
            // checkBoxInitialize
            // 
            this.checkBoxInitialize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxInitialize.AutoCheck = false;
            this.checkBoxInitialize.BackColor = System.Drawing.SystemColors.Control;
            this.checkBoxInitialize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxInitialize.Location = new System.Drawing.Point(6, 29);
            this.checkBoxInitialize.Name = "checkBoxInitialize";
            this.checkBoxInitialize.Size = new System.Drawing.Size(416, 20);
            this.checkBoxInitialize.TabIndex = 19;
            this.checkBoxInitialize.TabStop = false;
            this.checkBoxInitialize.Text = "Initializing radio firmware";
            this.checkBoxInitialize.ThreeState = true;
            this.checkBoxInitialize.UseVisualStyleBackColor = false;
            this.checkBoxInitialize.Paint += new System.Windows.Forms.PaintEventHandler(this.checkBoxInitialize_Paint);
            // 
            // checkBoxDetect
            // 
            this.checkBoxDetect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxDetect.AutoCheck = false;
            this.checkBoxDetect.BackColor = System.Drawing.SystemColors.Control;
            this.checkBoxDetect.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxDetect.Location = new System.Drawing.Point(6, 49);
            this.checkBoxDetect.Name = "checkBoxDetect";
            this.checkBoxDetect.Size = new System.Drawing.Size(416, 20);
            this.checkBoxDetect.TabIndex = 20;
            this.checkBoxDetect.TabStop = false;
            this.checkBoxDetect.Text = "Detecting radio";
            this.checkBoxDetect.ThreeState = true;
            this.checkBoxDetect.UseVisualStyleBackColor = false;
            this.checkBoxDetect.Paint += new System.Windows.Forms.PaintEventHandler(this.checkBoxDetect_Paint);
            // 
            // progressPanel
            // 
            this.progressPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressPanel.Controls.Add(this.checkBoxDetect);
            this.progressPanel.Controls.Add(this.checkBoxDownload);
            this.progressPanel.Controls.Add(this.checkBoxInitialize);
            this.progressPanel.Location = new System.Drawing.Point(12, 287);
            this.progressPanel.Name = "progressPanel";
            this.progressPanel.Size = new System.Drawing.Size(425, 75);
            this.progressPanel.TabIndex = 21;
            // 
            // buttonRescanRadios
            // 
            this.buttonRescanRadios.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRescanRadios.Location = new System.Drawing.Point(11, 53);
            this.buttonRescanRadios.Name = "buttonRescanRadios";
            this.buttonRescanRadios.Size = new System.Drawing.Size(152, 23);
            this.buttonRescanRadios.TabIndex = 1;
            this.buttonRescanRadios.Text = "Rescan Attached Radios";
            this.buttonRescanRadios.UseVisualStyleBackColor = true;
            this.buttonRescanRadios.Click += new System.EventHandler(this.ButtonRescan_Click);
            // 
            // groupBoxDiagnostics
            // 
            this.groupBoxDiagnostics.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.groupBoxDiagnostics.Controls.Add(this.numericUpDownPacketTime);
            this.groupBoxDiagnostics.Controls.Add(this.numericUpDownMaxWait);
            this.groupBoxDiagnostics.Controls.Add(this.numericUpDownInitialDelay);
            this.groupBoxDiagnostics.Controls.Add(this.numericUpDownPortDelay);
            this.groupBoxDiagnostics.Controls.Add(this.labelMaxWait);
            this.groupBoxDiagnostics.Controls.Add(this.labelInitialDelay);
            this.groupBoxDiagnostics.Controls.Add(this.labelPacketTime);
            this.groupBoxDiagnostics.Controls.Add(this.labelPortDelay);
            this.groupBoxDiagnostics.Controls.Add(this.buttonOpenLog);
            this.groupBoxDiagnostics.Controls.Add(this.labelDiagnostics);
            this.groupBoxDiagnostics.Controls.Add(this.checkBoxDownloadLog);
            this.groupBoxDiagnostics.Location = new System.Drawing.Point(108, 1);
            this.groupBoxDiagnostics.Name = "groupBoxDiagnostics";
            this.groupBoxDiagnostics.Size = new System.Drawing.Size(555, 56);
            this.groupBoxDiagnostics.TabIndex = 0;
            this.groupBoxDiagnostics.TabStop = false;
            this.groupBoxDiagnostics.Text = "Diagnostics";
            this.groupBoxDiagnostics.Visible = false;
            // 
            // labelMaxWait
            // 
            this.labelMaxWait.AutoSize = true;
            this.labelMaxWait.Location = new System.Drawing.Point(481, 35);
            this.labelMaxWait.Name = "labelMaxWait";
            this.labelMaxWait.Size = new System.Drawing.Size(68, 13);
            this.labelMaxWait.TabIndex = 18;
            this.labelMaxWait.Text = "sec max wait";
            // 
            // labelInitialDelay
            // 
            this.labelInitialDelay.AutoSize = true;
            this.labelInitialDelay.Location = new System.Drawing.Point(345, 35);
            this.labelInitialDelay.Name = "labelInitialDelay";
            this.labelInitialDelay.Size = new System.Drawing.Size(78, 13);
            this.labelInitialDelay.TabIndex = 16;
            this.labelInitialDelay.Text = "sec initial delay";
            // 
            // labelPacketTime
            // 
            this.labelPacketTime.AutoSize = true;
            this.labelPacketTime.Location = new System.Drawing.Point(52, 34);
            this.labelPacketTime.Name = "labelPacketTime";
            this.labelPacketTime.Size = new System.Drawing.Size(78, 13);
            this.labelPacketTime.TabIndex = 14;
            this.labelPacketTime.Text = "ms packet time";
            // 
            // labelPortDelay
            // 
            this.labelPortDelay.AutoSize = true;
            this.labelPortDelay.Location = new System.Drawing.Point(185, 35);
            this.labelPortDelay.Name = "labelPortDelay";
            this.labelPortDelay.Size = new System.Drawing.Size(69, 13);
            this.labelPortDelay.TabIndex = 14;
            this.labelPortDelay.Text = "ms port delay";
            // 
            // buttonOpenLog
            // 
            this.buttonOpenLog.Location = new System.Drawing.Point(387, 8);
            this.buttonOpenLog.Name = "buttonOpenLog";
            this.buttonOpenLog.Size = new System.Drawing.Size(62, 21);
            this.buttonOpenLog.TabIndex = 12;
            this.buttonOpenLog.Text = "Open Log";
            this.buttonOpenLog.UseVisualStyleBackColor = true;
            this.buttonOpenLog.Click += new System.EventHandler(this.buttonOpenLog_Click);
            // 
            // labelDiagnostics
            // 
            this.labelDiagnostics.AutoSize = true;
            this.labelDiagnostics.Location = new System.Drawing.Point(4, 12);
            this.labelDiagnostics.Name = "labelDiagnostics";
            this.labelDiagnostics.Size = new System.Drawing.Size(278, 13);
            this.labelDiagnostics.TabIndex = 1;
            this.labelDiagnostics.Text = "Using regular expression patterns from embedded text file.";
            // 
            // checkBoxDownloadLog
            // 
            this.checkBoxDownloadLog.AutoSize = true;
            this.checkBoxDownloadLog.Location = new System.Drawing.Point(455, 10);
            this.checkBoxDownloadLog.Name = "checkBoxDownloadLog";
            this.checkBoxDownloadLog.Size = new System.Drawing.Size(95, 17);
            this.checkBoxDownloadLog.TabIndex = 0;
            this.checkBoxDownloadLog.Text = "Download Log";
            this.checkBoxDownloadLog.UseVisualStyleBackColor = true;
            this.checkBoxDownloadLog.CheckedChanged += new System.EventHandler(this.checkBoxDownloadLog_CheckedChanged);
            // 
            // listBoxVersions
            // 
            this.listBoxVersions.FormattingEnabled = true;
            this.listBoxVersions.Location = new System.Drawing.Point(6, 14);
            this.listBoxVersions.Name = "listBoxVersions";
            this.listBoxVersions.Size = new System.Drawing.Size(120, 82);
            this.listBoxVersions.Sorted = true;
            this.listBoxVersions.TabIndex = 6;
            this.listBoxVersions.SelectedIndexChanged += new System.EventHandler(this.listBoxVersions_SelectedIndexChanged);
            // 
            // groupBoxFirmwareVersions
            // 
            this.groupBoxFirmwareVersions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFirmwareVersions.Controls.Add(this.listBoxVersions);
            this.groupBoxFirmwareVersions.Location = new System.Drawing.Point(639, 281);
            this.groupBoxFirmwareVersions.Name = "groupBoxFirmwareVersions";
            this.groupBoxFirmwareVersions.Size = new System.Drawing.Size(134, 108);
            this.groupBoxFirmwareVersions.TabIndex = 24;
            this.groupBoxFirmwareVersions.TabStop = false;
            this.groupBoxFirmwareVersions.Text = "Firmware Versions";
            // 
            // labelStartTime
            // 
            this.labelStartTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelStartTime.AutoSize = true;
            this.labelStartTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStartTime.Location = new System.Drawing.Point(636, 229);
            this.labelStartTime.Name = "labelStartTime";
            this.labelStartTime.Size = new System.Drawing.Size(73, 15);
            this.labelStartTime.TabIndex = 16;
            this.labelStartTime.Text = "Started at:";
            // 
            // firmwareVersionWarningTextBox
            // 
            this.firmwareVersionWarningTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.firmwareVersionWarningTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.firmwareVersionWarningTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.firmwareVersionWarningTextBox.ForeColor = System.Drawing.Color.Red;
            this.firmwareVersionWarningTextBox.Location = new System.Drawing.Point(10, 196);
            this.firmwareVersionWarningTextBox.Multiline = true;
            this.firmwareVersionWarningTextBox.Name = "firmwareVersionWarningTextBox";
            this.firmwareVersionWarningTextBox.ReadOnly = true;
            this.firmwareVersionWarningTextBox.Size = new System.Drawing.Size(787, 20);
            this.firmwareVersionWarningTextBox.TabIndex = 25;
            // 
            // groupBoxAuthentication
            // 
            this.groupBoxAuthentication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxAuthentication.Controls.Add(this.buttonEnterPassword);
            this.groupBoxAuthentication.Controls.Add(this.buttonRescanRadios);
            this.groupBoxAuthentication.Location = new System.Drawing.Point(456, 281);
            this.groupBoxAuthentication.Name = "groupBoxAuthentication";
            this.groupBoxAuthentication.Size = new System.Drawing.Size(174, 83);
            this.groupBoxAuthentication.TabIndex = 5;
            this.groupBoxAuthentication.TabStop = false;
            this.groupBoxAuthentication.Text = "Authentication";
            // 
            // buttonEnterPassword
            // 
            this.buttonEnterPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEnterPassword.Location = new System.Drawing.Point(11, 23);
            this.buttonEnterPassword.Name = "buttonEnterPassword";
            this.buttonEnterPassword.Size = new System.Drawing.Size(152, 23);
            this.buttonEnterPassword.TabIndex = 0;
            this.buttonEnterPassword.Text = "Enter RF-7800S Password";
            this.buttonEnterPassword.UseVisualStyleBackColor = true;
            this.buttonEnterPassword.Click += new System.EventHandler(this.ButtonEnterPassword_Click);
            // 
            // textBoxProgressLabel
            // 
            this.textBoxProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxProgressLabel.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxProgressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxProgressLabel.ForeColor = System.Drawing.Color.Black;
            this.textBoxProgressLabel.Location = new System.Drawing.Point(10, 368);
            this.textBoxProgressLabel.Name = "textBoxProgressLabel";
            this.textBoxProgressLabel.Size = new System.Drawing.Size(620, 29);
            this.textBoxProgressLabel.TabIndex = 27;
            this.textBoxProgressLabel.Text = "Intialializing radio firmware... Do not turn off radio power.";
            // 
            // elapsedTimeTimer
            // 
            this.elapsedTimeTimer.Interval = 1000;
            this.elapsedTimeTimer.Tick += new System.EventHandler(this.ElapsedTimeUpdate_Tick);
            // 
            // BatteryLevelTimer
            // 
            this.BatteryLevelTimer.Interval = 10000;
            this.BatteryLevelTimer.Tick += new System.EventHandler(this.BatteryLevelTimer_Tick);
            // 
            // checkBoxMonitorBatteryLevel
            // 
            this.checkBoxMonitorBatteryLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxMonitorBatteryLevel.AutoSize = true;
            this.checkBoxMonitorBatteryLevel.Location = new System.Drawing.Point(669, 11);
            this.checkBoxMonitorBatteryLevel.Name = "checkBoxMonitorBatteryLevel";
            this.checkBoxMonitorBatteryLevel.Size = new System.Drawing.Size(126, 17);
            this.checkBoxMonitorBatteryLevel.TabIndex = 1;
            this.checkBoxMonitorBatteryLevel.Text = "Monitor Battery Level";
            this.checkBoxMonitorBatteryLevel.UseVisualStyleBackColor = true;
            this.checkBoxMonitorBatteryLevel.CheckedChanged += new System.EventHandler(this.checkBoxGetBatteryLevel_CheckedChanged);
            // 
            // pictureBoxWarning
            // 
            this.pictureBoxWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBoxWarning.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxWarning.Image")));
            this.pictureBoxWarning.Location = new System.Drawing.Point(10, 400);
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.Size = new System.Drawing.Size(32, 30);
            this.pictureBoxWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxWarning.TabIndex = 28;
            this.pictureBoxWarning.TabStop = false;
            this.pictureBoxWarning.Visible = false;
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonHelp.Location = new System.Drawing.Point(502, 400);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(63, 23);
            this.buttonHelp.TabIndex = 29;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // discoveryTimer
            // 
            this.discoveryTimer.Tick += new System.EventHandler(this.discoveryTimer_Tick);
            // 
            // numericUpDownPortDelay
            // 
            this.numericUpDownPortDelay.Location = new System.Drawing.Point(136, 32);
            this.numericUpDownPortDelay.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownPortDelay.Name = "numericUpDownPortDelay";
            this.numericUpDownPortDelay.Size = new System.Drawing.Size(46, 20);
            this.numericUpDownPortDelay.TabIndex = 19;
            this.numericUpDownPortDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownPortDelay.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // numericUpDownInitialDelay
            // 
            this.numericUpDownInitialDelay.Location = new System.Drawing.Point(296, 32);
            this.numericUpDownInitialDelay.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownInitialDelay.Name = "numericUpDownInitialDelay";
            this.numericUpDownInitialDelay.Size = new System.Drawing.Size(46, 20);
            this.numericUpDownInitialDelay.TabIndex = 19;
            this.numericUpDownInitialDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownInitialDelay.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // numericUpDownMaxWait
            // 
            this.numericUpDownMaxWait.Location = new System.Drawing.Point(432, 32);
            this.numericUpDownMaxWait.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownMaxWait.Name = "numericUpDownMaxWait";
            this.numericUpDownMaxWait.Size = new System.Drawing.Size(46, 20);
            this.numericUpDownMaxWait.TabIndex = 19;
            this.numericUpDownMaxWait.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownMaxWait.Value = new decimal(new int[] {
            150,
            0,
            0,
            0});
            // 
            // dataGridViewRadios
            // 
            this.dataGridViewRadios.AllowUserToAddRows = false;
            this.dataGridViewRadios.AllowUserToDeleteRows = false;
            this.dataGridViewRadios.AllowUserToOrderColumns = true;
            this.dataGridViewRadios.AllowUserToResizeRows = false;
            this.dataGridViewRadios.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewRadios.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewRadios.ClearSelectionWhenBackgroundClicked = false;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle8.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewRadios.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewRadios.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewRadios.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SelectColumn,
            this.PortNameColumn,
            this.ConnectionColumn,
            this.BatteryLevelColumn,
            this.SerialNumberColumn,
            this.CurrentRoleIDColumn,
            this.FirmwareVersionColumn,
            this.StatusColumn,
            this.TimeColumn});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewRadios.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewRadios.DisableLastChecked = false;
            this.dataGridViewRadios.EnterKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExEnterBehavior.NextRowFirstCell;
            this.dataGridViewRadios.FirstEditColumnIndex = 0;
            this.dataGridViewRadios.LastEditColumnIndex = 0;
            this.dataGridViewRadios.Location = new System.Drawing.Point(10, 62);
            this.dataGridViewRadios.MinimumSize = new System.Drawing.Size(572, 31);
            this.dataGridViewRadios.Name = "dataGridViewRadios";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewRadios.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewRadios.RowHeadersVisible = false;
            this.dataGridViewRadios.Size = new System.Drawing.Size(787, 128);
            this.dataGridViewRadios.TabIndex = 4;
            this.dataGridViewRadios.TabKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExTabBehavior.NextCellOrFirstCellNextRow;
            this.dataGridViewRadios.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewRadios_CellClick);
            this.dataGridViewRadios.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewRadios_CellPainting);
            this.dataGridViewRadios.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewRadios_CellValueChanged);
            this.dataGridViewRadios.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewRadios_DataError);
            // 
            // SelectColumn
            // 
            this.SelectColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            dataGridViewCellStyle5.NullValue = false;
            this.SelectColumn.DefaultCellStyle = dataGridViewCellStyle5;
            this.SelectColumn.FillWeight = 120F;
            this.SelectColumn.HeaderText = "Select";
            this.SelectColumn.Name = "SelectColumn";
            this.SelectColumn.Width = 43;
            // 
            // PortNameColumn
            // 
            this.PortNameColumn.FillWeight = 50F;
            this.PortNameColumn.HeaderText = "Port Name";
            this.PortNameColumn.Name = "PortNameColumn";
            this.PortNameColumn.ReadOnly = true;
            this.PortNameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.PortNameColumn.Width = 50;
            // 
            // ConnectionColumn
            // 
            this.ConnectionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ConnectionColumn.DefaultCellStyle = dataGridViewCellStyle6;
            this.ConnectionColumn.FillWeight = 85F;
            this.ConnectionColumn.HeaderText = "Connection Status";
            this.ConnectionColumn.Name = "ConnectionColumn";
            this.ConnectionColumn.ReadOnly = true;
            this.ConnectionColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ConnectionColumn.Width = 90;
            // 
            // BatteryLevelColumn
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.BatteryLevelColumn.DefaultCellStyle = dataGridViewCellStyle7;
            this.BatteryLevelColumn.FillWeight = 60F;
            this.BatteryLevelColumn.HeaderText = "Battery Level";
            this.BatteryLevelColumn.Name = "BatteryLevelColumn";
            this.BatteryLevelColumn.ReadOnly = true;
            this.BatteryLevelColumn.Width = 60;
            // 
            // SerialNumberColumn
            // 
            this.SerialNumberColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.SerialNumberColumn.DefaultCellStyle = dataGridViewCellStyle9;
            this.SerialNumberColumn.FillWeight = 110F;
            this.SerialNumberColumn.HeaderText = "Serial Number";
            this.SerialNumberColumn.Name = "SerialNumberColumn";
            this.SerialNumberColumn.ReadOnly = true;
            this.SerialNumberColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.SerialNumberColumn.Width = 90;
            // 
            // CurrentRoleIDColumn
            // 
            this.CurrentRoleIDColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.CurrentRoleIDColumn.DefaultCellStyle = dataGridViewCellStyle10;
            this.CurrentRoleIDColumn.HeaderText = "Role ID";
            this.CurrentRoleIDColumn.Name = "CurrentRoleIDColumn";
            this.CurrentRoleIDColumn.ReadOnly = true;
            this.CurrentRoleIDColumn.Width = 63;
            // 
            // FirmwareVersionColumn
            // 
            this.FirmwareVersionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.FirmwareVersionColumn.DefaultCellStyle = dataGridViewCellStyle4;
            this.FirmwareVersionColumn.FillWeight = 55F;
            this.FirmwareVersionColumn.HeaderText = "Firmware Version";
            this.FirmwareVersionColumn.Name = "FirmwareVersionColumn";
            this.FirmwareVersionColumn.ReadOnly = true;
            this.FirmwareVersionColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.FirmwareVersionColumn.Width = 70;
            // 
            // StatusColumn
            // 
            this.StatusColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.StatusColumn.HeaderText = "Status";
            this.StatusColumn.Name = "StatusColumn";
            this.StatusColumn.ReadOnly = true;
            // 
            // TimeColumn
            // 
            this.TimeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.TimeColumn.FillWeight = 40F;
            this.TimeColumn.HeaderText = "Time";
            this.TimeColumn.Name = "TimeColumn";
            this.TimeColumn.ReadOnly = true;
            // 
            // numericUpDownPacketTime
            // 
            this.numericUpDownPacketTime.Location = new System.Drawing.Point(4, 32);
            this.numericUpDownPacketTime.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownPacketTime.Name = "numericUpDownPacketTime";
            this.numericUpDownPacketTime.Size = new System.Drawing.Size(46, 20);
            this.numericUpDownPacketTime.TabIndex = 20;
            this.numericUpDownPacketTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownPacketTime.Value = new decimal(new int[] {
            240,
            0,
            0,
            0});
            // 
            // FirmwareDownloadToolDlg
            // 
            this.AcceptButton = this.buttonDownload;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(807, 456);
            this.ControlBox = false;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.pictureBoxWarning);
            this.Controls.Add(this.checkBoxMonitorBatteryLevel);
            this.Controls.Add(this.textBoxProgressLabel);
            this.Controls.Add(this.groupBoxAuthentication);
            this.Controls.Add(this.firmwareVersionWarningTextBox);
            this.Controls.Add(this.groupBoxFirmwareVersions);
            this.Controls.Add(this.groupBoxDiagnostics);
            this.Controls.Add(this.progressPanel);
            this.Controls.Add(this.labelStartTime);
            this.Controls.Add(this.labelElapsedTime);
            this.Controls.Add(this.textBoxWarningLabel);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.textBoxNotify);
            this.Controls.Add(this.buttonFirmwareBrowse);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.dataGridViewRadios);
            this.Controls.Add(this.linkLabelSelectNone);
            this.Controls.Add(this.selectLabel);
            this.Controls.Add(this.linkLabelSelectAll);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonDownload);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(730, 384);
            this.Name = "FirmwareDownloadToolDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RF-7800S Radio Firmware Download Tool";
            this.Load += new System.EventHandler(this.FirmwareDownloadToolDlg_Load);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.progressPanel.ResumeLayout(false);
            this.groupBoxDiagnostics.ResumeLayout(false);
            this.groupBoxDiagnostics.PerformLayout();
            this.groupBoxFirmwareVersions.ResumeLayout(false);
            this.groupBoxAuthentication.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPortDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInitialDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxWait)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRadios)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPacketTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Windows Form Designer generated code
    }
}
