/*
 * Runs a screen that picks a keys file, a plan (fill) file and a role file, shows which of them
 * will go to a radio, and lets the user read a plan from the attached radio or fill the radio with
 * the chosen data. The constructor puts a loading placeholder in every field; once the window
 * handle exists, a background thread reloads the three files from paths saved in user preferences
 * and marshals each piece of UI setup back to the UI thread. Three fields hold the loaded state:
 * fillManager, roleManager and keyTags. Each loader replaces one of them and writes the resulting
 * path back to preferences, so the saved path follows what is actually loaded. The role ID and
 * station type combo boxes are rebuilt from the role manager, the plan's stations and the current
 * radio, and a user change to either is written back into the role file. The fill button turns the
 * plan, the keys and the role kernel into XML documents and passes them to the fill updater, with
 * null for any piece not loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using TorteMex.SUS.Communication;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility.Encryption;

using System.IO;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// A content window that owns the fill state and the screen state; the state is shared between
    /// the background loader and the UI thread, and the editor screen it opens reports changes back
    /// to it through events.
    /// </summary>
    public class RadioFillScreen : ContentWindowItem
    {
        #region File Extension Constants
        
        /// <summary>
        /// These extensions are built into the open-file dialog filters below; each dialog shows
        /// only files with its matching extension.
        /// </summary>
        private const string UnrestrictedKeysExtension = "skf";
        private const string RoleExtension = "rol";
        private const string PlanExtension = "fil";

        /// <summary>
        /// Filter strings use the "description|pattern" form of OpenFileDialog, so this one becomes
        /// "SUS Key Files (*.skf)|*.skf".
        /// </summary>
        private const string KeysFileFilter = "SUS Key Files (*." + UnrestrictedKeysExtension + ")|*." + UnrestrictedKeysExtension;
        private const string RoleFileFilter = "Role files (*." + RoleExtension + ")|*." + RoleExtension;
        private const string PlanFileFilter = "Plan files (*." + PlanExtension + ")|*." + PlanExtension;

        #endregion File Extension Constants

        #region Visible RadioFillScreen Variables

        /// <summary>
        /// These are fallback values for missing path preferences. With an empty keys path,
        /// File.Exists fails and an empty key list is built. With an empty plan or role path, the
        /// IsNullOrEmpty branch of the loader leaves that manager null.
        /// </summary>
        private readonly string NoKeysFilePath = string.Empty;
        private readonly string NoPlanFilePath = string.Empty;
        private readonly string NoRoleFilePath = string.Empty;

        /// <summary>
        /// The loaded plan, or null when no plan is loaded or the last load threw an
        /// ArgumentException; the fill, combo and download-preference code all branch on null.
        /// </summary>
        private FillManager fillManager;

        /// <summary>
        /// The loaded role data, or null when there is none. Reading a radio replaces it with one
        /// built from the radio's own values rather than from a file.
        /// </summary>
        private RoleManager roleManager;

        /// <summary>
        /// The constructor sets this to an empty list built from an empty path and passphrase, and
        /// it is replaced only after a keys file loads without error. The fill and
        /// download-preference code call GetKeyNames on it directly.
        /// </summary>
        private KeyList keyTags;

        /// <summary>
        /// Each handler is kept in a field so the exact delegate instance can be removed later: the
        /// radio list handler in Dispose, the role ID handler while UpdateRoleComboBox repopulates
        /// the box.
        /// </summary>
        private EventHandler<RadioListUpdateEventArgs> radioListHandler;
        private EventHandler newStationSelectedHandler;
        private EventHandler newRoleIdSelectedHandler;
        
        /// <summary>
        /// Background thread that loads the saved files; Dispose aborts it if it is still set.
        /// </summary>
        private Thread pageInitThread;
        #endregion
        
        #region RadioFillScreen Controls

        private Button fillRadioButton;
        private Button readRadioButton;
        private Button editButton;

        private PictureBox keyFileSelectedBox;
        private TextBox keysFileTextbox;
        private Button openKeysFileButton;

        private PictureBox planFileSelectedBox;
        private TextBox planFileTextbox;
        private Button openFillFileButton;

        private PictureBox roleSelectedBox;
        private TextBox roleFileTextBox;
        private Button openRoleFileButton;

        private ComboBox stationTypeComboBox;
        private ComboBox roleIdComboBox;

        private Label mainScreenTitle;
        private Label configFileLabel;
        private Label keysFileLabel;

        private Panel mainScreenMiddlePanel;
        private Panel mainScreenLowerPanel;
        private Label roleLabel;
        private Label roleFileLabel;
        private CompactGroupBox roleGroupBox;
        private Label roleIdStaticLabel;
        private Label stationTypeStaticLabel;
        private IContainer components = null;

        #endregion
        
        #region Manager Objects

        /// <summary>
        /// These managers are process-wide singletons shared with other screens; any preference
        /// written here is seen everywhere.
        /// </summary>
        private FillUpdater fillUpdater = FillUpdater.GetInstance();

        private ConfigurationManager configManager = ConfigurationManager.GetInstance();

        private RadioManager radioManager = RadioManager.GetInstance();

        #endregion

        #region RadioFillScreen Constructor

        public RadioFillScreen()
        {
            // Controls must exist before the placeholder state below can be applied to them.
            this.InitializeComponent();

            // Starts with an empty key list so that code running before the saved keys file loads
            // never meets an unset list.
            this.keyTags = KeyListFactory.CreateKeyList(string.Empty, string.Empty);

            // Read and fill stay disabled until UpdateScreen runs at the end of loading and checks
            // that a valid radio is present.
            this.fillRadioButton.Enabled = false;
            this.readRadioButton.Enabled = false;
            
            this.editButton.Enabled = false;

            // The same loading text goes into every text box and combo box until the background
            // load replaces it.
            string loadingText = Properties.Resources.RadioFillScreenLoadIndicator;

            this.keyFileSelectedBox.Enabled = false;
            this.keysFileTextbox.Text = loadingText;
            this.openKeysFileButton.Enabled = false;
            
            this.planFileSelectedBox.Enabled = false;
            this.planFileTextbox.Text = loadingText;
            this.openFillFileButton.Enabled = false;
            
            this.roleSelectedBox.Enabled = false;
            this.roleFileTextBox.Text = loadingText;
            this.openRoleFileButton.Enabled = false;
            
            this.stationTypeComboBox.Enabled = false;
            // Each combo gets one placeholder item, which is selected; RegenerateRoleInformation
            // clears it once a plan or role load finishes.
            this.stationTypeComboBox.Items.Clear();
            this.stationTypeComboBox.Items.Add(loadingText);
            this.stationTypeComboBox.SelectedIndex = 0;
            
            this.roleIdComboBox.Enabled = false;
            this.roleIdComboBox.Items.Clear();
            this.roleIdComboBox.Items.Add(loadingText);
            this.roleIdComboBox.SelectedIndex = 0;

            // Loading is deferred to HandleCreated because the loader calls Invoke and
            // BeginInvoke, which need a window handle to marshal onto.
            this.HandleCreated += RadioFillScreen_HandleCreated;
        }

        private void RadioFillScreen_HandleCreated(object sender, EventArgs e)
        {
            // Marked as a background thread so an unfinished load does not keep the process alive
            // after the UI exits.
            this.pageInitThread = new Thread(this.PageLoadThreadStart);
            this.pageInitThread.IsBackground = true;
            this.pageInitThread.Start();
        }

        public void PageLoadThreadStart()
        {
            // Order matters here. Each BeginInvoke queues UI setup without blocking. The later
            // Invoke calls block, and because the UI thread runs marshaled calls in the order they
            // were posted, InitCombos runs only after all three Init*UI calls have run.
            try
            {
                // First, attempt to load the keys file from the previously selected path..
                string keysFilePath = configManager.GetPreferenceString(UserPreferences.FillKeysPath, NoKeysFilePath);
                // The load runs on this worker thread; its text box and preference updates reach
                // the UI through UpdateKeysFilePath, which marshals itself.
                LoadKeysFile(keysFilePath);
                this.BeginInvoke(new ThreadStart(InitKeysUI));

                // Second, attempt to load the fill file from the previously selected path..
                string planFilePath = configManager.GetPreferenceString(UserPreferences.FillFilePath, NoPlanFilePath);
                // LoadPlanFile also rebuilds both combo boxes through RegenerateRoleInformation,
                // so they hold plan stations before InitCombos restores the saved selection.
                LoadPlanFile(planFilePath);
                this.BeginInvoke(new ThreadStart(InitPlanFileUI));

                // Third, attempt to load the role file from the previously selected path..
                string roleFilePath = configManager.GetPreferenceString(UserPreferences.FillRolePath, NoRoleFilePath);
                // The role file loads last, so the combo contents after this call reflect both the
                // plan and the role data.
                LoadRoleFile(roleFilePath);
                this.BeginInvoke(new ThreadStart(InitRoleUI));
                
                // Now, initialize the various combo boxes..
                this.Invoke(new ThreadStart(InitCombos));
                // Edit opens the editor with the managers just loaded, so it is enabled only after
                // all three loads.
                this.Invoke(new ThreadStart(InitEditButton));

                // Finally, update the state of the screen
                this.Invoke(new ThreadStart(UpdateScreen));

                // set a method to handle radio list updates
                radioListHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
                // Subscribing last means radio list updates cannot rebuild the combos before their
                // selection handlers and saved selections are in place.
                this.radioManager.ListUpdate +=radioListHandler;
            }
            catch(ThreadAbortException)
            {
                // swallow this exception, it indicates that the screen was closed before it finished loading
            }
            catch (Exception ex)
            {
                // Any other failure is logged and ends the load; controls whose Init method never
                // ran keep their loading text and disabled state.
                Logger.Log(LogLevel.EntryFlow, "RadioFillScreen: Exception of unexpected type caught on page init.");
                Logger.Log(LogLevel.EntryFlow, ex.Message);
                Logger.Log(LogLevel.EntryFlow, ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the UI thread after the keys load. It replaces the placeholder with the real
        /// path and the download indicator, then enables the open button.
        /// </summary>
        protected void InitKeysUI()
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // The indicator shows the saved keys-download preference, not whether keys were
            // actually found.
            if (this.configManager.GetPreferenceBool(UserPreferences.FillKeyDownloadPreference))
            {
                this.keyFileSelectedBox.Image = Properties.Resources.Enabled;
            }
            else
            {
                this.keyFileSelectedBox.Image = Properties.Resources.Disabled;
            }

            // Replaces the loading text with the path of the list now held in keyTags and saves
            // that path back to preferences.
            this.UpdateKeysFilePath();

            this.keyFileSelectedBox.Enabled = false;
            this.openKeysFileButton.Enabled = true;

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }
        
        /// <summary>
        /// Plan counterpart of InitKeysUI, run after the plan load.
        /// </summary>
        protected void InitPlanFileUI()
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // The indicator follows the plan-download preference as it is stored.
            if (this.configManager.GetPreferenceBool(UserPreferences.FillPlanDownloadPreference))
            {
               this.planFileSelectedBox.Image = Properties.Resources.Enabled;
            }
            else
            {
               this.planFileSelectedBox.Image = Properties.Resources.Disabled;
            }

            this.UpdatePlanFilePath();

            this.planFileSelectedBox.Enabled = false;
            this.openFillFileButton.Enabled = true;

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        /// <summary>
        /// Role counterpart of InitKeysUI, run after the role load.
        /// </summary>
        protected void InitRoleUI()
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // The role indicator shows enabled only when both role download flags are true; every
            // role toggle in this class sets the two flags together.
            if (this.configManager.GetPreferenceBool(UserPreferences.FillRoleDownloadPreference) &&
                this.configManager.GetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference))
            {
                this.roleSelectedBox.Image = Properties.Resources.Enabled;
            }
            else
            {
                this.roleSelectedBox.Image = Properties.Resources.Disabled;
            }

            this.UpdateRoleFilePath();
            
            this.roleSelectedBox.Enabled = false;
            this.openRoleFileButton.Enabled = true;

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        protected void InitCombos()
        {
            // Restores the saved station type. The selection matches against items that
            // RegenerateRoleInformation put in during the plan and role loads.
            string stationTypeID = configManager.GetPreferenceString(UserPreferences.FillStationTypeID, string.Empty);
            if (stationTypeID != string.Empty)
            {
                this.stationTypeComboBox.SelectedItem = stationTypeID;                
            }

            this.newStationSelectedHandler = new EventHandler(this.StationTypeComboBoxSelectedIndexChanged);
            
            // The handler is attached only after the saved selection is restored, so restoring
            // does not save the role file or change download preferences.
            this.stationTypeComboBox.SelectedIndexChanged += this.newStationSelectedHandler;

            string roleId = configManager.GetPreferenceString(UserPreferences.FillRoleID, string.Empty);
            
            // Unlike the station type, the role ID is applied even when the saved value is empty.
            this.roleIdComboBox.SelectedItem = roleId;

            this.newRoleIdSelectedHandler = new EventHandler(this.RoleIdComboBoxSelectedIndexChanged);

            // Attached after restoring, for the same reason as the station handler.
            this.roleIdComboBox.SelectedIndexChanged += this.newRoleIdSelectedHandler;

            // Enabling the combos last keeps the user from changing selections while they are
            // still being set up.
            this.stationTypeComboBox.Enabled = true;
            this.roleIdComboBox.Enabled = true;            
        }

        protected void InitEditButton()
        {
            // unhide the edit button now
            this.editButton.Enabled = true;
        }

        #endregion RadioFillScreen Constructor

        #region Properties

        /// <summary>
        /// The help page that corresponds to this screen.
        /// </summary>
        public override HelpManager.HelpPages HelpPage
        {
            get
            {
                return HelpManager.HelpPages.RadioFillScreen;
            }
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// This method ensures that the radio id and role type combo boxes
        /// do not allow the user to enter arbitrary text.
        /// </summary>
        private void MakeComboBoxesNonEditable()
        {
            // DropDownList limits each combo to its item list, so typed text cannot become a role
            // ID or station type.
            this.roleIdComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.stationTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Runs the same three loads as the background loader, but synchronously on the calling
        /// thread, with each text box updated right after its load.
        /// </summary>
        private void InitializeFileSelections()
        {
            // First, attempt to load the keys file from the previously selected path..
            string keysFilePath = configManager.GetPreferenceString(UserPreferences.FillKeysPath, NoKeysFilePath);
            LoadKeysFile(keysFilePath);
            this.UpdateKeysFilePath();

            // Second, attempt to load the fill file from the previously selected path..
            string planFilePath = configManager.GetPreferenceString(UserPreferences.FillFilePath, NoPlanFilePath);
            LoadPlanFile(planFilePath);
            this.UpdatePlanFilePath();

            // Third, attempt to load the role file from the previously selected path..
            string roleFilePath = configManager.GetPreferenceString(UserPreferences.FillRolePath, NoRoleFilePath);
            LoadRoleFile(roleFilePath);
            this.UpdateRoleFilePath();
        }


        /// <summary>
        /// Recomputes all three indicator images from the stored preferences. It runs after every
        /// preference toggle and on every paint of the middle panel, so the images follow the
        /// preferences.
        /// </summary>
        private void RefreshDownloadIndicators()
        {
            // Keys Stuff...
            if (this.configManager.GetPreferenceBool(UserPreferences.FillKeyDownloadPreference))
            {
                this.keyFileSelectedBox.Image = Properties.Resources.Enabled;
            }
            else
            {
                this.keyFileSelectedBox.Image = Properties.Resources.Disabled;
            }

            // Fill Stuff...
            if (this.configManager.GetPreferenceBool(UserPreferences.FillPlanDownloadPreference))
            {
                this.planFileSelectedBox.Image = Properties.Resources.Enabled;
            }
            else
            {
                this.planFileSelectedBox.Image = Properties.Resources.Disabled;
            }

            // Role Stuff...
            if (this.configManager.GetPreferenceBool(UserPreferences.FillRoleDownloadPreference) &&
                this.configManager.GetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference))
            {
                this.roleSelectedBox.Image = Properties.Resources.Enabled;
            }
            else
            {
                this.roleSelectedBox.Image = Properties.Resources.Disabled;
            }
        }

        private void UpdateScreen()
        {
            // Reading and filling both need a radio; RadiosValid gates both buttons together.
            if (this.radioManager.RadiosValid)
            {
                this.readRadioButton.Enabled = true;
                this.fillRadioButton.Enabled = true;
            }
            else
            {
                this.readRadioButton.Enabled = false;
                this.fillRadioButton.Enabled = false;
            }
        }

        private void OpenEditor()
        {
            // The editor gets the live fill manager, key list and role manager, so edits made
            // there act on the same objects this screen fills from.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            RadioFillEditorScreen theEditor = new RadioFillEditorScreen(this.fillManager, this.keyTags, this.roleManager);
            // The editor is shown before its events are wired; all events raised later reach this
            // screen.
            this.FireLoadItemEvent(theEditor);

            // Attach the editor's event handles to all which would require an update...
            theEditor.CurrentRoleIDChanged += delegate(object theSender, EventArgs theArgs) { this.UpdateRoleComboBox(); };
            // A change to the role ID list repopulates only the role ID combo, with its selection
            // handler detached.
            theEditor.RoleIdsChanged += delegate(object theSender, EventArgs theArgs) { this.UpdateRoleComboBox(); };
            // Station changes rebuild both combos, because the station list comes from the plan
            // and the selection can come from the role data.
            theEditor.StationsChanged += delegate(object theSender, EventArgs theArgs) { this.RegenerateRoleInformation(); };
            // After a plan file name change, the path is shown and saved, then the plan download
            // flag is recomputed from whether a plan is loaded.
            theEditor.PlanFileNameChanged += delegate(object theSender, EventArgs theArgs) { this.UpdatePlanFilePath(); this.UpdatePlanFileDownloadPreference(); };
            // After a role file name change, the path is updated, then both role download flags
            // follow whether role data exists.
            theEditor.RoleFileNameChanged += delegate(object theSender, EventArgs theArgs) { this.UpdateRoleFilePath(); this.UpdateRoleFileDownloadPreference(); };
            // After a keys file name change, the path is updated, then keys download turns on only
            // if the list holds at least one key name.
            theEditor.KeysFileNameChanged += delegate(object theSender, EventArgs theArgs) { this.UpdateKeysFilePath(); this.UpdateKeysFileDownloadPreference(); };
            // Takes the editor's key list as the one used for later fills and path updates.
            theEditor.KeyListChanged += delegate(object theSender, EventArgs theArgs) { this.keyTags = theEditor.KeyList; };
            
            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        private void UpdateRoleComboBox()
        {
            // Suspend double events and populate the combo box with the current Role Id's...
            this.roleIdComboBox.SelectedIndexChanged -= this.newRoleIdSelectedHandler;
            
            // BeginUpdate suspends repainting while the whole list is replaced.
            this.roleIdComboBox.BeginUpdate();
            this.roleIdComboBox.Items.Clear();
            
            foreach(string roleId in roleManager.RoleIds)
            {
                this.roleIdComboBox.Items.Add(roleId);
            }
            // The current role ID is added after the alternatives. For example, RoleIds of "A" and
            // "B" with a current RoleId of "C" gives items A, B, C with C selected.
            this.roleIdComboBox.Items.Add(roleManager.RoleId);

            this.roleIdComboBox.SelectedItem = roleManager.RoleId;
            
            this.roleIdComboBox.EndUpdate();

            // Restore double event handling
            this.roleIdComboBox.SelectedIndexChanged += this.newRoleIdSelectedHandler;
        }
        
        /// <summary>
        /// Get the current configuration from a radio unit attached to the computer.
        /// </summary>
        private void GetRadioConfiguration()
        {
            // Reads the plan through an upload screen and builds new role data straight from the
            // radio's identifiers. The uploaded plan arrives later, through
            // TransferScreenUploadComplete.
            SPRRadio theRadio = radioManager.CurrentRadio;
            
            List<IUploadItem> uploadItems = new List<IUploadItem>();
            // Only one upload item, a fill, is requested, so the completion handler reads only the
            // first uploaded entry.
            FillUploadItem fillItem = new FillUploadItem();
            uploadItems.Add(fillItem);
            
            DataUploadScreen uploadScreen = new DataUploadScreen(uploadItems);
            
            // The completion handler is attached before the transfer starts, so a completion
            // raised during TransferItemsFromRadio is still caught.
            uploadScreen.UploadComplete += this.TransferScreenUploadComplete;
            this.FireLoadItemEvent(uploadScreen);
            uploadScreen.TransferItemsFromRadio();

            // With a leader networking node, the role data also carries the radio's network
            // addresses and routes; otherwise only its echelon, role and configuration IDs.
            if (theRadio.LeaderNetworkingNodeExists)
            {
                roleManager = new RoleManager(theRadio.EchelonID, theRadio.RoleID, theRadio.ConfigID, theRadio.SprNdisAddress, theRadio.EthernetAddress, theRadio.PppAddress, theRadio.Routes);
            }
            else
            {
                roleManager = new RoleManager(theRadio.EchelonID, theRadio.RoleID, theRadio.ConfigID);
            }
            
            // Saves the new role manager's path to preferences first; the next line then replaces
            // only the displayed text with a label.
            this.UpdateRoleFilePath();
            this.roleFileTextBox.Text = Properties.Resources.RadioRoleFileText;

            // Rebuilds both combos so they show the radio's role ID and configuration ID.
            this.RegenerateRoleInformation();
        }

        /// <param name="keysFilePath">
        /// A <see cref="System.String"/>
        /// </param>
        private void LoadKeysFile(string keysFilePath)
        {
            // Only an existing file is read; any other path resets keyTags to an empty list. The
            // stored passphrase is decrypted and tried first. If it is rejected, the user is asked
            // for one and the load is tried again.
            if (File.Exists(keysFilePath))
            {
                
                // The same engine decrypts the stored passphrase and encrypts a newly entered one
                // before it is saved.
                CRijndaelEngine rijndaelEngine = new CRijndaelEngine();
                
                // Currently save an empty password for the KEK, and effectively no encryption
                string emptyString = rijndaelEngine.Encrypt(string.Empty);

                // When no passphrase has been stored, the fallback is the engine's encrypted form
                // of an empty string, which is decrypted below like any stored value.
                string encryptedKEKString = this.configManager.GetPreferenceString(UserPreferences.KeyKEKPassword, emptyString);
                
                // Set only by the InvalidPassPhraseException branch; the prompt is shown after the
                // first attempt's wait cursor is cleared.
                bool promptForKEKPassPhrase = false;

                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();

                KeyList newKeyTags = null;

                string decryptedKEKPassPhrase;

                try
                {
                    // A failure to decrypt the stored value lands in the general catch below and
                    // shows the unknown-key message.
                    decryptedKEKPassPhrase = rijndaelEngine.Decrypt(encryptedKEKString);
                    newKeyTags = KeyListFactory.CreateKeyList(keysFilePath, decryptedKEKPassPhrase);
                    // keyTags is assigned only after CreateKeyList returns, so every failure path
                    // below keeps the key list from before this call.
                    this.keyTags = newKeyTags;
                    if (this.keyTags.GetKeyNames().Count > 0)
                    {
                        this.UpdateKeysFilePath();
                    }
                    else
                    {
                        this.UpdateKeysFilePath();
                    }
                }
                catch (ArgumentException argumentEx)
                {
                    // Argument errors show their own message text; the path update then reports
                    // the previous list's path.
                    ErrorHandler.ShowMessage(argumentEx.Message);
                    this.UpdateKeysFilePath();
                }
                catch (NoValidKeysFoundException)
                {
                    // Each known failure shows a specific message, then re-saves the path of the
                    // list still held.
                    ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenNoValidKeys);
                    this.UpdateKeysFilePath();
                }
                catch (KDFFileException)
                {
                    ErrorHandler.ShowMessage(Properties.Resources.KDFFileNotCompatibleWithSUS);
                    this.UpdateKeysFilePath();
                }
                catch (InvalidPassPhraseException)
                {
                    // A rejected passphrase is not an error to show yet; it turns into the prompt
                    // below.
                    promptForKEKPassPhrase = true;
                }
                catch (Exception)
                {
                    // Any other failure shows a generic message and keeps the previous list.
                    ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenUnknownKeyError);
                    this.UpdateKeysFilePath();
                }

                Cursor.Current = Cursors.Default;
                Cursor.Show();

                if (promptForKEKPassPhrase)
                {
                    PasswordEntryScreen passWordScreen = new PasswordEntryScreen();
                    passWordScreen.Text = Properties.Resources.KeyKEKDialogTitle;
                    // The dialog is modal. When the user cancels, the previous keyTags are kept
                    // and only the path is re-saved.
                    DialogResult passwordResult = passWordScreen.ShowDialog();

                    Cursor.Current = Cursors.WaitCursor;
                    Cursor.Show();

                    if (passwordResult == DialogResult.OK)
                    {
                        // try to reload now with the KEK
                        try
                        {
                            // The second attempt uses the passphrase as typed, not a stored one.
                            newKeyTags = KeyListFactory.CreateKeyList(keysFilePath, passWordScreen.Password);
                            this.keyTags = newKeyTags;
                            if (this.keyTags.GetKeyNames().Count > 0)
                            {
                                this.UpdateKeysFilePath();
                                // The entered passphrase is stored, encrypted, only when the retry
                                // gives at least one key name; a list with no key names leaves the
                                // stored value unchanged.
                                this.configManager.SetPreferenceString(UserPreferences.KeyKEKPassword, rijndaelEngine.Encrypt(passWordScreen.Password));
                            }
                            else
                            {
                                this.UpdateKeysFilePath();
                            }
                        }
                        catch (ArgumentException argumentEx)
                        {
                            ErrorHandler.ShowMessage(argumentEx.Message);
                            this.UpdateKeysFilePath();
                        }
                        catch (NoValidKeysFoundException)
                        {
                            ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenNoValidKeys);
                            this.UpdateKeysFilePath();
                        }
                        catch (InvalidPassPhraseException)
                        {
                            // A second rejection shows the open-error message. The user is not
                            // asked again.
                            ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenKeysOpenErrorMessage);
                            this.UpdateKeysFilePath();
                        }

                        Cursor.Current = Cursors.Default;
                        Cursor.Show();
                    }
                    else
                    {
                        this.UpdateKeysFilePath();
                    }
                }
            }
            else
            {
                // A missing file clears the keys, so its path preference becomes whatever path the
                // empty list reports.
                this.keyTags = KeyListFactory.CreateKeyList(string.Empty, string.Empty);
                this.UpdateKeysFilePath();
            }
        }

        private void UpdateKeysFilePath()
        {
            // May be called from the loader thread; Invoke runs the same method on the UI thread
            // and blocks until it finishes.
            if (this.InvokeRequired)
            {
                this.Invoke(new ThreadStart(this.UpdateKeysFilePath));
            }
            else
            {
                // With no key list, an empty path is shown and saved.
                string keysFilePath = string.Empty;
                if (this.keyTags != null)
                {
                    keysFilePath = keyTags.FilePath;
                }
                this.keysFileTextbox.Text = keysFilePath;
                // Saving here means the path of whatever list is loaded becomes the path tried at
                // the next start.
                this.configManager.SetPreferenceString(UserPreferences.FillKeysPath, keysFilePath);
            }
        }

        private void UpdatePlanFilePath()
        {
            // Same marshaling as UpdateKeysFilePath; a null fillManager gives an empty path.
            if (this.InvokeRequired)
            {
                this.Invoke(new ThreadStart(this.UpdatePlanFilePath));
            }
            else
            {
                string planFilePath = string.Empty;
                if (this.fillManager != null)
                {
                    planFilePath = this.fillManager.FillFilePath;
                }
                this.planFileTextbox.Text = planFilePath;
                // An empty path is saved when no plan is loaded, so the next start skips plan
                // loading.
                this.configManager.SetPreferenceString(UserPreferences.FillFilePath, planFilePath);
            }
        }
        
        private void UpdateRoleFilePath()
        {
            // Same marshaling; a null roleManager gives an empty path.
            if (this.InvokeRequired)
            {
                this.Invoke(new ThreadStart(this.UpdateRoleFilePath));
            }
            else
            {
                string roleFilePath = string.Empty;
                if (this.roleManager != null)
                {
                    roleFilePath = this.roleManager.RoleFilePath;
                }
                this.roleFileTextBox.Text = roleFilePath;
                this.configManager.SetPreferenceString(UserPreferences.FillRolePath, roleFilePath);
            }
        }

        /// <param name="planFilePath">
        /// A <see cref="System.String"/>
        /// </param>
        private void LoadPlanFile(string planFilePath)
        {
            // An empty path unloads the plan. Otherwise a new manager is built, extracted and
            // validated, and it replaces the current one only if validation passes. A failed
            // validation keeps the previous plan; an ArgumentException clears it. Either way the
            // path and the combos are refreshed.
            if (string.IsNullOrEmpty(planFilePath))
            {
                this.fillManager = null;
            }
            else
            {
                // We have tossed out the concept of role information within the plan...
                List<string> roleSchemaFileNames = new List<string>();
                // The plan manager takes an array of schema files; one schema under the
                // application schema folder is given.
                roleSchemaFileNames.Add(ApplicationHelper.SchemaPath + "//xmlfillschema.xsd");

                FillManager newFillManager = null;

                try
                {
                    // The new plan is built in a local first, so the current fillManager stays in
                    // use until validation succeeds.
                    newFillManager = new FillManager(planFilePath, roleSchemaFileNames.ToArray());
                    newFillManager.Extract();

                    if (newFillManager.Validate())
                    {
                        this.fillManager = newFillManager;
                    }
                    else
                    {
                        // On a failed validation only a message is shown; fillManager still holds
                        // the earlier plan.
                        ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenUnableToValidatePlanErrorMessage);
                    }
                }
                catch (ArgumentException argumentEx)
                {
                    this.fillManager = null;
                    // The message joins the generic text, the exception text and the attempted
                    // path with CRLF line breaks.
                    ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenUnableToLoadPlanErrorMessage + "\r\n" + argumentEx.Message + "\r\n" + planFilePath);
                }
            }

            // Runs on every path, including failure, so the text box and preference match the plan
            // that is loaded afterwards.
            this.UpdatePlanFilePath();
            // The plan's stations feed the station combo, so it is rebuilt after any plan change.
            this.RegenerateRoleInformation();
        }

        /// <param name="roleFilePath">
        /// A <see cref="System.String"/>
        /// </param>
        private void LoadRoleFile(string roleFilePath)
        {
            // Same load, validate and replace rules as LoadPlanFile, applied to the role file and
            // its schema.
            if (string.IsNullOrEmpty(roleFilePath))
            {
                this.roleManager = null;
            }
            else
            {
                string roleSchemaFile = ApplicationHelper.SchemaPath + "\\xmlroleschema.xsd";

                RoleManager newRoleManager = null;

                try
                {
                    // The role manager takes an array of schema files; one is given.
                    newRoleManager = new RoleManager(roleFilePath, new string[] { roleSchemaFile });
                    newRoleManager.Extract();

                    if (newRoleManager.Validate())
                    {
                        // Only validated role data replaces the current one; a failed validation
                        // keeps the earlier role data.
                        this.roleManager = newRoleManager;
                    }
                    else
                    {
                        ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenUnableToValidateRoleErrorMessage);
                    }
                }
                catch (ArgumentException)
                {
                    this.roleManager = null;
                    // Unlike the plan load, the exception text is left out; only the generic
                    // message and the path are shown.
                    ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenUnableToLoadRoleErrorMessage + "\r\n" + roleFilePath);
                }
            }

            this.UpdateRoleFilePath();
            // Role data supplies the role IDs and the station type, so both combos are rebuilt.
            this.RegenerateRoleInformation();
        }

        /// <summary>
        /// A method for right-aligning text displaying text in textbox controls.
        /// </summary>
        /// <param name="textBox">
        /// A <see cref="TextBox"/>
        /// </param>
        private void RightAlignText(TextBox textBox)
        {
            // This method relies on the user turning on word wrap, which would not
            // be possible without the .NET 2.0 Framework.
            // Simply setting the selection start to the last index does not always
            // show the last parts displayed and sets the current selection...
            // so always reset the selection position...
            if (textBox.Text.Length > 0)
            {
                textBox.SelectionStart = 0;
                textBox.ScrollToCaret();
                // For example, text "C:\k\a.skf" has length 10, so the caret goes to index 9 and
                // the box scrolls to show the end of the path.
                textBox.SelectionStart = textBox.Text.Length - 1;
                textBox.ScrollToCaret();
            }
        }
        
        private void RemoveTemporaryPlanData()
        {
            // The temporary plan written after a radio read is removed, and the saved plan path is
            // cleared if it still points at that file.
            string applicationPath = ApplicationHelper.ApplicationPath;
            string planFilePath = Path.Combine(applicationPath, Properties.Resources.TempFillFileName);

            if (File.Exists(planFilePath))
            {
                File.Delete(planFilePath);
            }

            // The temp path is also the default value here, so a missing preference compares equal
            // and is set to empty.
            string planFile = this.configManager.GetPreferenceString(UserPreferences.FillFilePath, planFilePath);

            if (planFile.Equals(planFilePath))
            {
                this.configManager.SetPreferenceString(UserPreferences.FillFilePath, string.Empty);
            }
        }

        private void UpdatePlanFileDownloadPreference()
        {
            // Configuration Stuff...
            if (this.fillManager != null)
            {
                // Plan download is on exactly when a plan is loaded.
                this.configManager.SetPreferenceBool(UserPreferences.FillPlanDownloadPreference, true);
            }
            else
            {
                this.configManager.SetPreferenceBool(UserPreferences.FillPlanDownloadPreference, false);
            }

            this.RefreshDownloadIndicators();
        }

        private void UpdateKeysFileDownloadPreference()
        {
            // Keys download is on only when the list holds at least one key name; an empty list
            // turns it off.
            if (this.keyTags.GetKeyNames().Count == 0)
            {
                this.configManager.SetPreferenceBool(UserPreferences.FillKeyDownloadPreference, false);
            }
            else
            {
                this.configManager.SetPreferenceBool(UserPreferences.FillKeyDownloadPreference, true);
            }

            this.RefreshDownloadIndicators();
        }

        private void UpdateRoleFileDownloadPreference()
        {
            // Configuration Stuff...
            if (this.roleManager != null)
            {
                // Both role flags are set together, so the role indicator's two-flag check follows
                // whether role data exists.
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleDownloadPreference, true);
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference, true);
            }
            else
            {
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleDownloadPreference, false);
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference, false);
            }

            this.RefreshDownloadIndicators();
        }

        /// <summary>
        /// This method loads the various combo boxes with the current radio and role file settings.
        /// </summary>
        private void RegenerateRoleInformation()
        {
            // Marshals onto the UI thread with a blocking Invoke. Role IDs come only from role
            // data; the radio's role ID is added and selected only when role data exists. Station
            // types come from the plan's stations plus the role's station type, and the radio's
            // configuration ID, when present, is added and wins the selection.
            if (this.InvokeRequired)
            {
                this.Invoke(new ThreadStart(this.RegenerateRoleInformation));
            }
            else
            {
                
                // Update the Role ID's...
                this.roleIdComboBox.BeginUpdate();
                // Clearing drops the selection, so the role ID handler, if attached, runs with no
                // selected item and its null check makes it do nothing.
                this.roleIdComboBox.Items.Clear();
                
                if (this.roleManager != null)
                {
                    foreach (string roleId in this.roleManager.RoleIds)
                    {
                        this.roleIdComboBox.Items.Add(roleId);
                    }
                    // The current role ID is added only if it is not already among the
                    // alternatives, so it appears once.
                    if (!this.roleManager.RoleIds.Contains(this.roleManager.RoleId))
                    {
                        this.roleIdComboBox.Items.Add(this.roleManager.RoleId);
                    }
                    // Selecting here raises the role ID handler when it is attached, which saves
                    // the role file and turns both role download flags on.
                    this.roleIdComboBox.SelectedItem = this.roleManager.RoleId;
                    
                    if (this.radioManager.RadiosValid)
                    {
                        SPRRadio theRadio = this.radioManager.CurrentRadio;
                        // The radio's role ID overrides the role file's selection; an empty radio
                        // role ID keeps the file's value.
                        if (!string.IsNullOrEmpty(theRadio.RoleID))
                        {
                            if (!this.roleIdComboBox.Items.Contains(theRadio.RoleID))
                            {
                                this.roleIdComboBox.Items.Add(theRadio.RoleID);
                            }
                            this.roleIdComboBox.SelectedItem = theRadio.RoleID;
                        }
                    }
                }
                this.roleIdComboBox.EndUpdate();

                // Update the Station Configurations...
                this.stationTypeComboBox.BeginUpdate();
                // The station list is cleared even when neither a plan nor role data is loaded, so
                // it ends up empty in that case.
                this.stationTypeComboBox.Items.Clear();
                if (this.fillManager != null)
                {
                    // Add a selection for each station in the plan...
                    foreach (Station theStation in this.fillManager.Stations)
                    {
                        // One item is added for each station name in the plan, in plan order.
                        this.stationTypeComboBox.Items.Add(theStation.Name);
                    }
                }

                if (this.roleManager != null)
                {
                    // The role's station type is added if the plan does not list it. For example,
                    // stations "S1" and "S2" with role type "S3" give S1, S2, S3 with S3 selected.
                    if (!this.stationTypeComboBox.Items.Contains(this.roleManager.StationType))
                    {
                        this.stationTypeComboBox.Items.Add(this.roleManager.StationType);
                    }
                    this.stationTypeComboBox.SelectedItem = this.roleManager.StationType;
                }
                
                // The radio's configuration ID is applied last, so with a valid radio it takes
                // priority over the role's station type.
                if (this.radioManager.RadiosValid)
                {
                    SPRRadio theRadio = this.radioManager.CurrentRadio;
                    if (!string.IsNullOrEmpty(theRadio.ConfigID))
                    {
                        if (!this.stationTypeComboBox.Items.Contains(theRadio.ConfigID))
                        {
                            this.stationTypeComboBox.Items.Add(theRadio.ConfigID);
                        }
                        this.stationTypeComboBox.SelectedItem = theRadio.ConfigID;
                    }
                }

                this.stationTypeComboBox.EndUpdate();
            }
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Method called when the open button is clicked next to the keys file text box.  This method opens a file
        /// dialog that allows the user to select a new key file.
        /// 
        /// </summary>
        /// <param name="sender">
        /// A <see cref="System.Object"/> indicating the object that fired the event
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/> containing the data for the event
        /// </param>
        private void OpenKeysFileButtonClick(object sender, EventArgs e)
        {
            // The dialog starts in the folder of the saved keys path, or in the default sample
            // folder when none is saved. After a confirmed choice it loads the keys, shows the
            // path and updates the keys download flag.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // Set up the open file dialog properties
            OpenFileDialog openFileDialog = new OpenFileDialog();
            
            // Set the filter to ignore the common SUS file extension specifier.
            openFileDialog.Filter = RadioFillScreen.KeysFileFilter;
            
            string keysFile = this.configManager.GetPreferenceString(UserPreferences.FillKeysPath, string.Empty);
            
            // Set the inital directory based on a user preference value...
            // This preference is persistent through sessions.
            if (string.IsNullOrEmpty(keysFile))
            {
                openFileDialog.InitialDirectory = ApplicationHelper.DefaultSampleDirectory;
            }
            else
            {
                // Only the directory part of the saved file path is used; the dialog does not
                // preselect the file.
                openFileDialog.InitialDirectory = Path.GetDirectoryName(keysFile);
            }

            // Launch the open file dialog
            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // LoadKeysFile may show its own passphrase dialog before returning.
                this.LoadKeysFile(openFileDialog.FileName);
                this.UpdateKeysFilePath();
                // Choosing a keys file with no key names turns keys download off, whatever the
                // user set before.
                this.UpdateKeysFileDownloadPreference();
            }

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/>
        /// </param>
        private void KeyFileSelectedBoxClick(object sender, EventArgs e)
        {
            // Flips the stored keys download flag and redraws the indicators; the loaded keys are
            // not changed.
            bool keyDownloadEnabled = this.configManager.GetPreferenceBool(UserPreferences.FillKeyDownloadPreference);

            this.configManager.SetPreferenceBool(UserPreferences.FillKeyDownloadPreference, !keyDownloadEnabled);

            this.RefreshDownloadIndicators();
        }

        /// <summary>
        /// Method called when the open button is clicked next to the fill file text box.  This method opens a file
        /// dialog that allows the user to select a new plan file.
        /// 
        /// </summary>
        /// <param name="sender">
        /// A <see cref="System.Object"/> indicating the object that fired the event
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/> containing the data for the event
        /// </param>
        private void OpenPlanFileButtonClick(object sender, EventArgs e)
        {
            // Same dialog pattern as the keys file, using the plan filter and the saved plan path.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // Set up the open file dialog properties
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Set the filter to ignore the common SUS file extension specifier.
            openFileDialog.Filter = RadioFillScreen.PlanFileFilter;

            string planFile = this.configManager.GetPreferenceString(UserPreferences.FillFilePath, string.Empty);

            // Set the inital directory based on a user preference value...
            // This preference is persistent through sessions.
            if (string.IsNullOrEmpty(planFile))
            {
                openFileDialog.InitialDirectory = ApplicationHelper.DefaultSampleDirectory;
            }
            else
            {
                openFileDialog.InitialDirectory = Path.GetDirectoryName(planFile);
            }

            // Launch the open file dialog
            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();

                // A plan that fails validation keeps the previous plan loaded, and the download
                // flag below is computed from that plan.
                this.LoadPlanFile(openFileDialog.FileName);
                this.UpdatePlanFilePath();
                // Plan download turns on when any plan is loaded after the attempt.
                this.UpdatePlanFileDownloadPreference();

                Cursor.Current = Cursors.Default;
                Cursor.Show();
            }

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/>
        /// </param>
        private void PlanFileSelectedBoxClick(object sender, EventArgs e)
        {
            // Flips the stored plan download flag.
            bool planDownloadEnabled = this.configManager.GetPreferenceBool(UserPreferences.FillPlanDownloadPreference);

            this.configManager.SetPreferenceBool(UserPreferences.FillPlanDownloadPreference, !planDownloadEnabled);

            this.RefreshDownloadIndicators();
        }

        /// <summary>
        /// Method called when the open button is clicked next to the role text box.  This method opens a file
        /// dialog that allows the user to select a new role file.
        /// 
        /// </summary>
        /// <param name="sender">
        /// A <see cref="System.Object"/> indicating the object that fired the event
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/> containing the data for the event
        /// </param>
        private void OpenRoleFileButtonClick(object sender, EventArgs e)
        {
            // Same dialog pattern, using the role filter and the saved role path.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // Set up the open file dialog properties
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Set the filter to ignore the common SUS file extension specifier.
            openFileDialog.Filter = RadioFillScreen.RoleFileFilter;

            string roleFile = this.configManager.GetPreferenceString(UserPreferences.FillRolePath, string.Empty);
            
            // Set the inital directory based on a user preference value...
            // This preference is persistent through sessions.
            if (string.IsNullOrEmpty(roleFile))
            {
                openFileDialog.InitialDirectory = ApplicationHelper.DefaultSampleDirectory;
            }
            else
            {
                openFileDialog.InitialDirectory = Path.GetDirectoryName(roleFile);
            }

            // Launch the open file dialog
            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // LoadRoleFile also rebuilds both combos from the new role data.
                this.LoadRoleFile(openFileDialog.FileName);
                this.UpdateRoleFilePath();
                this.UpdateRoleFileDownloadPreference();
            }

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/>
        /// </param>
        private void RoleSelectedBoxClick(object sender, EventArgs e)
        {
            // The role counts as enabled only when both flags are set, and both are written to the
            // opposite. For example, secondary true with on-fill false counts as disabled, so both
            // become true.
            bool roleSecondaryDownload = this.configManager.GetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference);
            bool roleDownloadOnFill = this.configManager.GetPreferenceBool(UserPreferences.FillRoleDownloadPreference);
            bool roleDownloadEnabled = roleSecondaryDownload && roleDownloadOnFill;

            this.configManager.SetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference, !roleDownloadEnabled);
            this.configManager.SetPreferenceBool(UserPreferences.FillRoleDownloadPreference, !roleDownloadEnabled);

            this.RefreshDownloadIndicators();
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.Windows.Forms.PaintEventArgs"/>
        /// </param>
        private void MainScreenMiddlePanelPaint(object sender, PaintEventArgs e)
        {
            // Every paint of the middle panel reapplies the indicator images from preferences.
            this.RefreshDownloadIndicators();
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/>
        /// </param>
        private void MainScreenLowerPanelResize(object sender, EventArgs e)
        {
            // Position the Read Radio and Edit button...
            this.readRadioButton.Location = new Point(5, this.readRadioButton.Location.Y);
            // Read and fill each take half the panel width less 10 pixels at the left edge; edit
            // sits at the right. With a width of 400, each is 190 wide and edit starts at 400 -
            // 190 - 5 = 205.
            this.readRadioButton.Size = new Size((this.mainScreenLowerPanel.Width/2) - 10, this.readRadioButton.Height);

            this.fillRadioButton.Location = new Point(5, this.fillRadioButton.Location.Y);
            this.fillRadioButton.Size = new Size((this.mainScreenLowerPanel.Width/2) - 10, this.fillRadioButton.Height);

            // Edit is placed using the read button's width, which has just been set to the same
            // half width.
            this.editButton.Location = new Point(mainScreenLowerPanel.Width - readRadioButton.Width - 5, this.editButton.Location.Y);
            this.editButton.Size = new Size((this.mainScreenLowerPanel.Width / 2) - 10, this.editButton.Height);
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/>
        /// </param>
        private void ReadRadioButtonClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // The upload finishes in the completion handler; the wait cursor here covers only the
            // setup.
            this.GetRadioConfiguration();

            Cursor.Current = Cursors.Default;
            Cursor.Show();
        }
        
        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/>
        /// </param>
        private void FillRadioButtonClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // Builds three documents, each null when its part is missing: the plan file, a keys
            // document holding the radio form of each key, and the role kernel.
            XmlDocument fillDocument = new XmlDocument();
            // With no resolver, loading the plan does not fetch external resources it refers to.
            fillDocument.XmlResolver = null;
            if (fillManager != null)
            {
                // Extract runs on the plan manager again before its file is read from
                // FillFilePath.
                fillManager.Extract();
                fillDocument.Load(fillManager.FillFilePath);
            }
            else
            {
                fillDocument = null;
            }
            XmlDocument keysDocument = new XmlDocument();
            // Keys are sent only when the list holds at least one key name; otherwise the keys
            // document is null.
            if (keyTags.GetKeyNames().Count > 0)
            {
                XmlElement keysRoot = keysDocument.CreateElement("keys");
                keysDocument.AppendChild(keysRoot);
                foreach (XmlNode singleKeyTag in keyTags.ToRadioList())
                {
                    // Each node is imported as a deep copy because nodes from another document
                    // cannot be appended here directly.
                    XmlNode importedTag = keysDocument.ImportNode(singleKeyTag, true);
                    keysRoot.AppendChild(importedTag);
                }
            }
            else
            {
                keysDocument = null;
            }

            XmlDocument roleDocument = new XmlDocument();
            if (this.roleManager != null)
            {
                // The role kernel is passed as an XmlDocument; when it is some other type, the
                // cast yields null.
                roleDocument = this.roleManager.RoleKernel as XmlDocument;
            }
            else
            {
                roleDocument = null;
            }
            // The wait cursor is cleared before the fill starts, so the fill's own screens show
            // the normal cursor.
            Cursor.Current = Cursors.Default;
            Cursor.Show();

            // Any of the three arguments can be null when that part is not loaded.
            fillUpdater.PerformFill(fillDocument, keysDocument, roleDocument);
        }

        /// <summary>
        /// Method called when the edit button is clicked.
        /// 
        /// </summary>
        /// <param name="sender">
        /// A <see cref="System.Object"/> indicating the object that fired the event
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/> containing the data for the event
        /// </param>
        private void EditButtonClick(object sender, EventArgs e)
        {
            this.OpenEditor();
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="RadioListUpdateEventArgs"/>
        /// </param>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // The radio manager may raise this from another thread; BeginInvoke queues the same
            // handler on the UI thread without blocking the raiser.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate), new object[] { sender, e });
            }
            else
            {
                // Button state and combo contents both depend on the current radio, so both are
                // refreshed.
                UpdateScreen();
                RegenerateRoleInformation();
            }
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/>
        /// </param>
        private void TransferScreenUploadComplete(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Re-posts itself to the UI thread, because the handler touches controls.
                this.BeginInvoke(new EventHandler(this.TransferScreenUploadComplete), new object[] { sender, e });
            }
            else
            {
                // The result is ignored if the radio is no longer valid by the time the upload
                // completes.
                if (this.radioManager.RadiosValid)
                {
                    DataUploadScreen uploadScreen = sender as DataUploadScreen;

                    SPRRadio theRadio = this.radioManager.CurrentRadio;

                    // Only the first uploaded entry is used; an upload with no entries changes
                    // nothing.
                    if (uploadScreen.UploadedData.Count > 0)
                    {
                        XmlDocument xmlData = new XmlDocument();
                        xmlData.XmlResolver = null;
                        // The uploaded entry is parsed as XML text, with no external resource
                        // resolution.
                        xmlData.LoadXml(uploadScreen.UploadedData[0]);
                        
                        string applicationPath = ApplicationHelper.DefaultSampleDirectory;
                        // The plan read from the radio is saved to a fixed temp file name in the
                        // default sample folder and then loaded like any plan file.
                        string planFilePath = Path.Combine(applicationPath, Properties.Resources.TempFillFileName);

                        try
                        {
                            // A failed save skips the load below, so the previous plan stays in
                            // place.
                            xmlData.Save(planFilePath);

                            this.LoadPlanFile(planFilePath);
                            this.UpdatePlanFilePath();

                            // The saved preference keeps the real temp path, while the text box
                            // shows a label saying the plan came from the radio.
                            this.planFileTextbox.Text = Properties.Resources.RadioFillFileText;

                            // Plan download turns on if the uploaded plan validated and loaded.
                            this.UpdatePlanFileDownloadPreference();
                        }
                        catch (UnauthorizedAccessException uaaEx)
                        {
                            // Access and missing-folder errors are logged and shown; any other
                            // exception from the save is not caught here.
                            Logger.Log(LogLevel.Error, "RadioRead PlanFile Save Failed " + uaaEx.Message);

                            ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenUnableToSavePlanErrorMessage + "\r\n" + planFilePath);
                        }
                        catch (DirectoryNotFoundException dnfEx)
                        {
                            Logger.Log(LogLevel.Error, "RadioRead PlanFile Save Failed " + dnfEx.Message);

                            ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenUnableToSavePlanErrorMessage + "\r\n" + planFilePath);
                        }
                    }
                }
            }
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/>
        /// </param>
        private void FileTextboxTextChanged(object sender, EventArgs e)
        {
            // Each file text box re-scrolls on every change so the end of its path stays visible.
            TextBox fileTextBox = sender as TextBox;
            this.RightAlignText(fileTextBox);
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/>
        /// </param>
        private void RoleIdComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // The null check skips the change event raised when the list is cleared. The old role
            // ID goes back into RoleIds and the new one leaves it, so RoleIds holds only the
            // alternatives. For example, RoleIds [B, C] with RoleId A, choosing B, gives RoleIds
            // [C, A] and RoleId B.
            if (this.roleIdComboBox.SelectedItem != null)
            {
                string newRoleId = this.roleIdComboBox.SelectedItem.ToString();
                
                if (this.roleManager != null)
                {
                    if (!this.roleManager.RoleIds.Contains(this.roleManager.RoleId))
                    {
                        this.roleManager.RoleIds.Add(this.roleManager.RoleId);
                    }
                    if (this.roleManager.RoleIds.Contains(newRoleId))
                    {
                        this.roleManager.RoleIds.Remove(newRoleId);
                    }
                    this.roleManager.RoleId = newRoleId;
                    // Save updates the role data in memory; SaveRoleToDisk then writes it to the
                    // role file path.
                    this.roleManager.Save();
                    try
                    {
                        this.roleManager.SaveRoleToDisk(this.roleManager.RoleFilePath);
                    }
                    catch (UnauthorizedAccessException uaaEx)
                    {
                        // Disk write failures are only logged as warnings; the in-memory change
                        // and the preferences below still apply.
                        Logger.Log(LogLevel.Warning, "RoleID Save Role Failed " + uaaEx.Message);
                    }
                    catch (DirectoryNotFoundException dnfEx)
                    {
                        Logger.Log(LogLevel.Warning, "RoleID Save Role Failed " + dnfEx.Message);
                    }
                }

                // The saved role ID is restored by InitCombos at the next start.
                this.configManager.SetPreferenceString(UserPreferences.FillRoleID, this.roleIdComboBox.SelectedItem.ToString());

                // Default to downloading the role file now...
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleDownloadPreference, true);
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference, true);
                this.RefreshDownloadIndicators();
            }
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/>
        /// </param>
        private void StationTypeComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            
            // Same pattern as the role ID handler: the new station type goes into the role data
            // and the role file, then into preferences, and both role download flags turn on.
            if (stationTypeComboBox.SelectedItem != null)
            {
                string newStationTag = this.stationTypeComboBox.SelectedItem.ToString();

                if (this.roleManager != null)
                {
                    // The station type changes only when role data exists; otherwise only the
                    // preference is stored.
                    this.roleManager.StationType = newStationTag;
                    this.roleManager.Save();
                    try
                    {
                        this.roleManager.SaveRoleToDisk(this.roleManager.RoleFilePath);
                    }
                    catch (UnauthorizedAccessException uaaEx)
                    {
                        Logger.Log(LogLevel.Warning, "StationType Save Role Failed " + uaaEx.Message);
                    }
                    catch (DirectoryNotFoundException dnfEx)
                    {
                        Logger.Log(LogLevel.Warning, "StationType Save Role Failed " + dnfEx.Message);
                    }
                }

                this.configManager.SetPreferenceString(UserPreferences.FillStationTypeID, this.stationTypeComboBox.SelectedItem.ToString());

                // Default to downloading the role file now...
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleDownloadPreference, true);
                this.configManager.SetPreferenceBool(UserPreferences.FillRoleSecondaryDownloadPreference, true);
                this.RefreshDownloadIndicators();
            }
        }

        /// <param name="sender">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/>
        /// </param>
        private void MainScreenMiddlePanelResize(object sender, EventArgs e)
        {
            // Right align the text inside the content text boxes...
            this.RightAlignText(keysFileTextbox);
            // The middle panel's resize can change text box widths, so all three are re-scrolled
            // to their path ends.
            this.RightAlignText(planFileTextbox);
            this.RightAlignText(roleFileTextBox);
        }

        #endregion Event Handlers

        #region Dispose
        
        /// <param name="disposing">
        /// A <see cref="System.Boolean"/>
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Aborting the loader raises ThreadAbortException in it, which PageLoadThreadStart
            // catches so a close during loading ends quietly.
            if (this.pageInitThread != null)
            {
                this.pageInitThread.Abort();
            }
            
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The radio manager is a singleton, so without this it would keep a reference to this
            // screen and keep calling its handler after disposal.
            this.radioManager.ListUpdate -= this.radioListHandler;

            // Cleanup deletes the temp plan from a radio read and clears the saved plan path if it
            // still points at that file.
            this.RemoveTemporaryPlanData();

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RadioFillScreen));
            this.editButton = new System.Windows.Forms.Button();
            this.mainScreenTitle = new System.Windows.Forms.Label();
            this.fillRadioButton = new System.Windows.Forms.Button();
            this.readRadioButton = new System.Windows.Forms.Button();
            this.mainScreenLowerPanel = new System.Windows.Forms.Panel();
            this.mainScreenMiddlePanel = new System.Windows.Forms.Panel();
            this.roleGroupBox = new TorteMex.SUS.Display.CompactGroupBox();
            this.stationTypeComboBox = new System.Windows.Forms.ComboBox();
            this.roleIdComboBox = new System.Windows.Forms.ComboBox();
            this.roleIdStaticLabel = new System.Windows.Forms.Label();
            this.stationTypeStaticLabel = new System.Windows.Forms.Label();
            this.roleFileLabel = new System.Windows.Forms.Label();
            this.openRoleFileButton = new System.Windows.Forms.Button();
            this.roleFileTextBox = new System.Windows.Forms.TextBox();
            this.roleLabel = new System.Windows.Forms.Label();
            this.roleSelectedBox = new System.Windows.Forms.PictureBox();
            this.planFileSelectedBox = new System.Windows.Forms.PictureBox();
            this.keyFileSelectedBox = new System.Windows.Forms.PictureBox();
            this.planFileTextbox = new System.Windows.Forms.TextBox();
            this.keysFileTextbox = new System.Windows.Forms.TextBox();
            this.openFillFileButton = new System.Windows.Forms.Button();
            this.openKeysFileButton = new System.Windows.Forms.Button();
            this.keysFileLabel = new System.Windows.Forms.Label();
            this.configFileLabel = new System.Windows.Forms.Label();
            this.mainScreenLowerPanel.SuspendLayout();
            this.mainScreenMiddlePanel.SuspendLayout();
            this.roleGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // editButton
            // 
            this.editButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(220)))), ((int)(((byte)(233)))));
            this.editButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.Click += new System.EventHandler(this.EditButtonClick);
            // 
            // mainScreenTitle
            // 
            resources.ApplyResources(this.mainScreenTitle, "mainScreenTitle");
            this.mainScreenTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.mainScreenTitle.Name = "mainScreenTitle";
            // 
            // fillRadioButton
            // 
            this.fillRadioButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(220)))), ((int)(((byte)(233)))));
            this.fillRadioButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.fillRadioButton, "fillRadioButton");
            this.fillRadioButton.Name = "fillRadioButton";
            this.fillRadioButton.Click += new System.EventHandler(this.FillRadioButtonClick);
            // 
            // readRadioButton
            // 
            this.readRadioButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(220)))), ((int)(((byte)(233)))));
            this.readRadioButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.readRadioButton, "readRadioButton");
            this.readRadioButton.Name = "readRadioButton";
            this.readRadioButton.Click += new System.EventHandler(this.ReadRadioButtonClick);
            // 
            // mainScreenLowerPanel
            // 
            this.mainScreenLowerPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.mainScreenLowerPanel.Controls.Add(this.readRadioButton);
            this.mainScreenLowerPanel.Controls.Add(this.editButton);
            this.mainScreenLowerPanel.Controls.Add(this.fillRadioButton);
            resources.ApplyResources(this.mainScreenLowerPanel, "mainScreenLowerPanel");
            this.mainScreenLowerPanel.Name = "mainScreenLowerPanel";
            this.mainScreenLowerPanel.Resize += new System.EventHandler(this.MainScreenLowerPanelResize);
            // 
            // mainScreenMiddlePanel
            // 
            resources.ApplyResources(this.mainScreenMiddlePanel, "mainScreenMiddlePanel");
            this.mainScreenMiddlePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.mainScreenMiddlePanel.Controls.Add(this.roleGroupBox);
            this.mainScreenMiddlePanel.Controls.Add(this.roleFileLabel);
            this.mainScreenMiddlePanel.Controls.Add(this.openRoleFileButton);
            this.mainScreenMiddlePanel.Controls.Add(this.roleFileTextBox);
            this.mainScreenMiddlePanel.Controls.Add(this.roleLabel);
            this.mainScreenMiddlePanel.Controls.Add(this.roleSelectedBox);
            this.mainScreenMiddlePanel.Controls.Add(this.planFileSelectedBox);
            this.mainScreenMiddlePanel.Controls.Add(this.keyFileSelectedBox);
            this.mainScreenMiddlePanel.Controls.Add(this.planFileTextbox);
            this.mainScreenMiddlePanel.Controls.Add(this.keysFileTextbox);
            this.mainScreenMiddlePanel.Controls.Add(this.openFillFileButton);
            this.mainScreenMiddlePanel.Controls.Add(this.openKeysFileButton);
            this.mainScreenMiddlePanel.Controls.Add(this.keysFileLabel);
            this.mainScreenMiddlePanel.Controls.Add(this.configFileLabel);
            this.mainScreenMiddlePanel.Name = "mainScreenMiddlePanel";
            this.mainScreenMiddlePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MainScreenMiddlePanelPaint);
            this.mainScreenMiddlePanel.Resize += new System.EventHandler(this.MainScreenMiddlePanelResize);
            // 
            // roleGroupBox
            // 
            resources.ApplyResources(this.roleGroupBox, "roleGroupBox");
            this.roleGroupBox.Controls.Add(this.stationTypeComboBox);
            this.roleGroupBox.Controls.Add(this.roleIdComboBox);
            this.roleGroupBox.Controls.Add(this.roleIdStaticLabel);
            this.roleGroupBox.Controls.Add(this.stationTypeStaticLabel);
            this.roleGroupBox.Name = "roleGroupBox";
            // 
            // stationTypeComboBox
            // 
            resources.ApplyResources(this.stationTypeComboBox, "stationTypeComboBox");
            this.stationTypeComboBox.Name = "stationTypeComboBox";
            // 
            // roleIdComboBox
            // 
            resources.ApplyResources(this.roleIdComboBox, "roleIdComboBox");
            this.roleIdComboBox.Name = "roleIdComboBox";
            // 
            // roleIdStaticLabel
            // 
            this.roleIdStaticLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.roleIdStaticLabel, "roleIdStaticLabel");
            this.roleIdStaticLabel.Name = "roleIdStaticLabel";
            // 
            // stationTypeStaticLabel
            // 
            this.stationTypeStaticLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.stationTypeStaticLabel, "stationTypeStaticLabel");
            this.stationTypeStaticLabel.Name = "stationTypeStaticLabel";
            // 
            // roleFileLabel
            // 
            resources.ApplyResources(this.roleFileLabel, "roleFileLabel");
            this.roleFileLabel.Name = "roleFileLabel";
            // 
            // openRoleFileButton
            // 
            resources.ApplyResources(this.openRoleFileButton, "openRoleFileButton");
            this.openRoleFileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(220)))), ((int)(((byte)(233)))));
            this.openRoleFileButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.openRoleFileButton.Name = "openRoleFileButton";
            this.openRoleFileButton.Click += new System.EventHandler(this.OpenRoleFileButtonClick);
            // 
            // roleFileTextBox
            // 
            resources.ApplyResources(this.roleFileTextBox, "roleFileTextBox");
            this.roleFileTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.roleFileTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.roleFileTextBox.Name = "roleFileTextBox";
            this.roleFileTextBox.ReadOnly = true;
            this.roleFileTextBox.TextChanged += new System.EventHandler(this.FileTextboxTextChanged);
            // 
            // roleLabel
            // 
            resources.ApplyResources(this.roleLabel, "roleLabel");
            this.roleLabel.Name = "roleLabel";
            // 
            // roleSelectedBox
            // 
            resources.ApplyResources(this.roleSelectedBox, "roleSelectedBox");
            this.roleSelectedBox.Name = "roleSelectedBox";
            this.roleSelectedBox.Click += new System.EventHandler(this.RoleSelectedBoxClick);
            // 
            // planFileSelectedBox
            // 
            resources.ApplyResources(this.planFileSelectedBox, "planFileSelectedBox");
            this.planFileSelectedBox.Name = "planFileSelectedBox";
            this.planFileSelectedBox.Click += new System.EventHandler(this.PlanFileSelectedBoxClick);
            // 
            // keyFileSelectedBox
            // 
            resources.ApplyResources(this.keyFileSelectedBox, "keyFileSelectedBox");
            this.keyFileSelectedBox.Name = "keyFileSelectedBox";
            this.keyFileSelectedBox.Click += new System.EventHandler(this.KeyFileSelectedBoxClick);
            // 
            // planFileTextbox
            // 
            resources.ApplyResources(this.planFileTextbox, "planFileTextbox");
            this.planFileTextbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.planFileTextbox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.planFileTextbox.Name = "planFileTextbox";
            this.planFileTextbox.ReadOnly = true;
            this.planFileTextbox.TextChanged += new System.EventHandler(this.FileTextboxTextChanged);
            // 
            // keysFileTextbox
            // 
            resources.ApplyResources(this.keysFileTextbox, "keysFileTextbox");
            this.keysFileTextbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.keysFileTextbox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.keysFileTextbox.Name = "keysFileTextbox";
            this.keysFileTextbox.ReadOnly = true;
            this.keysFileTextbox.TextChanged += new System.EventHandler(this.FileTextboxTextChanged);
            // 
            // openFillFileButton
            // 
            resources.ApplyResources(this.openFillFileButton, "openFillFileButton");
            this.openFillFileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(220)))), ((int)(((byte)(233)))));
            this.openFillFileButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.openFillFileButton.Name = "openFillFileButton";
            this.openFillFileButton.Click += new System.EventHandler(this.OpenPlanFileButtonClick);
            // 
            // openKeysFileButton
            // 
            resources.ApplyResources(this.openKeysFileButton, "openKeysFileButton");
            this.openKeysFileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(220)))), ((int)(((byte)(233)))));
            this.openKeysFileButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.openKeysFileButton.Name = "openKeysFileButton";
            this.openKeysFileButton.Click += new System.EventHandler(this.OpenKeysFileButtonClick);
            // 
            // keysFileLabel
            // 
            this.keysFileLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.keysFileLabel, "keysFileLabel");
            this.keysFileLabel.Name = "keysFileLabel";
            // 
            // configFileLabel
            // 
            this.configFileLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.configFileLabel, "configFileLabel");
            this.configFileLabel.Name = "configFileLabel";
            // 
            // RadioFillScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mainScreenMiddlePanel);
            this.Controls.Add(this.mainScreenLowerPanel);
            this.Controls.Add(this.mainScreenTitle);
            this.Name = "RadioFillScreen";
            resources.ApplyResources(this, "$this");
            this.mainScreenLowerPanel.ResumeLayout(false);
            this.mainScreenMiddlePanel.ResumeLayout(false);
            this.roleGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
