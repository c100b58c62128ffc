namespace TorteMex.SUS.Display
{
    partial class SusStatusBar
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used and detaches from the RadioManager.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            radioManager.ListUpdate -= radioListHandler;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SusStatusBar));
            this.statusBarClickTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // statusBarClickTimer
            // 
            this.statusBarClickTimer.Interval = 500;
            this.statusBarClickTimer.Tick += new System.EventHandler(this.StatusBarClickTimerTick);
            // 
            // SusStatusBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "SusStatusBar";
            resources.ApplyResources(this, "$this");
            this.DoubleClick += new System.EventHandler(this.SUSStatusBarDoubleClick);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.StatusBarPaint);
            this.Click += new System.EventHandler(this.SUSStatusBarClick);
            this.Resize += new System.EventHandler(this.StatusBarResize);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Timer statusBarClickTimer;
    }
}
