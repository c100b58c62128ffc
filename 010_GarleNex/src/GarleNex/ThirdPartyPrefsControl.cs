/*
 * Edits one third-party application entry in a Windows Forms control. A ThirdPartyConfigItem is
 * copied into the child controls by RefreshDisplay, and a new item is rebuilt from those controls
 * by the Configuration getter. Most control change handlers end in ModificationsMade, which calls
 * the owner's dirty callback. The m_bDirty flag stays false while RefreshDisplay fills the
 * controls, so loading an item does not look like a user edit. Checking the local-install box
 * locks the destination address to the loopback constant, and choosing a format replaces both port
 * values.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Text.RegularExpressions;

using Jalvelin.Utility.Config;

namespace GarleNex
{
    public class ThirdPartyPrefsControl : System.Windows.Forms.UserControl
    {
        #region Designer Goop

        private System.Windows.Forms.TextBox m_tbAppName;
        private System.Windows.Forms.TextBox m_tbAppPath;
        private System.Windows.Forms.NumericUpDown m_udTransmitPort;
        /// <summary>
        /// Its two items come from resources, and an item's index must match the numeric value of
        /// ThirdPartyConfigItem.InterfaceType, because both RefreshDisplay and the Configuration
        /// getter convert directly between the two.
        /// </summary>
        private System.Windows.Forms.ComboBox m_cbFormat;
        private System.Windows.Forms.Button m_bBrowse;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Holds the destination address as a string, which passes unchanged to and from
        /// ThirdPartyConfigItem.DestinationIP.
        /// </summary>
        private Jalvelin.Utility.Config.IPAddressBoxEx m_ipDestination;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label m_lNotes;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown m_udReceivePort;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox m_cbLocallyInstalled;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both port spinners get a maximum of 65535, the highest UDP port, so any value they hold
        /// fits in a port number.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThirdPartyPrefsControl));
            this.m_tbAppName = new System.Windows.Forms.TextBox();
            this.m_tbAppPath = new System.Windows.Forms.TextBox();
            this.m_udTransmitPort = new System.Windows.Forms.NumericUpDown();
            this.m_cbFormat = new System.Windows.Forms.ComboBox();
            this.m_bBrowse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_lNotes = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.m_udReceivePort = new System.Windows.Forms.NumericUpDown();
            this.m_cbLocallyInstalled = new System.Windows.Forms.CheckBox();
            this.m_ipDestination = new Jalvelin.Utility.Config.IPAddressBoxEx();
            this.SuspendLayout();
            // 
            // m_tbAppName
            // 
            resources.ApplyResources(this.m_tbAppName, "m_tbAppName");
            this.m_tbAppName.Name = "m_tbAppName";
            this.m_tbAppName.Validating += new System.ComponentModel.CancelEventHandler(this.m_tbAppName_Validating);
            this.m_tbAppName.TextChanged += new System.EventHandler(this.m_tbAppName_TextChanged);
            // 
            // m_tbAppPath
            // 
            resources.ApplyResources(this.m_tbAppPath, "m_tbAppPath");
            this.m_tbAppPath.Name = "m_tbAppPath";
            this.m_tbAppPath.TextChanged += new System.EventHandler(this.m_tbAppPath_TextChanged);
            // 
            // m_udTransmitPort
            // 
            resources.ApplyResources(this.m_udTransmitPort, "m_udTransmitPort");
            this.m_udTransmitPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.m_udTransmitPort.Name = "m_udTransmitPort";
            this.m_udTransmitPort.ValueChanged += new System.EventHandler(this.m_udTransmitPort_ValueChanged);
            // 
            // m_cbFormat
            // 
            this.m_cbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.m_cbFormat.Items.Add(resources.GetString("m_cbFormat.Items"));
            this.m_cbFormat.Items.Add(resources.GetString("m_cbFormat.Items1"));
            resources.ApplyResources(this.m_cbFormat, "m_cbFormat");
            this.m_cbFormat.Name = "m_cbFormat";
            this.m_cbFormat.SelectedIndexChanged += new System.EventHandler(this.m_cbFormat_SelectedIndexChanged);
            // 
            // m_bBrowse
            // 
            resources.ApplyResources(this.m_bBrowse, "m_bBrowse");
            this.m_bBrowse.Name = "m_bBrowse";
            this.m_bBrowse.Click += new System.EventHandler(this.m_bBrowse_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_lNotes
            // 
            resources.ApplyResources(this.m_lNotes, "m_lNotes");
            this.m_lNotes.Name = "m_lNotes";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // m_udReceivePort
            // 
            resources.ApplyResources(this.m_udReceivePort, "m_udReceivePort");
            this.m_udReceivePort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.m_udReceivePort.Name = "m_udReceivePort";
            this.m_udReceivePort.ValueChanged += new System.EventHandler(this.m_udReceivePort_ValueChanged);
            // 
            // m_cbLocallyInstalled
            // 
            resources.ApplyResources(this.m_cbLocallyInstalled, "m_cbLocallyInstalled");
            this.m_cbLocallyInstalled.Name = "m_cbLocallyInstalled";
            this.m_cbLocallyInstalled.CheckStateChanged += new System.EventHandler(this.m_cbLocallyInstalled_CheckStateChanged);
            // 
            // m_ipDestination
            // 
            this.m_ipDestination.BackColor = System.Drawing.Color.White;
            this.m_ipDestination.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_ipDestination.IPAddress = "192.168.1.100";
            resources.ApplyResources(this.m_ipDestination, "m_ipDestination");
            this.m_ipDestination.Mask = "0.0.0.0";
            this.m_ipDestination.Name = "m_ipDestination";
            this.m_ipDestination.ReadOnly = false;
            this.m_ipDestination.Subnet = "0.0.0.0";
            this.m_ipDestination.ValidateInput = true;
            this.m_ipDestination.IPAddressChanged += new System.EventHandler(this.m_ipDestination_IPAddressChanged);
            // 
            // ThirdPartyPrefsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.m_ipDestination);
            this.Controls.Add(this.m_cbLocallyInstalled);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.m_udReceivePort);
            this.Controls.Add(this.m_lNotes);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_bBrowse);
            this.Controls.Add(this.m_cbFormat);
            this.Controls.Add(this.m_udTransmitPort);
            this.Controls.Add(this.m_tbAppPath);
            this.Controls.Add(this.m_tbAppName);
            this.Name = "ThirdPartyPrefsControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        #endregion

        #region Constants
        /// <summary>
        /// Pattern looked for anywhere in the application path, ignoring case, to decide whether to
        /// show the notes text.
        /// </summary>
        protected const string C2CE_REGEX = "C2CE";
        #endregion

        #region Member Variables
        private ThirdPartyConfigItem m_configItem;
        /// <summary>
        /// False while RefreshDisplay is copying values into the controls, so the change events
        /// raised by those writes do not reach the dirty callback.
        /// </summary>
        protected bool m_bDirty;
        protected EventHandler m_eDirtyCallBack;


        #endregion

        #region Constructor

        /// <summary>
        /// Creates a control for a new entry by displaying a default ThirdPartyConfigItem. The
        /// callback is stored last, so nothing is reported for the initial fill.
        /// </summary>
        public ThirdPartyPrefsControl(EventHandler dirtyCallBack)
        {
            //
            // Required for Windows Form Designer support
            //
            m_bDirty = false;
            InitializeComponent();
            // Replaces the designer's DropDown style so the user can only pick a listed format and
            // cannot type one in.
            m_cbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            m_configItem = new ThirdPartyConfigItem();
            RefreshDisplay(m_configItem);
            m_tbAppPath.Enabled = false;
            m_bBrowse.Enabled = false;
            m_ipDestination.Enabled = true;
            m_lNotes.Text = string.Empty;
            m_bDirty = true;
            m_eDirtyCallBack = dirtyCallBack;
        }

        public ThirdPartyPrefsControl(ThirdPartyConfigItem config, EventHandler dirtyCallBack)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            m_cbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            RefreshDisplay(config);
            m_eDirtyCallBack = dirtyCallBack;
        }


        #endregion

        #region Private Interfaces

        /// <summary>
        /// Callers must pass a non-null config. A RecievePort or TransmitPort that is not a number
        /// makes Convert.ToInt32 throw. A value outside 0 to 65535 is rejected by
        /// NumericUpDown.Value. An empty port string leaves the spinner at its current value.
        /// </summary>
        private void RefreshDisplay(ThirdPartyConfigItem config)
        {
            m_bDirty = false;
            m_configItem = config;
            m_tbAppName.Text = config.Name;
            m_cbLocallyInstalled.Checked = config.LocallyInstalled;
            m_tbAppPath.Text = config.Path;
            // The enum value is used as the list index: FALCON_II selects item 0 and COT selects
            // item 1. Setting it fires SelectedIndexChanged, which overwrites both ports, so the
            // stored ports written below must come after this line to survive.
            m_cbFormat.SelectedIndex = (int)config.Interface;
            m_ipDestination.IPAddress = config.DestinationIP;
            if (!string.IsNullOrEmpty(config.RecievePort))
            {
                m_udReceivePort.Value = Convert.ToInt32(config.RecievePort);
            }
            if (!string.IsNullOrEmpty(config.TransmitPort))
            {
                m_udTransmitPort.Value = Convert.ToInt32(config.TransmitPort);
            }
            AddAppropriateNotes();
            m_bDirty = true;
        }
        #endregion

        #region Public Interfaces

        /// <summary>
        /// The getter returns a new item built from the controls each time. For example, index 1
        /// becomes COT and a transmit spinner at 18999 becomes the string "18999". The setter
        /// reloads every control from the given item.
        /// </summary>
        public ThirdPartyConfigItem Configuration
        {
            get
            {
                ThirdPartyConfigItem item = new ThirdPartyConfigItem();
                item.Name = m_tbAppName.Text;
                item.LocallyInstalled = m_cbLocallyInstalled.Checked;
                item.Path = m_tbAppPath.Text;
                item.DestinationIP = m_ipDestination.IPAddress;
                item.Interface = (ThirdPartyConfigItem.InterfaceType)Enum.ToObject(typeof(ThirdPartyConfigItem.InterfaceType), m_cbFormat.SelectedIndex);
                item.RecievePort = m_udReceivePort.Value.ToString();
                item.TransmitPort = m_udTransmitPort.Value.ToString();
                return item;
            }
            set
            {
                RefreshDisplay(value);
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Unchecked means the application runs remotely, so the user types an address and cannot
        /// set a path. Checked forces the address to the loopback constant and locks that field.
        /// </summary>
        private void m_cbLocallyInstalled_CheckStateChanged(object sender, EventArgs e)
        {
            if (!m_cbLocallyInstalled.Checked)
            {
                m_tbAppPath.Enabled = false;
                m_bBrowse.Enabled = false;
                m_ipDestination.Enabled = true;
                m_lNotes.Text = string.Empty;
            }
            else
            {
                m_tbAppPath.Enabled = true;
                m_bBrowse.Enabled = true;
                m_ipDestination.IPAddress = RouterManager.LOOP_BACK_IP_ADDRESS_STRING;
                m_ipDestination.Enabled = false;
            }
            ModificationsMade();
        }

        /// <summary>
        /// Picking a format sets fixed ports: 10011 for FALCON_II and 18999 for any other choice,
        /// with the receive port set to 0 and disabled in both cases. Each write to Value also
        /// raises ValueChanged on the port spinner.
        /// </summary>
        private void m_cbFormat_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_cbFormat.SelectedIndex == (int)ThirdPartyConfigItem.InterfaceType.FALCON_II)
            {
                //this was a second port but since it is going to always be the same, its easiest to hard code it
                m_udReceivePort.Enabled = false;
                m_udTransmitPort.Value = 10011;
                m_udReceivePort.Value = 0;
            }
            else
            {
                m_udReceivePort.Enabled = false;
                m_udTransmitPort.Value = 18999;
                m_udReceivePort.Value = 0;
            }
            ModificationsMade();
        }

        /// <summary>
        /// A chosen file replaces the path and updates the notes. ModificationsMade runs even when
        /// the dialog is cancelled.
        /// </summary>
        private void m_bBrowse_Click(object sender, System.EventArgs e)
        {
            FileBrowserDialog browseDlg = new FileBrowserDialog();

            DialogResult rslt = browseDlg.ShowDialog();

            if (rslt == DialogResult.OK)
            {
                m_tbAppPath.Text = browseDlg.SelectedFile;
                AddAppropriateNotes();
            }
            ModificationsMade();
        }

        /// <summary>
        /// IsMatch looks for the pattern anywhere in the path. For example, "C:\Tools\c2ce\app.exe"
        /// matches because case is ignored, so the notes label shows the C2CEDefaultPorts resource
        /// text. Any other path clears the label.
        /// </summary>
        private void AddAppropriateNotes()
        {
            bool match = Regex.IsMatch(m_tbAppPath.Text, C2CE_REGEX, RegexOptions.IgnoreCase);

            if (match)
            {
                m_lNotes.Text = SOLBENIAPlugIn.RM.GetString("C2CEDefaultPorts");
            }
            else
            {
                m_lNotes.Text = string.Empty;
            }
        }

        /// <summary>
        /// Reports a change only after loading has finished and only when the owner supplied a
        /// callback. The control is passed as the sender.
        /// </summary>
        private void ModificationsMade()
        {
            if (m_bDirty && (m_eDirtyCallBack != null))
                m_eDirtyCallBack(this, new EventArgs());
        }
        #endregion

        private void m_tbAppName_TextChanged(object sender, System.EventArgs e)
        {
            ModificationsMade();
        }

        private void m_tbAppPath_TextChanged(object sender, System.EventArgs e)
        {
            ModificationsMade();
        }

        private void m_udTransmitPort_ValueChanged(object sender, System.EventArgs e)
        {
            ModificationsMade();
        }

        private void m_udReceivePort_ValueChanged(object sender, System.EventArgs e)
        {
            ModificationsMade();
        }

        private void m_ipDestination_IPAddressChanged(object sender, System.EventArgs e)
        {
            ModificationsMade();
        }

        /// <summary>
        /// Setting e.Cancel keeps focus in the name box. Trimming happens first, so " Ground Force
        /// Tracker " is trimmed, then matched by the name check below and cleared.
        /// </summary>
        private void m_tbAppName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Trim whitespace
            if (m_tbAppName.Text.Trim() != m_tbAppName.Text)
            {
                MessageBox.Show(SOLBENIAPlugIn.RM.GetString("ApplicationNameWhiteSpaceRemoved"), SOLBENIAPlugIn.RM.GetString("SOLBENIANameErrorCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                
                m_tbAppName.Text = m_tbAppName.Text.Trim();
                e.Cancel = true;
            }

            // Don't allow SOLBENIA as the application name
            if (m_tbAppName.Text.Equals("Ground Force Tracker", StringComparison.OrdinalIgnoreCase))
            {
                m_tbAppName.Text = string.Empty;
                MessageBox.Show(string.Format(SOLBENIAPlugIn.RM.GetString("SOLBENIANameError"), "Ground Force Tracker"), SOLBENIAPlugIn.RM.GetString("SOLBENIANameErrorCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
            }
        }


    }
}
