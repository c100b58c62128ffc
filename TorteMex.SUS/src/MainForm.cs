using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using Microsoft.WindowsCE.Forms;

using TorteMex.SUS.Configuration;
using TorteMex.SUS.Utility;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Radio;

namespace TorteMex.SUS
{
    /// <summary>
    ///  This class is the main window's form.
    /// </summary>
    public class MainForm : Form
    {
        private const string DataTypesSchemaName = "\\sprDataTypes.xsd";

        private Display.SplashScreen splashScreen;
        private Display.AuthenticationManager authenticationManager;
        
        private RadioManager radioManager;
        private Display.MultipleRadioErrorScreen mrErrorScreen;
        
        private System.EventHandler<RadioListUpdateEventArgs> listUpdateHandler; 

        private readonly int MainMenuHierarchyLevel = 1;

        // this will be the original value for the title of the form
        private string title;
        /// <summary>
        /// Constructor for MainForm.
        /// </summary>
        public MainForm()
        {
            // DoEvents lets the splash screen paint before the slower InitializeComponent runs.
            splashScreen = new Display.SplashScreen();
            splashScreen.Show();
            Application.DoEvents();

            InitializeComponent();

            // Level 8 is the default. It is replaced only by a preference value that parses as an
            // integer.
            Logger.currentLogLevel = 8;
            string prefString = ConfigurationManager.GetInstance().GetPreferenceString(UserPreferences.LogLevel, 8.ToString());
            if (!string.IsNullOrEmpty(prefString))
            {
                try
                {
                    Logger.currentLogLevel = Convert.ToInt32(prefString);
                }
                catch(FormatException)
                {
                }
            }
            
            // Hold the original value of the title.
            this.title = this.Text;
        }

