/*
 * Shows a fixed-size, borderless, topmost window with the title and the running assembly's
 * version, and closes and disposes it when InitializationComplete is called from any thread.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Borderless window shown while the main window builds; the main window closes it through
    /// InitializationComplete once its Load work is done.
    /// </summary>
    public class SplashScreen : Form
    {
        private Label titleLabel;
        private Label versionLabel;

        public SplashScreen()
        {
            this.InitializeComponent();
            // GetEntryAssembly can return null, for example when the process was not started from
            // a managed executable.
            this.versionLabel.Text = "Version " + (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
        }

        /// <summary>
        /// Closes the splash screen; called once the application has finished initializing.
        /// </summary>
        public void InitializationComplete()
        {
            // When called from another thread, the call is posted to the window's own thread and
            // the caller does not wait for it.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.InitializationComplete));
                return;
            }
            this.Close();
            this.Dispose();
        }

        private void InitializeComponent()
        {
            this.titleLabel = new Label();
            this.versionLabel = new Label();
            this.SuspendLayout();
            this.titleLabel.Dock = DockStyle.Fill;
            this.titleLabel.Font = new Font(FontFamily.GenericSansSerif, 16F, FontStyle.Bold);
            this.titleLabel.Text = "SPR Utility Software";
            this.titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.titleLabel.Name = "titleLabel";
            this.versionLabel.Dock = DockStyle.Bottom;
            this.versionLabel.Height = 30;
            this.versionLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.versionLabel.Name = "versionLabel";
            this.BackColor = Color.FromArgb(201, 220, 233);
            this.ClientSize = new Size(360, 180);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.versionLabel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Name = "SplashScreen";
            this.ResumeLayout(false);
        }
    }
}
