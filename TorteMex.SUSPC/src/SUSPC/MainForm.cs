/*
 * Hosts a stack of screens in panelContentWindow with a status bar below it. The constructor shows
 * a splash screen and sets the log level. Load copies sample plan files into the user's documents,
 * puts the main menu at the bottom of the stack, subscribes to radio list updates, and wires the
 * firmware display and fill updater. Shown then starts the radio manager, which needs the field
 * that Load set. Screens raise LoadItem, LoadControl and NavigationRequested to push screens onto
 * the front or pop back toward the menu. Closing lets the front screen veto, then shuts down the
 * radio manager and the configuration.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using TorteMex.SUS.Configuration;
using TorteMex.SUS.Display;
using TorteMex.SUS.Radio;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Utility;
using System.ComponentModel;

namespace TorteMex.SUSPC
{
    /// <summary>
    /// Description of MainForm.
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Told InitializationComplete in the finally block of MainFormLoad, so the splash screen
        /// is released even when initialization throws.
        /// </summary>
        private SplashScreen splashScreen;
        private AuthenticationManager authenticationManager;
        /// <summary>
        /// Set in InitContentWindow during Load; MainForm_Shown and Dispose read it, so they depend
        /// on Load having run first.
        /// </summary>
        private RadioManager radioManager;
        private EventHandler<RadioListUpdateEventArgs> listUpdateHandler;
        /// <summary>
        /// Number of controls that Up leaves in the panel. With 3 screens, Up removes the front one
        /// and leaves 2; with only the menu (1), Up does nothing.
        /// </summary>
        readonly int MainMenuHierarchyLevel = 1;
        const string DataTypesSchemaName = "\\sprDataTypes.xsd";
        /// <summary>
        /// Non-null only while the multiple-radio error screen is on the stack, so it also serves
        /// as the "already shown" flag.
        /// </summary>
        MultipleRadioErrorScreen mrErrorScreen = null;

        /// <summary>
        /// The splash screen is shown and DoEvents called before InitializeComponent so it paints
        /// while the form builds. The log level defaults to Diagnostic and keeps that value if the
        /// stored preference is not an integer.
        /// </summary>
        public MainForm()
        {
            splashScreen = new SplashScreen();
            splashScreen.Show();
            Application.DoEvents();

            InitializeComponent();

            Logger.currentLogLevel = (int)LogLevel.Diagnostic;

            // The default is the string form of Diagnostic's value, so a missing preference gives
            // the same level as the line above.
            string logLevel = ConfigurationManager.GetInstance().GetPreferenceString(UserPreferences.LogLevel,((int)LogLevel.Diagnostic).ToString());
            if (!String.IsNullOrEmpty(logLevel))
            {
                try
                {
                    // A stored value of "3" gives level 3; a non-integer such as "abc" throws
                    // FormatException, which is swallowed, so Diagnostic stays.
                    Logger.currentLogLevel = Convert.ToInt32(logLevel);
                }
                catch (FormatException)
                { }
            }
        }

        void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // Radio list updates can arrive off the UI thread, so they are re-posted to the form
            // thread.
            if (this.InvokeRequired)
            {
                EventHandler<RadioListUpdateEventArgs> handler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
                // BeginInvoke posts the call without waiting; it re-enters this method on the form
                // thread, where InvokeRequired is false.
                this.BeginInvoke(handler, new object[] { sender, e });
            }
            else
            {
                if (radioManager.ListValidity == RadioListValidity.MULTIPLERADIOERROR)
                {
                    // Only one multiple-radio error screen is shown at a time; it is removed once
                    // the list is no longer in that state.
                    if (mrErrorScreen == null)
                    {
                        mrErrorScreen = new MultipleRadioErrorScreen();
                        LoadContentWindow(mrErrorScreen);
                    }
                }
                else
                {
                    if (mrErrorScreen != null)
                    {
                        // The field is cleared whatever the removal does, so a later
                        // MULTIPLERADIOERROR state creates a fresh screen.
                        mrErrorScreen.TryToRemoveThisScreen();
                        mrErrorScreen = null;
                    }
                }
            }
        } 

        #region Event Handlers

        void MainFormLoad(object sender, EventArgs e)
        {
            try
            {
                Logger.Log(LogLevel.Function, "Begin MainForm Loading");
                // Runs first because it loads the main menu and obtains radioManager, which later
                // code uses.
                InitApplication();
                authenticationManager = AuthenticationManager.GetInstance();

                FirmwareDisplay fDisplay = FirmwareDisplay.GetInstance();
                // The firmware display and fill updater singletons can push screens through the
                // same handler the screens use.
                fDisplay.LoadItem += new EventHandler<LoadContentWindowEventArgs>(LoadContentWindowHandler);
                FillUpdater fillUpdater = FillUpdater.GetInstance();
                fillUpdater.LoadItem += new EventHandler<LoadContentWindowEventArgs>(LoadContentWindowHandler);

                ApplicationHelper.SoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                Logger.Log(LogLevel.Diagnostic, "Software Version: " + ApplicationHelper.SoftwareVersion);
            }
            finally
            {
                // In the finally block so the splash screen always ends, whether or not loading
                // failed.
                splashScreen.InitializationComplete();
                Logger.Log(LogLevel.Function, "End MainForm Loading");  
            }
        }

        void MainFormResize(object sender, EventArgs e)
        {
            panelContentWindow.Location = new Point(0, 0);
            // Content takes 85% of the height and the status bar 15%; e.g. a client height of 600
            // gives 510 and 90.
            panelContentWindow.Size = new Size(this.ClientSize.Width, (int)(this.ClientSize.Height * 0.85));
            // Anchored to the content panel's bottom so the two panels stack. With a height of
            // 601, the heights are 510 and 90, and 1 pixel stays uncovered.
            panelStatusBar.Location = new Point(panelContentWindow.Left, panelContentWindow.Bottom);
            panelStatusBar.Size = new Size(this.ClientSize.Width, (int)(this.ClientSize.Height * 0.15));
        }

        void LoadContentWindowHandler(object sender, LoadContentWindowEventArgs e)
        {
            LoadContentWindow(e.ItemToLoad);
        }

        void LoadControlHandler(object sender, LoadControlEventArgs e)
        {
            LoadControl(e.ControlToLoad);
        }

        void NavigationRequested(object sender, NavigationRequestEventArgs e)
        {
            // Stays true when the front control is not a ContentWindowItem, e.g. one added through
            // LoadControl, so such controls cannot veto.
            bool proceed = true;
            // Controls[0] is the front screen, because each newly loaded control is brought to the
            // front.
            ContentWindowItem content = panelContentWindow.Controls[0] as ContentWindowItem;
            if (content != null)
            {
                // The front screen can refuse, and that blocks both Up and Home.
                proceed = content.OKToRemoveItem();
            }

            if (proceed)
            {
                switch (e.Destination)
                {
                    case NavigationLocation.Up:
                        int itemCount = panelContentWindow.Controls.Count;
                        // Never removes below MainMenuHierarchyLevel, so the main menu always
                        // stays in the panel.
                        if (itemCount > MainMenuHierarchyLevel)
                        {
                            // Kept before RemoveAt so it can still be disposed once it is out of
                            // the panel.
                            Control objectToDispose = panelContentWindow.Controls[0];

                            panelContentWindow.Controls.RemoveAt(0);
                            // Since itemCount was above 1, at least one control remains; the one
                            // now at index 0 is the screen beneath.
                            panelContentWindow.Controls[0].Focus();

                            // The screen named DataDownloadScreen is removed but not disposed, so
                            // it can be shown again.
                            if (!objectToDispose.Name.Equals("DataDownloadScreen"))
                            {
                                objectToDispose.Dispose();
                                objectToDispose = null;
                            }
                        }
                        break;
                    case NavigationLocation.Home:
                        itemCount = panelContentWindow.Controls.Count;
                        for (int i = 0; i < itemCount; i++)
                        {
                            // Clears everything and puts back only the main menu instance, keeping
                            // it rather than building a new one.
                            if (panelContentWindow.Controls[i].GetType() == typeof(SusMainMenu))
                            {
                                SusMainMenu sampleMenu = panelContentWindow.Controls[i] as SusMainMenu;
                                panelContentWindow.Controls.Clear();
                                panelContentWindow.Controls.Add(sampleMenu);
                                panelContentWindow.Controls[0].Focus();
                            }
                        }
                        break;
                    default:
                        // Destinations other than Up and Home are ignored.
                        break;
                }
            }
        }

        void MainFormPaint(object sender, PaintEventArgs e)
        {
            // Paint and input-panel changes both re-run the 85/15 layout.
            MainFormResize(sender, e);
        }

        void InputPanelEnabledChanged(object sender, EventArgs e)
        {
            MainFormResize(sender, e);
        }

        void MainFormHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Skipped when a control already handled the request, so help is not shown twice.
            if (hlpevent.Handled == false)
            {
                ContentWindowItem theItem = panelContentWindow.Controls[0] as ContentWindowItem;
                if (theItem != null)
                {
                    // Without a ContentWindowItem in front, HelpManager keeps whatever page it
                    // held before.
                    HelpManager.HelpPage = theItem.HelpPage;
                }
                HelpManager.ShowHelp();
                hlpevent.Handled = true;
            }
        }

        void ClosingRequested(object sender, CancelEventArgs e)
        {
            // The front screen decides whether the window may close.
            ContentWindowItem theItem = panelContentWindow.Controls[0] as ContentWindowItem;
            SusMainMenu mainItem = theItem as SusMainMenu;

            // The main menu and the multiple-radio error screen never block closing; any other
            // screen can veto it through OKToRemoveItem.
            if (theItem != null && mainItem == null)
            {
                if (theItem is MultipleRadioErrorScreen)
                {
                }
                else
                {
                    e.Cancel = !theItem.OKToRemoveItem();
                }
            }

            // The shutdown is skipped when e.Cancel is already true, whether set above or by an
            // earlier handler.
            if (e.Cancel == false)
            {
                // The radio manager is shut down before the controls are disposed and
                // configuration is shut down last.
                RadioManager.GetInstance().Shutdown();
                // Runs backward because disposing a child removes it from Controls; a forward loop
                // would skip every other control as the indices shift.
                for (int i = this.Controls.Count - 1; i >= 0; i--)
                {
                    this.Controls[i].Dispose();
                }
                ConfigurationManager.GetInstance().Shutdown();
            }
        }

        #endregion //event handlers

        #region Initialize Application
        void InitApplication()
        {
            // Order matters: InitContentWindow sets radioManager and the main menu before the
            // status bar is built.
            InitApplicationFiles();
            InitContentWindow();
            InitStatusPanel();
        }

        void InitApplicationFiles()
        {
            if (!Directory.Exists(ApplicationHelper.UserDocumentsPath))
                Directory.CreateDirectory(ApplicationHelper.UserDocumentsPath);
            // The same four extensions are copied on every start; only files missing from the
            // target are added.
            CopyFiles(ApplicationHelper.SamplePlansPath,ApplicationHelper.UserDocumentsPath,"kdf");
            CopyFiles(ApplicationHelper.SamplePlansPath,ApplicationHelper.UserDocumentsPath,"skf");
            CopyFiles(ApplicationHelper.SamplePlansPath,ApplicationHelper.UserDocumentsPath,"rol");
            CopyFiles(ApplicationHelper.SamplePlansPath, ApplicationHelper.UserDocumentsPath, "fil");
        }

        private void CopyFiles(string fromPath, string toPath, string extension)
        {
            // When the sample directory is missing, nothing is copied for this extension.
            DirectoryInfo directoryInfo = new DirectoryInfo(fromPath);
            if (directoryInfo.Exists)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(toPath);
                if (!dirInfo.Exists)
                {
                    try
                    {
                        Directory.CreateDirectory(toPath);
                    }
                    catch (Exception)
                    {
                        // If the target cannot be created, this extension is skipped; the next
                        // CopyFiles call tries to create it again.
                        return;
                    }
                }
                // Pattern such as "*.kdf", searched only in the top directory.
                FileInfo[] fileInfoArray = directoryInfo.GetFiles("*." + extension);
                if (fileInfoArray.Length > 0)
                {
                    foreach (FileInfo fInfo in fileInfoArray)
                    {
                        string fullFilename = toPath + Path.DirectorySeparatorChar + fInfo.Name;
                        // Files already in the user's documents are never overwritten, so a user's
                        // edits survive later starts.
                        if (!File.Exists(fullFilename))
                        {
                            try
                            {
                                // Copy failures are ignored for each file separately, so the
                                // remaining files are still copied.
                                File.Copy(fInfo.FullName, fullFilename, false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        void InitContentWindow()
        {
            // Clearing first makes the menu the only and lowest item, which MainMenuHierarchyLevel
            // and Home rely on.
            panelContentWindow.Controls.Clear();
            //Make the first item the sample menu screen
            LoadContentWindow(new SusMainMenu());

            // Subscribed once here; Dispose removes the same handler instance.
            listUpdateHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
            radioManager = RadioManager.GetInstance();
            radioManager.ListUpdate += listUpdateHandler;
        }

        void LoadContentWindow(ContentWindowItem cwi)
        {
            // Items reporting an invalid content window are dropped without being wired or shown.
            if (cwi.ValidContentWindow)
            {
                // Each shown screen is wired so it can push further screens, add plain controls,
                // and request navigation.
                cwi.LoadItem += new EventHandler<LoadContentWindowEventArgs>(LoadContentWindowHandler);
                cwi.LoadControl += new EventHandler<LoadControlEventArgs>(LoadControlHandler);
                cwi.NavigationRequested += new EventHandler<NavigationRequestEventArgs>(NavigationRequested);
                LoadControl(cwi);
            }
        }

        void LoadControl(Control newControl)
        {
            // The wait cursor covers the add, docking and focusing, then the default cursor is
            // restored.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // Controls added here directly from LoadControlHandler get no handlers, but Up still
            // pops them like screens.
            panelContentWindow.Controls.Add(newControl);
            newControl.Dock = DockStyle.Fill;
            newControl.BringToFront();
            newControl.Focus();

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        void InitStatusPanel()
        {
            SusStatusBar theStatusBar = new SusStatusBar();
            theStatusBar.Dock = DockStyle.Fill;
            // The status bar can navigate and push screens, but it has no LoadControl path.
            theStatusBar.NavigationRequested += new EventHandler<NavigationRequestEventArgs>(NavigationRequested);
            theStatusBar.LoadItem += new EventHandler<LoadContentWindowEventArgs>(LoadContentWindowHandler);
            panelStatusBar.Controls.Clear();
            panelStatusBar.Controls.Add(theStatusBar);
        }

        #endregion //Initialize Application

        private String ProgramFilesx86Path()
        {
            // A pointer size of 8 means a 64-bit process; PROCESSOR_ARCHITEW6432 is set for a
            // 32-bit process on 64-bit Windows. Either way, the x86 folder is in
            // ProgramFiles(x86).
            if( 8 == IntPtr.Size
                || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            Logger.Log(LogLevel.Diagnostic, "Begin Initialze Radio Manager");
            // Initialized on Shown rather than Load so the form's window handle already exists
            // when it is passed.
            radioManager.Initialize(this.Handle);
            Logger.Log(LogLevel.Diagnostic, "Done Initialze Radio Manager");
        }

        #region Overrides
        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name = "disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // Unsubscribes so the radio manager singleton stops calling into this form once it is
            // disposed.
            radioManager.ListUpdate -= listUpdateHandler;

            base.Dispose(disposing);
        }
        #endregion //Overrides
    }
}
