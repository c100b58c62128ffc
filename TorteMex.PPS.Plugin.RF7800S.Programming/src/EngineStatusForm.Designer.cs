namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    partial class EngineStatusForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar m_progressBar;
        private System.Windows.Forms.Button m_buttonOkay;
        private System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.Timer timerDotChange;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_progressBar = new System.Windows.Forms.ProgressBar();
            this.m_buttonOkay = new System.Windows.Forms.Button();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.timerDotChange = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // m_progressBar
            // 
            this.m_progressBar.Location = new System.Drawing.Point(6, 48);
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Size = new System.Drawing.Size(314, 20);
            this.m_progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.m_progressBar.TabIndex = 0;
            // 
            // m_buttonOkay
            // 
            this.m_buttonOkay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_buttonOkay.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_buttonOkay.Location = new System.Drawing.Point(245, 74);
            this.m_buttonOkay.Name = "m_buttonOkay";
            this.m_buttonOkay.Size = new System.Drawing.Size(75, 23);
            this.m_buttonOkay.TabIndex = 2;
            this.m_buttonOkay.Text = "OK";
            this.m_buttonOkay.UseVisualStyleBackColor = true;
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Location = new System.Drawing.Point(6, 5);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.Size = new System.Drawing.Size(314, 34);
            this.textBoxStatus.TabIndex = 3;
            // 
            // timerDotChange
            // 
            this.timerDotChange.Interval = DOT_CHANGE_TIMEOUT;
            this.timerDotChange.Tick += new System.EventHandler(this.timerDotChange_Tick);
            // 
            // EngineStatusForm
            // 
            this.AcceptButton = this.m_buttonOkay;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(326, 98);
            this.ControlBox = false;
            this.Controls.Add(this.textBoxStatus);
            this.Controls.Add(this.m_buttonOkay);
            this.Controls.Add(this.m_progressBar);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EngineStatusForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Radio Communication Status";
            this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
