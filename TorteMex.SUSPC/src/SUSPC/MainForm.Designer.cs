namespace TorteMex.SUSPC
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelContentWindow;
        private System.Windows.Forms.Panel panelStatusBar;
        private System.Windows.Forms.MainMenu mainMenu;

        /// <summary>
        /// Builds the form's controls and wires up its events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.panelContentWindow = new System.Windows.Forms.Panel();
            this.panelStatusBar = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelContentWindow
            // 
            resources.ApplyResources(this.panelContentWindow, "panelContentWindow");
            this.panelContentWindow.Name = "panelContentWindow";
            // 
            // panelStatusBar
            // 
            resources.ApplyResources(this.panelStatusBar, "panelStatusBar");
            this.panelStatusBar.Name = "panelStatusBar";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelStatusBar);
            this.Controls.Add(this.panelContentWindow);
            this.Name = "MainForm";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainFormPaint);
            this.Resize += new System.EventHandler(this.MainFormResize);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ClosingRequested);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MainFormHelpRequested);
            this.Load += new System.EventHandler(this.MainFormLoad);
            this.ResumeLayout(false);
        }
    }
}
