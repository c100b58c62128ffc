namespace TorteMex.SUS.Display
{
    partial class StatusPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusPanel));
            this.batteryStaticLabel = new System.Windows.Forms.Label();
            this.netStaticLabel = new System.Windows.Forms.Label();
            this.generalStaticLabel = new System.Windows.Forms.Label();
            this.infoCompactGroupBox = new CompactGroupBox();
            this.roleIDStaticLabel = new System.Windows.Forms.Label();
            this.roleIDLabel = new System.Windows.Forms.Label();
            this.fillFileStaticLabel = new System.Windows.Forms.Label();
            this.fillFileLabel = new System.Windows.Forms.Label();
            this.keyFileStaticLabel = new System.Windows.Forms.Label();
            this.keyFileLabel = new System.Windows.Forms.Label();
            this.powerOnBITLabel = new System.Windows.Forms.Label();
            this.roleFileStaticLabel = new System.Windows.Forms.Label();
            this.powerOnBitStaticLabel = new System.Windows.Forms.Label();
            this.roleFileLabel = new System.Windows.Forms.Label();
            this.batteryCompactGroupBox = new CompactGroupBox();
            this.batteryTypeStaticLabel = new System.Windows.Forms.Label();
            this.batteryStatusStaticLabel = new System.Windows.Forms.Label();
            this.batteryLastDischargeLabel = new System.Windows.Forms.Label();
            this.batteryStatusLabel = new System.Windows.Forms.Label();
            this.lastDischargeStaticLabel = new System.Windows.Forms.Label();
            this.batteryTypeLabel = new System.Windows.Forms.Label();
            this.batteryDesignCapacityLabel = new System.Windows.Forms.Label();
            this.batteryVoltsStaticLabel = new System.Windows.Forms.Label();
            this.batteryDesignCapacityStaticLabel = new System.Windows.Forms.Label();
            this.batteryVoltsLabel = new System.Windows.Forms.Label();
            this.batteryCompCapacityLabel = new System.Windows.Forms.Label();
            this.batteryTemperatureStaticLabel = new System.Windows.Forms.Label();
            this.batteryCompCapacityStaticLabel = new System.Windows.Forms.Label();
            this.batteryTemperatureLabel = new System.Windows.Forms.Label();
            this.batteryNomCapacityLabel = new System.Windows.Forms.Label();
            this.batteryIdStaticLabel = new System.Windows.Forms.Label();
            this.batteryNomCapacityStaticLabel = new System.Windows.Forms.Label();
            this.batteryIdLabel = new System.Windows.Forms.Label();
            this.netChangeCompactGroupBox = new CompactGroupBox();
            this.netFrequencyStaticLabel = new System.Windows.Forms.Label();
            this.netPowerStaticLabel = new System.Windows.Forms.Label();
            this.netNameStaticLabel = new System.Windows.Forms.Label();
            this.netPowerLabel = new System.Windows.Forms.Label();
            this.netNameLabel = new System.Windows.Forms.Label();
            this.netPlainTextLabel = new System.Windows.Forms.Label();
            this.netFrequencyLabel = new System.Windows.Forms.Label();
            this.netPlainTextStaticLabel = new System.Windows.Forms.Label();
            this.netMedicBeaconLabel = new System.Windows.Forms.Label();
            this.netBandwidthStaticLabel = new System.Windows.Forms.Label();
            this.netMedicBeaconStaticLabel = new System.Windows.Forms.Label();
            this.netCovertLabel = new System.Windows.Forms.Label();
            this.netBandwidthLabel = new System.Windows.Forms.Label();
            this.netCovertStaticLabel = new System.Windows.Forms.Label();
            this.netRadioModeLabel = new System.Windows.Forms.Label();
            this.netRadioModeStaticLabel = new System.Windows.Forms.Label();
            this.infoCompactGroupBox.SuspendLayout();
            this.batteryCompactGroupBox.SuspendLayout();
            this.netChangeCompactGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // batteryStaticLabel
            // 
            resources.ApplyResources(this.batteryStaticLabel, "batteryStaticLabel");
            this.batteryStaticLabel.Name = "batteryStaticLabel";
            // 
            // netStaticLabel
            // 
            resources.ApplyResources(this.netStaticLabel, "netStaticLabel");
            this.netStaticLabel.Name = "netStaticLabel";
            // 
            // generalStaticLabel
            // 
            resources.ApplyResources(this.generalStaticLabel, "generalStaticLabel");
            this.generalStaticLabel.Name = "generalStaticLabel";
            // 
            // infoCompactGroupBox
            // 
            resources.ApplyResources(this.infoCompactGroupBox, "infoCompactGroupBox");
            this.infoCompactGroupBox.Controls.Add(this.roleIDStaticLabel);
            this.infoCompactGroupBox.Controls.Add(this.roleIDLabel);
            this.infoCompactGroupBox.Controls.Add(this.fillFileStaticLabel);
            this.infoCompactGroupBox.Controls.Add(this.fillFileLabel);
            this.infoCompactGroupBox.Controls.Add(this.keyFileStaticLabel);
            this.infoCompactGroupBox.Controls.Add(this.keyFileLabel);
            this.infoCompactGroupBox.Controls.Add(this.powerOnBITLabel);
            this.infoCompactGroupBox.Controls.Add(this.roleFileStaticLabel);
            this.infoCompactGroupBox.Controls.Add(this.powerOnBitStaticLabel);
            this.infoCompactGroupBox.Controls.Add(this.roleFileLabel);
            this.infoCompactGroupBox.Name = "infoCompactGroupBox";
            // 
            // roleIDStaticLabel
            // 
            resources.ApplyResources(this.roleIDStaticLabel, "roleIDStaticLabel");
            this.roleIDStaticLabel.Name = "roleIDStaticLabel";
            // 
            // roleIDLabel
            // 
            resources.ApplyResources(this.roleIDLabel, "roleIDLabel");
            this.roleIDLabel.Name = "roleIDLabel";
            // 
            // fillFileStaticLabel
            // 
            resources.ApplyResources(this.fillFileStaticLabel, "fillFileStaticLabel");
            this.fillFileStaticLabel.Name = "fillFileStaticLabel";
            // 
            // fillFileLabel
            // 
            resources.ApplyResources(this.fillFileLabel, "fillFileLabel");
            this.fillFileLabel.Name = "fillFileLabel";
            // 
            // keyFileStaticLabel
            // 
            resources.ApplyResources(this.keyFileStaticLabel, "keyFileStaticLabel");
            this.keyFileStaticLabel.Name = "keyFileStaticLabel";
            // 
            // keyFileLabel
            // 
            resources.ApplyResources(this.keyFileLabel, "keyFileLabel");
            this.keyFileLabel.Name = "keyFileLabel";
            // 
            // powerOnBITLabel
            // 
            resources.ApplyResources(this.powerOnBITLabel, "powerOnBITLabel");
            this.powerOnBITLabel.Name = "powerOnBITLabel";
            // 
            // roleFileStaticLabel
            // 
            resources.ApplyResources(this.roleFileStaticLabel, "roleFileStaticLabel");
            this.roleFileStaticLabel.Name = "roleFileStaticLabel";
            // 
            // powerOnBitStaticLabel
            // 
            resources.ApplyResources(this.powerOnBitStaticLabel, "powerOnBitStaticLabel");
            this.powerOnBitStaticLabel.Name = "powerOnBitStaticLabel";
            // 
            // roleFileLabel
            // 
            resources.ApplyResources(this.roleFileLabel, "roleFileLabel");
            this.roleFileLabel.Name = "roleFileLabel";
            // 
            // batteryCompactGroupBox
            // 
            resources.ApplyResources(this.batteryCompactGroupBox, "batteryCompactGroupBox");
            this.batteryCompactGroupBox.Controls.Add(this.batteryTypeStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryStatusStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryLastDischargeLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryStatusLabel);
            this.batteryCompactGroupBox.Controls.Add(this.lastDischargeStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryTypeLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryDesignCapacityLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryVoltsStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryDesignCapacityStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryVoltsLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryCompCapacityLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryTemperatureStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryCompCapacityStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryTemperatureLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryNomCapacityLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryIdStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryNomCapacityStaticLabel);
            this.batteryCompactGroupBox.Controls.Add(this.batteryIdLabel);
            this.batteryCompactGroupBox.Name = "batteryCompactGroupBox";
            // 
            // batteryTypeStaticLabel
            // 
            resources.ApplyResources(this.batteryTypeStaticLabel, "batteryTypeStaticLabel");
            this.batteryTypeStaticLabel.Name = "batteryTypeStaticLabel";
            // 
            // batteryStatusStaticLabel
            // 
            resources.ApplyResources(this.batteryStatusStaticLabel, "batteryStatusStaticLabel");
            this.batteryStatusStaticLabel.Name = "batteryStatusStaticLabel";
            // 
            // batteryLastDischargeLabel
            // 
            resources.ApplyResources(this.batteryLastDischargeLabel, "batteryLastDischargeLabel");
            this.batteryLastDischargeLabel.Name = "batteryLastDischargeLabel";
            // 
            // batteryStatusLabel
            // 
            resources.ApplyResources(this.batteryStatusLabel, "batteryStatusLabel");
            this.batteryStatusLabel.Name = "batteryStatusLabel";
            // 
            // lastDischargeStaticLabel
            // 
            resources.ApplyResources(this.lastDischargeStaticLabel, "lastDischargeStaticLabel");
            this.lastDischargeStaticLabel.Name = "lastDischargeStaticLabel";
            // 
            // batteryTypeLabel
            // 
            resources.ApplyResources(this.batteryTypeLabel, "batteryTypeLabel");
            this.batteryTypeLabel.Name = "batteryTypeLabel";
            // 
            // batteryDesignCapacityLabel
            // 
            resources.ApplyResources(this.batteryDesignCapacityLabel, "batteryDesignCapacityLabel");
            this.batteryDesignCapacityLabel.Name = "batteryDesignCapacityLabel";
            // 
            // batteryVoltsStaticLabel
            // 
            resources.ApplyResources(this.batteryVoltsStaticLabel, "batteryVoltsStaticLabel");
            this.batteryVoltsStaticLabel.Name = "batteryVoltsStaticLabel";
            // 
            // batteryDesignCapacityStaticLabel
            // 
            resources.ApplyResources(this.batteryDesignCapacityStaticLabel, "batteryDesignCapacityStaticLabel");
            this.batteryDesignCapacityStaticLabel.Name = "batteryDesignCapacityStaticLabel";
            // 
            // batteryVoltsLabel
            // 
            resources.ApplyResources(this.batteryVoltsLabel, "batteryVoltsLabel");
            this.batteryVoltsLabel.Name = "batteryVoltsLabel";
            // 
            // batteryCompCapacityLabel
            // 
            resources.ApplyResources(this.batteryCompCapacityLabel, "batteryCompCapacityLabel");
            this.batteryCompCapacityLabel.Name = "batteryCompCapacityLabel";
            // 
            // batteryTemperatureStaticLabel
            // 
            resources.ApplyResources(this.batteryTemperatureStaticLabel, "batteryTemperatureStaticLabel");
            this.batteryTemperatureStaticLabel.Name = "batteryTemperatureStaticLabel";
            // 
            // batteryCompCapacityStaticLabel
            // 
            resources.ApplyResources(this.batteryCompCapacityStaticLabel, "batteryCompCapacityStaticLabel");
            this.batteryCompCapacityStaticLabel.Name = "batteryCompCapacityStaticLabel";
            // 
            // batteryTemperatureLabel
            // 
            resources.ApplyResources(this.batteryTemperatureLabel, "batteryTemperatureLabel");
            this.batteryTemperatureLabel.Name = "batteryTemperatureLabel";
            // 
            // batteryNomCapacityLabel
            // 
            resources.ApplyResources(this.batteryNomCapacityLabel, "batteryNomCapacityLabel");
            this.batteryNomCapacityLabel.Name = "batteryNomCapacityLabel";
            // 
            // batteryIdStaticLabel
            // 
            resources.ApplyResources(this.batteryIdStaticLabel, "batteryIdStaticLabel");
            this.batteryIdStaticLabel.Name = "batteryIdStaticLabel";
            // 
            // batteryNomCapacityStaticLabel
            // 
            resources.ApplyResources(this.batteryNomCapacityStaticLabel, "batteryNomCapacityStaticLabel");
            this.batteryNomCapacityStaticLabel.Name = "batteryNomCapacityStaticLabel";
            // 
            // batteryIdLabel
            // 
            resources.ApplyResources(this.batteryIdLabel, "batteryIdLabel");
            this.batteryIdLabel.Name = "batteryIdLabel";
            // 
            // netChangeCompactGroupBox
            // 
            resources.ApplyResources(this.netChangeCompactGroupBox, "netChangeCompactGroupBox");
            this.netChangeCompactGroupBox.Controls.Add(this.netFrequencyStaticLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netPowerStaticLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netNameStaticLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netPowerLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netNameLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netPlainTextLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netFrequencyLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netPlainTextStaticLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netMedicBeaconLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netBandwidthStaticLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netMedicBeaconStaticLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netCovertLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netBandwidthLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netCovertStaticLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netRadioModeLabel);
            this.netChangeCompactGroupBox.Controls.Add(this.netRadioModeStaticLabel);
            this.netChangeCompactGroupBox.Name = "netChangeCompactGroupBox";
            // 
            // netFrequencyStaticLabel
            // 
            resources.ApplyResources(this.netFrequencyStaticLabel, "netFrequencyStaticLabel");
            this.netFrequencyStaticLabel.Name = "netFrequencyStaticLabel";
            // 
            // netPowerStaticLabel
            // 
            resources.ApplyResources(this.netPowerStaticLabel, "netPowerStaticLabel");
            this.netPowerStaticLabel.Name = "netPowerStaticLabel";
            // 
            // netNameStaticLabel
            // 
            resources.ApplyResources(this.netNameStaticLabel, "netNameStaticLabel");
            this.netNameStaticLabel.Name = "netNameStaticLabel";
            // 
            // netPowerLabel
            // 
            resources.ApplyResources(this.netPowerLabel, "netPowerLabel");
            this.netPowerLabel.Name = "netPowerLabel";
            // 
            // netNameLabel
            // 
            resources.ApplyResources(this.netNameLabel, "netNameLabel");
            this.netNameLabel.Name = "netNameLabel";
            // 
            // netPlainTextLabel
            // 
            resources.ApplyResources(this.netPlainTextLabel, "netPlainTextLabel");
            this.netPlainTextLabel.Name = "netPlainTextLabel";
            // 
            // netFrequencyLabel
            // 
            resources.ApplyResources(this.netFrequencyLabel, "netFrequencyLabel");
            this.netFrequencyLabel.Name = "netFrequencyLabel";
            // 
            // netPlainTextStaticLabel
            // 
            resources.ApplyResources(this.netPlainTextStaticLabel, "netPlainTextStaticLabel");
            this.netPlainTextStaticLabel.Name = "netPlainTextStaticLabel";
            // 
            // netMedicBeaconLabel
            // 
            resources.ApplyResources(this.netMedicBeaconLabel, "netMedicBeaconLabel");
            this.netMedicBeaconLabel.Name = "netMedicBeaconLabel";
            // 
            // netBandwidthStaticLabel
            // 
            resources.ApplyResources(this.netBandwidthStaticLabel, "netBandwidthStaticLabel");
            this.netBandwidthStaticLabel.Name = "netBandwidthStaticLabel";
            // 
            // netMedicBeaconStaticLabel
            // 
            resources.ApplyResources(this.netMedicBeaconStaticLabel, "netMedicBeaconStaticLabel");
            this.netMedicBeaconStaticLabel.Name = "netMedicBeaconStaticLabel";
            // 
            // netCovertLabel
            // 
            resources.ApplyResources(this.netCovertLabel, "netCovertLabel");
            this.netCovertLabel.Name = "netCovertLabel";
            // 
            // netBandwidthLabel
            // 
            resources.ApplyResources(this.netBandwidthLabel, "netBandwidthLabel");
            this.netBandwidthLabel.Name = "netBandwidthLabel";
            // 
            // netCovertStaticLabel
            // 
            resources.ApplyResources(this.netCovertStaticLabel, "netCovertStaticLabel");
            this.netCovertStaticLabel.Name = "netCovertStaticLabel";
            // 
            // netRadioModeLabel
            // 
            resources.ApplyResources(this.netRadioModeLabel, "netRadioModeLabel");
            this.netRadioModeLabel.Name = "netRadioModeLabel";
            // 
            // netRadioModeStaticLabel
            // 
            resources.ApplyResources(this.netRadioModeStaticLabel, "netRadioModeStaticLabel");
            this.netRadioModeStaticLabel.Name = "netRadioModeStaticLabel";
            // 
            // StatusPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.infoCompactGroupBox);
            this.Controls.Add(this.batteryCompactGroupBox);
            this.Controls.Add(this.netChangeCompactGroupBox);
            this.Controls.Add(this.generalStaticLabel);
            this.Controls.Add(this.netStaticLabel);
            this.Controls.Add(this.batteryStaticLabel);
            this.Name = "StatusPanel";
            resources.ApplyResources(this, "$this");
            this.infoCompactGroupBox.ResumeLayout(false);
            this.batteryCompactGroupBox.ResumeLayout(false);
            this.netChangeCompactGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label roleIDStaticLabel;
        private System.Windows.Forms.Label roleIDLabel;
        private System.Windows.Forms.Label fillFileStaticLabel;
        private System.Windows.Forms.Label fillFileLabel;
        private System.Windows.Forms.Label keyFileStaticLabel;
        private System.Windows.Forms.Label keyFileLabel;
        private System.Windows.Forms.Label roleFileStaticLabel;
        private System.Windows.Forms.Label roleFileLabel;
        private System.Windows.Forms.Label powerOnBitStaticLabel;
        private System.Windows.Forms.Label powerOnBITLabel;
        private System.Windows.Forms.Label batteryStaticLabel;
        private System.Windows.Forms.Label batteryStatusStaticLabel;
        private System.Windows.Forms.Label batteryStatusLabel;
        private System.Windows.Forms.Label batteryTypeStaticLabel;
        private System.Windows.Forms.Label batteryTypeLabel;
        private System.Windows.Forms.Label batteryVoltsStaticLabel;
        private System.Windows.Forms.Label batteryVoltsLabel;
        private System.Windows.Forms.Label netStaticLabel;
        private System.Windows.Forms.Label netNameStaticLabel;
        private System.Windows.Forms.Label netNameLabel;
        private System.Windows.Forms.Label netFrequencyStaticLabel;
        private System.Windows.Forms.Label netFrequencyLabel;
        private System.Windows.Forms.Label netBandwidthStaticLabel;
        private System.Windows.Forms.Label netBandwidthLabel;
        private System.Windows.Forms.Label netRadioModeStaticLabel;
        private System.Windows.Forms.Label netRadioModeLabel;
        private System.Windows.Forms.Label netCovertStaticLabel;
        private System.Windows.Forms.Label netCovertLabel;
        private System.Windows.Forms.Label netMedicBeaconStaticLabel;
        private System.Windows.Forms.Label netMedicBeaconLabel;
        private System.Windows.Forms.Label netPlainTextStaticLabel;
        private System.Windows.Forms.Label netPlainTextLabel;
        private System.Windows.Forms.Label netPowerStaticLabel;
        private System.Windows.Forms.Label netPowerLabel;
        private System.Windows.Forms.Label generalStaticLabel;
        private System.Windows.Forms.Label batteryTemperatureLabel;
        private System.Windows.Forms.Label batteryTemperatureStaticLabel;
        private System.Windows.Forms.Label batteryIdLabel;
        private System.Windows.Forms.Label batteryIdStaticLabel;
        private System.Windows.Forms.Label batteryNomCapacityLabel;
        private System.Windows.Forms.Label batteryNomCapacityStaticLabel;
        private System.Windows.Forms.Label batteryCompCapacityLabel;
        private System.Windows.Forms.Label batteryCompCapacityStaticLabel;
        private System.Windows.Forms.Label batteryDesignCapacityLabel;
        private System.Windows.Forms.Label batteryDesignCapacityStaticLabel;
        private System.Windows.Forms.Label batteryLastDischargeLabel;
        private System.Windows.Forms.Label lastDischargeStaticLabel;
        private CompactGroupBox netChangeCompactGroupBox;
        private CompactGroupBox batteryCompactGroupBox;
        private CompactGroupBox infoCompactGroupBox;
    }
}
