/*
 * A small settings dialog for a SOLBENIADisplayCtrl. Its buttons either reset the control's pan,
 * flip one of two boolean display flags in AppConfig, or save a serial port name, bit rate and
 * self address back to AppConfig. The constructor that takes the control shows the serial fields
 * only when a config key allows it. It fills the port list with sorted serial port names, then
 * loads the stored values. Each button closes the form, and the Closed handler repaints the owner
 * so new settings show at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using Jalvelin.Utility.Config;

namespace GarleNex
{
  /// <summary>
  /// Summary description for ContextMenu.
  /// </summary>
  public class ContextMenu : System.Windows.Forms.Form
  {
    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.Button m_bCenter;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox m_cbPort;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox m_tbSelfID;
		private System.Windows.Forms.Button m_bUpdate;
		private System.Windows.Forms.TextBox m_tbBaud;
    private System.Windows.Forms.Button m_bToggleTrails;
    private System.Windows.Forms.Button m_bToggleInfo;
    /// <summary>
    /// Set only by the second constructor; both the Center button and the Closed handler
    /// dereference it.
    /// </summary>
    private SOLBENIADisplayCtrl m_CtrlOwner;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Designer-only constructor; m_CtrlOwner stays null here.
    /// </summary>
    public ContextMenu()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// These settings run after InitializeComponent, so ControlBox = true replaces the designer's
    /// false.
    /// </summary>
    public ContextMenu(SOLBENIADisplayCtrl ctrl)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Add menu control box at upper left corner of form
      this.ControlBox = true;

      // Determine.net control box features
      this.MinimizeBox = false;
      this.MaximizeBox = false;

      // Restrict the minimum Menu/Dialog box size to the original specified menu size
      this.MinimumSize = this.Size;

      // Needs ctrl apps config to allow it
      if (Jalvelin.Utility.Config.AppConfig.GetBoolVal( "SOLBENIA_ALLOW_CONTEXT_MENU", false ))
      {
        // The key defaults to false when absent, so Update and the serial fields stay hidden
        // unless it is set.
        m_bUpdate.Enabled = true;
        m_bUpdate.Visible = true;

        label1.Enabled    = true;
        label1.Visible    = true;
        label2.Enabled    = true;
        label2.Visible    = true;
        label3.Enabled    = true;
        label3.Visible    = true;
        m_cbPort.Enabled  = true;
        m_cbPort.Visible = true;
        m_tbBaud.Enabled  = true;
        m_tbBaud.Visible  = true;
        m_tbSelfID.Enabled = true;
        m_tbSelfID.Visible = true;
      }
      else
      {
        m_bUpdate.Enabled = false;
        m_bUpdate.Visible = false;

        label1.Enabled    = false;
        label1.Visible    = false;
        label2.Enabled    = false;
        label2.Visible    = false;
        label3.Enabled    = false;
        label3.Visible    = false;
        m_cbPort.Enabled  = false;
        m_cbPort.Visible = false;
        m_tbBaud.Enabled  = false;
        m_tbBaud.Visible  = false;
        m_tbSelfID.Enabled = false;
        m_tbSelfID.Visible = false;
      }

      // Gather comm port names and alpha sort them
      m_cbPort.Items.Clear();

      // Sorting is by string, not number: COM3, COM10, COM1 becomes COM1, COM10, COM3.
      List<string> names = new List<string> (SerialPort.GetPortNames());
      if (names.Count > 0 )
      {
        names.Sort();

        foreach( String name in names)
          m_cbPort.Items.Add (name);

        // Selecting the first port gives m_cbPort.Text a value, which then serves as the PortName
        // default below.
        m_cbPort.SelectedIndex = 0;
      }
      else
        m_cbPort.Enabled = false; // disable GUI if no comm ports available

      m_CtrlOwner = ctrl;
      // Stored values are read after the list is filled, so a saved PortName replaces the
      // preselected first port.
      m_tbSelfID.Text = AppConfig.GetStringVal( "LastSelfAddr", string.Empty );
      m_cbPort.Text = AppConfig.GetStringVal( "PortName", m_cbPort.Text );
      m_tbBaud.Text = AppConfig.GetStringVal( "PortBitRate", m_tbBaud.Text );

      names.Clear();
      names = null;
    }

    private void m_bCenter_Click (object sender, System.EventArgs e)
    {
      // Zeroing both axes recentres the view; the repaint comes from the Closed handler.
      m_CtrlOwner.PanX = 0;
      m_CtrlOwner.PanY = 0;
      Close();
    }

    private void m_bUpdate_Click (object sender, System.EventArgs e)
    {
			// Saved as the raw text typed in; nothing here parses the bit rate or address.
			AppConfig.SetStringVal( "LastSelfAddr", m_tbSelfID.Text );
      AppConfig.SetStringVal( "PortName",  m_cbPort.Text );
      AppConfig.SetStringVal( "PortBitRate",   m_tbBaud.Text );
      Close();
    }

    private void m_bToggleTrails_Click (object sender, System.EventArgs e)
    {
      // An absent key reads as false, so the first click stores true.
      AppConfig.SetBoolVal( "ShowDOTTracks", !AppConfig.GetBoolVal( "ShowDOTTracks", false ) );
      Close();
    }

    private void m_bToggleInfo_Click (object sender, System.EventArgs e)
    {
      AppConfig.SetBoolVal( "ShowDOTInfo", !AppConfig.GetBoolVal( "ShowDOTInfo", false ) );
      Close();
    }

    /// <summary>
    /// Raised after every button's Close and after the window's close box.
    /// </summary>
    private void ContextMenu_Closed (object sender, EventArgs e)
    {
      m_CtrlOwner.Invalidate();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The designer components are disposed only on explicit disposal; the base call runs in both
      // cases.
      if( disposing )
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContextMenu));
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.m_bCenter = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.m_cbPort = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.m_tbSelfID = new System.Windows.Forms.TextBox();
      this.m_bUpdate = new System.Windows.Forms.Button();
      this.m_tbBaud = new System.Windows.Forms.TextBox();
      this.m_bToggleTrails = new System.Windows.Forms.Button();
      this.m_bToggleInfo = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // m_bCenter
      // 
      resources.ApplyResources(this.m_bCenter, "m_bCenter");
      this.m_bCenter.Name = "m_bCenter";
      this.m_bCenter.Click += new System.EventHandler(this.m_bCenter_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_cbPort
      // 
      resources.ApplyResources(this.m_cbPort, "m_cbPort");
      this.m_cbPort.Name = "m_cbPort";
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
      // m_tbSelfID
      // 
      resources.ApplyResources(this.m_tbSelfID, "m_tbSelfID");
      this.m_tbSelfID.Name = "m_tbSelfID";
      // 
      // m_bUpdate
      // 
      resources.ApplyResources(this.m_bUpdate, "m_bUpdate");
      this.m_bUpdate.Name = "m_bUpdate";
      this.m_bUpdate.Click += new System.EventHandler(this.m_bUpdate_Click);
      // 
      // m_tbBaud
      // 
      resources.ApplyResources(this.m_tbBaud, "m_tbBaud");
      this.m_tbBaud.Name = "m_tbBaud";
      // 
      // m_bToggleTrails
      // 
      resources.ApplyResources(this.m_bToggleTrails, "m_bToggleTrails");
      this.m_bToggleTrails.Name = "m_bToggleTrails";
      this.m_bToggleTrails.Click += new System.EventHandler(this.m_bToggleTrails_Click);
      // 
      // m_bToggleInfo
      // 
      resources.ApplyResources(this.m_bToggleInfo, "m_bToggleInfo");
      this.m_bToggleInfo.Name = "m_bToggleInfo";
      this.m_bToggleInfo.Click += new System.EventHandler(this.m_bToggleInfo_Click);
      // 
      // ContextMenu
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      resources.ApplyResources(this, "$this");
      this.ControlBox = false;
      this.Controls.Add(this.m_bToggleInfo);
      this.Controls.Add(this.m_bToggleTrails);
      this.Controls.Add(this.m_tbBaud);
      this.Controls.Add(this.m_bUpdate);
      this.Controls.Add(this.m_tbSelfID);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.m_cbPort);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.m_bCenter);
      this.Menu = this.mainMenu1;
      this.Name = "ContextMenu";
      this.Closed += new System.EventHandler(this.ContextMenu_Closed);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