        /// <summary>
        /// Handler for RadioManager's ListUpdate event
        /// 
        /// Updates the GUI when there are radios found or lost. This
        /// method will push this operation to the UI thread if necessary.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Arguments to navigate.</param>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // Radio list events can arrive on a non-UI thread. BeginInvoke re-posts the call to
            // the UI thread without blocking the sender.
            if (this.InvokeRequired)
            {
                System.EventHandler<RadioListUpdateEventArgs> d = new System.EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
                this.BeginInvoke(d, new object[] { sender, e });
            }
            else
            {
                if (radioManager.ListValidity == RadioListValidity.MultipleRadios)
                {
                    // The multiple-radio screen is created only once, however many events report
                    // multiple radios.
                    if (mrErrorScreen == null)
                    {
                        mrErrorScreen = new Display.MultipleRadioErrorScreen();
                        LoadContentWindow(mrErrorScreen);
                    }    
                }
                else
                {
                    // Leaving the multiple-radio state removes that screen, so a later recurrence
                    // creates a fresh one.
                    if (mrErrorScreen != null)
                    {
                        mrErrorScreen.TryToRemoveThisScreen();
                        mrErrorScreen = null;
                    }

                    if (PlatformDetector.IsLeaderRadioPlatform && radioManager.CurrentRadio != null)
                    {
                        if (radioManager.CurrentRadio is SPRLeaderRadio)
                        {
                            // The suffix is added to the saved original title, so repeated updates
                            // do not stack suffixes.
                            this.Text = title + SPRLeaderRadio.LeaderRadioIndicatorString;
                        }
                        else
                        {
                            this.Text = title + SPRLeaderRadio.TeamRadioIndicatorString;
                        }
                    }
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // This code resizes the form and contents once again after the
            // Inputpanel has been enabled, just in case it was pinned to 
            // be always active.
            MainFormLoad(this, e);
            // Resizing again afterwards picks up an input panel that is pinned open.
            Size = Screen.PrimaryScreen.WorkingArea.Size;
            this.MainFormResize(this, e);

            base.OnLoad(e);
        }

        /// <summary>
        /// Called when the application is finished loading.
        /// </summary>
        private void MainFormLoad(object sender, EventArgs e)
        {
            
            try
            {
                Utility.Logger.Log(Utility.LogLevel.infoHigh, "Begin MainForm Loading");
                
                if (PlatformDetector.IsLeaderRadioPlatform)
                {
                    MinimizeBox = true;
                }

                this.InitApplication();
                this.authenticationManager = Display.AuthenticationManager.GetInstance();

                Display.FirmwareDisplay firmware = Display.FirmwareDisplay.GetInstance();
                firmware.LoadItem += LoadContentWindowHandler;

                Display.FillUpdater filler = Display.FillUpdater.GetInstance();
                filler.LoadItem += LoadContentWindowHandler;

                ApplicationHelper.SoftwareVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                Logger.Log(LogLevel.infoNormal, "Software Version: " + ApplicationHelper.SoftwareVersion);
            }
            finally
            {
                // Runs in finally so the splash screen closes even if initialisation throws.
                splashScreen.InitializationComplete();
            }
            // Posting this defers radio initialisation until the message loop is running and the
            // form handle exists.
            this.BeginInvoke(new System.EventHandler<System.EventArgs>(this.CompleteInitilization), new object[] { sender, e });
            Logger.Log(Utility.LogLevel.infoHigh, "End MainForm Loading");
   

        }

        /// <summary>
        /// Called when the main window is resized as occurs when the
        /// input panel is enabled or disabled, and also when the form
        /// is first loaded.
        /// </summary>
        private void MainFormResize(object sender, EventArgs e)
        {
            Rectangle formSize;

            if (!PlatformDetector.IsLeaderRadioPlatform)
            {
                // Determine available area for display state
                formSize = Screen.PrimaryScreen.WorkingArea;

                // determination of whether or not the keyboard or the status bar
                // should be enabled
                if (inputPanel.Enabled == true)
                {
                    // The input panel covers the bottom of the screen when open, so its height is
                    // excluded from the usable area.
                    formSize.Height = formSize.Height - inputPanel.Bounds.Height;
                }

                IntPtr hWnd;
                if (this.Menu != null)
                {

                    // Make sure that the contents will not cover the menu bar at the
                    // bottom of the form.  I had to add this offset because the height
                    // of the menu bar was not conveyed in the Menu properties.
                    formSize.Height -= 26;
                }
                else if (this.Menu == null)
                {
                    // Capturing the mouse briefly is how the form's own window handle is obtained
                    // for SHFullScreen.
                    Capture = true;
                    hWnd = Win32.GetCapture();
                    Capture = false;
                    Win32.SHFullScreen(hWnd, Win32.SHFS_HIDESIPBUTTON);
                }
            }
            else
            {
                formSize = this.ClientRectangle;
            }
            this.panelContentWindow.Location = new Point(0, 0);

            // Make the contents window take 85% of the screen.
            panelContentWindow.Size = new Size(formSize.Width, (int)(formSize.Height * 0.85));

            // Make the "statusBar" display at the bottom of the window -
            // so the bottom of the window is the available height less
            // the tallness of the space below the SUS buttons.
            panelStatusBar.Location = new Point(panelContentWindow.Left, panelContentWindow.Bottom);
            
            panelStatusBar.Size = new Size(formSize.Width, (int)(formSize.Height * 0.15));
        }

        private void LoadContentWindowHandler(object sender, Display.LoadContentWindowEventArgs e)
        {
            LoadContentWindow(e.ItemToLoad);
        }

        private void LoadControlHandler(object sender, Display.LoadControlEventArgs e)
        {
            LoadControl(e.ControlToLoad);
        }

        private void NavigationRequested(object sender, Display.NavigationRequestEventArgs e)
        {
            bool allowToProceed = true;
            
            // LoadControl brings each new item to the front, which puts it at index 0, so index 0
            // is always the visible item.
            Display.ContentWindowItem cwi = panelContentWindow.Controls[0] as Display.ContentWindowItem;
            if (cwi != null)
            {
                allowToProceed = cwi.OKToRemoveItem();
            }
            if (allowToProceed)
            {
                if (e.Destination == Display.NavigationLocation.Back)
                {
                    int count = panelContentWindow.Controls.Count;

                    // Back never removes the last control, because the main menu must stay at the
                    // bottom of the stack.
                    if (count > this.MainMenuHierarchyLevel)
                    {
                        Control clear = panelContentWindow.Controls[0];
                        panelContentWindow.Controls.RemoveAt(0);
                        panelContentWindow.Controls[0].Focus();
                        // The data download screen is detached but not disposed.
                        if (!clear.Name.Equals("DataDownloadScreen"))
                        {
                            clear.Dispose();
                            clear = null;
                        }
                    }
                }

                else if (e.Destination == Display.NavigationLocation.Home)
                {
                    // Home discards every screen above the main menu and leaves it as the only
                    // control.
                    for (int i = 0, length = panelContentWindow.Controls.Count; i < length; i++)
                    {
                        if (panelContentWindow.Controls[i].GetType() == typeof(Display.SusMainMenu))
                        {
                            Display.SusMainMenu theMenu = panelContentWindow.Controls[i] as Display.SusMainMenu;
                            panelContentWindow.Controls.Clear();
                            panelContentWindow.Controls.Add(theMenu);
                            panelContentWindow.Controls[0].Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when this form is re-exposed.
        /// </summary>
        private void MainFormPaint(object sender, PaintEventArgs e)
        {
            // This code resizes the form and contents in case the data being viewed
			// had been loaded since this form lost focus
            MainFormResize(sender, e);
        }

        /// <summary>
        /// Called when the input panel box gets enabled or disabled.
        /// </summary>
        private void InputPanelEnabledChanged(object sender, EventArgs e)
        {
            // This code resizes the form and contents when the Inputpanel 
            // is enabled
            this.MainFormResize(sender, e);
        }

        /// <summary>
        /// Called when a new help request is being made.
        /// </summary>
		/// <remarks>
		/// This method shows the help page of the current content window item, 
		/// if there is one - otherwise, the current help page is displayed.
		/// </remarks>
        private void MainFormHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (!hlpevent.Handled)
            {
                Display.ContentWindowItem cwi = this.panelContentWindow.Controls[0] as Display.ContentWindowItem;
                if (cwi != null)
                {
                    HelpManager.HelpPage = cwi.HelpPage;
                }
                HelpManager.ShowHelp();
                hlpevent.Handled = true;
            }
        }

        private void ClosingRequested(object sender, CancelEventArgs e)
        {
            Display.ContentWindowItem cwi = this.panelContentWindow.Controls[0] as Display.ContentWindowItem;
            Display.SusMainMenu menu = cwi as Display.SusMainMenu;
            
            // Do not query ContentWindowItems if they are:
            //    - not defined, or
            //    - the main menu, or
            //    - the multiple radio screen is being displayed
            if (cwi != null && menu == null && !(cwi is Display.MultipleRadioErrorScreen))
            {
                e.Cancel = !cwi.OKToRemoveItem();
            }

            if (!e.Cancel)
            {
                // The radio manager is shut down before the controls are disposed, and
                // configuration is shut down last.
                RadioManager.GetInstance().Shutdown();
                for (int i = this.Controls.Count - 1; i >= 0; i--)
                {
                    this.Controls[i].Dispose();
                }
                ConfigurationManager.GetInstance().Shutdown();
            }
        }

        private void InitApplication()
        {
            InitApplicationFiles();
            InitContentWindow();
            InitStatusPanel();
        }

        private void InitApplicationFiles()
        {
            if (!Directory.Exists(ApplicationHelper.UserDocumentsPath))
            {
                Directory.CreateDirectory(ApplicationHelper.UserDocumentsPath);
            }
            // Sample plans are copied only for these four extensions. Existing user files are
            // never overwritten, and copy failures are ignored.
            CopyFiles(ApplicationHelper.SamplePlansPath, ApplicationHelper.UserDocumentsPath, "kdf");
            CopyFiles(ApplicationHelper.SamplePlansPath, ApplicationHelper.UserDocumentsPath, "skf");
            CopyFiles(ApplicationHelper.SamplePlansPath, ApplicationHelper.UserDocumentsPath, "rol");
            CopyFiles(ApplicationHelper.SamplePlansPath, ApplicationHelper.UserDocumentsPath, "fil");
        }

        private void CopyFiles(string fromPath, string toPath, string extension)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(fromPath);

            if (dirInfo.Exists)
            {
                DirectoryInfo dirInfo2 = new DirectoryInfo(toPath);

                if (!dirInfo2.Exists)
                {
                    try
                    {
                        Directory.CreateDirectory(toPath);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }

                FileInfo[] fileInfos = dirInfo.GetFiles("*." + extension);
                if (fileInfos.Length > 0)
                {
                    string destFile;
                    foreach (FileInfo info in fileInfos)
                    {
                        destFile = toPath + Path.DirectorySeparatorChar + info.Name;
                        if (!File.Exists(destFile))
                        {
                            try
                            {
                                System.IO.File.Copy(info.FullName, destFile, false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        private void InitContentWindow()
        {
            panelContentWindow.Controls.Clear();
            // The main menu is loaded first so it sits at the bottom of the navigation stack.
            this.LoadContentWindow(new Display.SusMainMenu());

            listUpdateHandler = new System.EventHandler<TorteMex.SUS.Radio.RadioListUpdateEventArgs>(RadioManagerListUpdate);
            
            // Prepare to connect to radios.
            radioManager = RadioManager.GetInstance();
            radioManager.ListUpdate += listUpdateHandler;   
        }

        private void LoadContentWindow(Display.ContentWindowItem cwi)
        {
            // Items reporting an invalid content window are never shown or wired to events.
            if (cwi.ValidContentWindow)
            {
                cwi.LoadItem += LoadContentWindowHandler;
                cwi.LoadControl += LoadControlHandler;
                
                cwi.NavigationRequested += NavigationRequested;
                LoadControl(cwi);
            }
        }

        private void LoadControl(Control newControl)
        {
            // Resize the form control.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();
            panelContentWindow.Controls.Add(newControl);
            newControl.Dock = DockStyle.Fill;
            newControl.BringToFront();
            newControl.Focus();
            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        private void InitStatusPanel()
        {
            Display.SusStatusBar ssb = new Display.SusStatusBar();
            ssb.Dock = DockStyle.Fill;
            ssb.NavigationRequested += this.NavigationRequested;
            ssb.LoadItem += this.LoadContentWindowHandler;
            panelStatusBar.Controls.Clear();
            panelStatusBar.Controls.Add(ssb);
        }

        private void CompleteInitilization(object sender, System.EventArgs e)
        {
            Logger.Log(Utility.LogLevel.infoNormal, "Begin Initialze Radio Manager");
            radioManager.Initialize(this.Handle);
            Logger.Log(Utility.LogLevel.infoNormal, "Done Initialze Radio Manager");
        }


        /// <summary>
        /// Dispose method for the MainForm.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Unsubscribes so the singleton RadioManager does not keep calling into a disposed
            // form.
            radioManager.ListUpdate -= listUpdateHandler;
            base.Dispose(disposing);
        }

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelContentWindow;
        private System.Windows.Forms.Panel panelStatusBar;
        private System.Windows.Forms.MainMenu mainMenu;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.panelContentWindow = new System.Windows.Forms.Panel();
            this.panelStatusBar = new System.Windows.Forms.Panel();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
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
            // InputPanel
            // 
            this.inputPanel.EnabledChanged += new System.EventHandler(this.InputPanelEnabledChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelStatusBar);
            this.Controls.Add(this.panelContentWindow);
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainFormPaint);
            Closing += new System.ComponentModel.CancelEventHandler(this.ClosingRequested);
            this.Resize += new System.EventHandler(this.MainFormResize);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MainFormHelpRequested);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
