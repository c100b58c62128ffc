/*
 * Shows the attached radios and runs a ProgrammingEngine over the ones the user checks. The
 * constructor reads the plan's name and description, builds the engine and routes its three events
 * through OnUiThread, so every handler runs on the form's thread. Load fills the list through
 * RefreshRadios. A click on Program copies the row checks and option boxes into the shared
 * SPRPortCollection, asks for the password and hands the collection to the engine. m_programming
 * is set at that point and cleared only when ActionCompleted reports an action outside the four it
 * names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Programming.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    /// <summary>
    /// The dialog RF7800SProgrammer shows to program a plan into the radios attached: it lists the
    /// radios' ports (SPRPortCollection) with the plan's station each one is programmed as, asks the
    /// radios' password (SPRPasswordDlg) and drives a ProgrammingEngine over the checked ports,
    /// showing its progress, results and notifications. Closing it during a run aborts the run.
    /// </summary>
    public class ProgrammingDialog : Form
    {
        private readonly ProgrammingEngine m_engine;
        /// <summary>
        /// One collection for the dialog's life. List rows hold its SPRPort objects in Tag, and the
        /// same collection goes to the engine, so choices made in the list reach the run.
        /// </summary>
        private readonly SPRPortCollection m_ports = new SPRPortCollection();
        private readonly string m_stationName;
        private readonly string m_planName;
        private readonly string m_planDescription;
        /// <summary>
        /// True from the start of a run until EngineActionCompleted takes its default branch. The
        /// button rules, EngineProgressChanged and OnFormClosing all read it.
        /// </summary>
        private bool m_programming;

        private ListView m_radioList;
        private ComboBox m_stationComboBox;
        private CheckBox m_planCheckBox;
        private CheckBox m_keysCheckBox;
        private CheckBox m_camCheckBox;
        private CheckBox m_signCheckBox;
        private Button m_refreshButton;
        private Button m_programButton;
        private Button m_abortButton;
        private Button m_closeButton;
        private ProgressBar m_progressBar;
        private Label m_statusLabel;
        private ListBox m_notificationList;

        public ProgrammingDialog(IProgrammable parentStation, XmlDocument planData, IProgrammingStatus statusRecipient, IEnumerable<IStation> stationList)
        {
            // parentStation must also implement IStation; otherwise this cast throws before the
            // engine is built.
            m_stationName = ((IStation)parentStation).Name;
            m_planName = InnerText(planData, "/Plan/Name");
            m_planDescription = InnerText(planData, "/Plan/Description");

            m_engine = new ProgrammingEngine(planData, parentStation, stationList);
            // Each handler is queued onto the form's thread. Events raised before the handle
            // exists or after disposal are dropped (see OnUiThread).
            m_engine.ActionCompleted += (action, result, portName, message) => OnUiThread(() => EngineActionCompleted(action, result, portName, message));
            m_engine.ProgressChanged += (status, value, max) => OnUiThread(() => EngineProgressChanged(status, value, max));
            m_engine.UserNotification += notification => OnUiThread(() => AddNotification(notification));

            InitializeComponent();
            // Only names are added, which is why StationSelected can cast SelectedItem to string.
            m_stationComboBox.Items.AddRange(stationList.Select(station => (object)station.Name).ToArray());
            Load += delegate { RefreshRadios(); };
        }

        /// <summary>
        /// Finds the radios attached; each new one is programmed as the station the dialog was
        /// opened for until another station is chosen for it.
        /// </summary>
        private void RefreshRadios()
        {
            m_ports.EnumerateDevices();
            m_radioList.Items.Clear();
            foreach (SPRPort port in m_ports.SPRPorts.Where(port => port.IsActive))
            {
                // Only a port with no station yet gets the dialog's station, plan name and
                // description. A station chosen through StationSelected is kept across refreshes
                // as long as the collection returns the same port object.
                if (port.NewRoleId.Length == 0)
                {
                    port.NewRoleId = m_stationName;
                    port.NewConfigId = m_planName;
                    port.NewDesc = m_planDescription;
                }
                // Subitems follow the column order Port, Station, Status. Tag keeps the port so
                // later handlers can match a row to it by reference.
                ListViewItem item = new ListViewItem(new[] { port.PortName, port.NewRoleId, port.StatusMessage }) { Checked = port.IsSelected, Tag = port };
                m_radioList.Items.Add(item);
            }
            m_statusLabel.Text = m_radioList.Items.Count + " " + Resources.Attached;
            m_programButton.Enabled = !m_programming && m_radioList.Items.Count > 0;
        }

        private void ProgramButtonClick(object sender, EventArgs e)
        {
            // Checks are copied back first, so the test below and the engine see the current
            // selection and not the one from the last refresh.
            foreach (ListViewItem item in m_radioList.Items)
            {
                ((SPRPort)item.Tag).IsSelected = item.Checked;
            }
            if (!m_ports.SPRPorts.Any(port => port.IsActive && port.IsSelected))
            {
                return;
            }
            using (SPRPasswordDlg passwordDlg = new SPRPasswordDlg())
            {
                // Cancelling the password dialog returns before any option or status is changed,
                // so no run starts.
                if (passwordDlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                m_engine.SprPassword = passwordDlg.Password;
            }

            m_ports.ProgramPlan = m_planCheckBox.Checked;
            m_ports.ProgramKeys = m_keysCheckBox.Checked;
            m_ports.ProgramCam = m_camCheckBox.Checked;
            m_ports.ClearStatus();
            m_notificationList.Items.Clear();
            SetProgramming(true);
            m_statusLabel.Text = Resources.BeginProgramming + " " + Resources.DoNotConnectOrDisconnect;
            m_engine.Program(m_ports, m_signCheckBox.Checked);
        }

        /// <summary>
        /// Maps the engine's action to a status text. Any action other than the four listed ends
        /// the run: an ActionResult of Success shows ProgrammingCompletedSuccessfully, and any
        /// other result puts message into ProgrammingFailed's placeholder.
        /// </summary>
        private void EngineActionCompleted(ProgrammingEngine.ActionType action, ProgrammingEngine.ActionResult result, string portName, string message)
        {
            string status;
            switch (action)
            {
                case ProgrammingEngine.ActionType.StartProgramingSession:
                    status = Resources.ProgrammingSessionStarted;
                    break;
                case ProgrammingEngine.ActionType.StartPrograming:
                    status = Resources.ProgrammingStarted;
                    break;
                case ProgrammingEngine.ActionType.ProgramRadio:
                    status = Resources.ProgrammingCompleted;
                    break;
                case ProgrammingEngine.ActionType.ResetInProgress:
                    status = Resources.WaitingForReset;
                    break;
                default:
                    status = result == ProgrammingEngine.ActionResult.Success ? Resources.ProgrammingCompletedSuccessfully : string.Format(Resources.ProgrammingFailed, message);
                    // The only place a run is marked finished; this re-enables Program and Refresh
                    // and disables Abort.
                    SetProgramming(false);
                    break;
            }
            // a radio's reset is shown on its row; the status line keeps the run's result
            if (action != ProgrammingEngine.ActionType.ResetInProgress)
            {
                m_statusLabel.Text = status;
            }
            if (m_ports.Contains(portName))
            {
                SPRPort port = m_ports[portName];
                port.StatusMessage = status;
                port.StatusTime = DateTime.Now.ToString("T");
                foreach (ListViewItem item in m_radioList.Items)
                {
                    if (item.Tag == port)
                    {
                        item.SubItems[2].Text = status;
                    }
                }
            }
        }

        private void EngineProgressChanged(string status, long value, long max)
        {
            // the session's shutdown after the run's end leaves the result shown
            if (m_programming)
            {
                m_statusLabel.Text = status;
            }
            // Maximum is kept at least 1 and Value within 0..Maximum. For example, value 150 with
            // max 100 shows 100, value -5 shows 0, and max 0 becomes 1.
            m_progressBar.Maximum = (int)Math.Max(max, 1);
            m_progressBar.Value = (int)Math.Max(0, Math.Min(value, m_progressBar.Maximum));
        }

        private void AddNotification(string notification)
        {
            if (!string.IsNullOrEmpty(notification))
            {
                m_notificationList.Items.Add(notification);
            }
        }

        private void SetProgramming(bool programming)
        {
            m_programming = programming;
            m_programButton.Enabled = !programming && m_radioList.Items.Count > 0;
            m_refreshButton.Enabled = !programming;
            m_abortButton.Enabled = programming;
        }

        /// <summary>
        /// Gives every selected row the chosen station, both on its port's NewRoleId and in the
        /// Station column.
        /// </summary>
        private void StationSelected(object sender, EventArgs e)
        {
            foreach (ListViewItem item in m_radioList.SelectedItems)
            {
                ((SPRPort)item.Tag).NewRoleId = (string)m_stationComboBox.SelectedItem;
                item.SubItems[1].Text = (string)m_stationComboBox.SelectedItem;
            }
        }

        /// <summary>
        /// Closing mid-run asks the engine to abort. This method does not cancel the close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (m_programming)
            {
                m_engine.Abort();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_engine.Dispose();
                m_ports.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInvoke needs a window handle, hence the check. It queues the action and returns
        /// without waiting.
        /// </summary>
        private void OnUiThread(MethodInvoker action)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(action);
            }
        }

        private static string InnerText(XmlDocument planData, string path)
        {
            XmlNode node = planData.SelectSingleNode(path);
            return node == null ? string.Empty : node.InnerText;
        }

        /// <summary>
        /// Docked controls are laid out from the last added to the first. So the buttons take the
        /// very bottom, with the progress bar, status label and notification list stacked above
        /// them. The options row takes the top, and the radio list, added first, fills the rest.
        /// Close is the CancelButton, so Escape also closes the dialog through OnFormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            m_radioList = new ListView { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true, FullRowSelect = true, HideSelection = false };
            m_radioList.Columns.Add("Port", 120);
            m_radioList.Columns.Add("Station", 140);
            m_radioList.Columns.Add("Status", 260);
            m_stationComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
            m_stationComboBox.SelectedIndexChanged += StationSelected;
            m_planCheckBox = new CheckBox { Text = "Plan", Checked = true, AutoSize = true };
            m_keysCheckBox = new CheckBox { Text = "Keys", Checked = true, AutoSize = true };
            m_camCheckBox = new CheckBox { Text = "CAM", Checked = true, AutoSize = true };
            m_signCheckBox = new CheckBox { Text = "Sign", AutoSize = true };
            m_refreshButton = new Button { Text = "Refresh", AutoSize = true };
            m_refreshButton.Click += delegate { RefreshRadios(); };
            m_programButton = new Button { Text = "Program", AutoSize = true, Enabled = false };
            m_programButton.Click += ProgramButtonClick;
            m_abortButton = new Button { Text = "Abort", AutoSize = true, Enabled = false };
            m_abortButton.Click += delegate { m_engine.Abort(); };
            m_closeButton = new Button { Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };

            FlowLayoutPanel options = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            options.Controls.AddRange(new Control[] { m_stationComboBox, m_planCheckBox, m_keysCheckBox, m_camCheckBox, m_signCheckBox });
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { m_closeButton, m_abortButton, m_programButton, m_refreshButton });
            m_progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 18 };
            m_statusLabel = new Label { Dock = DockStyle.Bottom, Height = 36 };
            m_notificationList = new ListBox { Dock = DockStyle.Bottom, Height = 90, HorizontalScrollbar = true };

            Controls.Add(m_radioList);
            Controls.Add(options);
            Controls.Add(m_notificationList);
            Controls.Add(m_statusLabel);
            Controls.Add(m_progressBar);
            Controls.Add(buttons);
            Text = "RF-7800S " + m_stationName;
            ClientSize = new Size(560, 380);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = m_closeButton;
        }
    }
}
