/*
 * Builds one scrolling panel that edits the plan's stations, opens slot maps for its wide nets,
 * edits the current and other role ids, saves plan and role to files the user picks, and can load
 * another key list. The plan and role objects are shared with the caller. Each station or role-id
 * edit changes that object, calls its Save, rebuilds the lists from it and raises the matching
 * event with this screen as sender. Opening keys only replaces the field behind KeyList, so
 * listeners must read KeyList again after KeyListChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.UserHelp;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Utility.Encryption;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Editor opened from the radio fill screen on the same plan (FillManager), key list and role
    /// (RoleManager) objects: stations and wide-net slot maps of the plan, the role ids, and the
    /// files they are saved to. Each change raises the matching event so the fill screen can
    /// refresh. The plan and the role may be null when none is loaded.
    /// </summary>
    public class RadioFillEditorScreen : ContentWindowItem
    {
        /// <summary>
        /// Dialog filters in the "description|pattern" form; the plan and role filters go through
        /// AskForSavePath, and the key filter is used only by the open dialog.
        /// </summary>
        private const string KeysFileFilter = "SUS Key Files (*.skf)|*.skf";
        private const string RoleFileFilter = "Role files (*.rol)|*.rol";
        private const string PlanFileFilter = "Plan files (*.fil)|*.fil";

        /// <summary>
        /// Null when no plan is loaded, as is roleManager when no role is loaded; the handlers
        /// check before using them.
        /// </summary>
        private FillManager fillManager;
        private KeyList keyList;
        private RoleManager roleManager;

        private ListBox stationsListBox;
        private TextBox stationNameTextBox;
        private ListBox netsListBox;
        private TextBox roleIdTextBox;
        private ListBox roleIdsListBox;
        private FlowLayoutPanel editorPanel;

        public event EventHandler CurrentRoleIDChanged;
        public event EventHandler RoleIdsChanged;
        public event EventHandler StationsChanged;
        public event EventHandler PlanFileNameChanged;
        public event EventHandler RoleFileNameChanged;
        public event EventHandler KeysFileNameChanged;
        public event EventHandler KeyListChanged;

        public RadioFillEditorScreen(FillManager fillManager, KeyList keyList, RoleManager roleManager)
        {
            this.fillManager = fillManager;
            this.keyList = keyList;
            this.roleManager = roleManager;
            // Must run before the refreshes, because they fill list boxes that InitializeComponent
            // creates.
            this.InitializeComponent();
            this.RefreshPlan();
            this.RefreshRole();
        }

        /// <summary>
        /// The key list in use; replaced when another key file is opened here.
        /// </summary>
        public KeyList KeyList
        {
            // After a key file is opened here this is the new list, not the one given to the
            // constructor.
            get { return this.keyList; }
        }

        public override HelpManager.HelpPages HelpPage
        {
            get { return HelpManager.HelpPages.config_editor; }
        }

        private void RefreshPlan()
        {
            // Each refresh rebuilds both lists. The items are the Station and Net objects
            // themselves, so handlers get them back through SelectedItem, and ToString supplies
            // the text shown.
            this.stationsListBox.Items.Clear();
            this.netsListBox.Items.Clear();
            if (this.fillManager != null)
            {
                foreach (Station station in this.fillManager.Stations)
                {
                    this.stationsListBox.Items.Add(station);
                }
                foreach (Net net in this.fillManager.Nets)
                {
                    this.netsListBox.Items.Add(net);
                }
            }
        }

        private void RefreshRole()
        {
            this.roleIdsListBox.Items.Clear();
            // Cleared first so that with no role loaded the box does not keep an earlier id.
            this.roleIdTextBox.Text = string.Empty;
            if (this.roleManager != null)
            {
                this.roleIdTextBox.Text = this.roleManager.RoleId;
                foreach (string roleId in this.roleManager.RoleIds)
                {
                    this.roleIdsListBox.Items.Add(roleId);
                }
            }
        }

        /// <summary>
        /// An event with no subscribers is null, hence the check.
        /// </summary>
        private static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null when the user cancels, and callers then save nothing. The current path is
        /// the suggested name; a role from a radio has an empty path and so suggests none.
        /// </summary>
        private string AskForSavePath(string filter, string currentPath)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = filter;
                saveFileDialog.FileName = currentPath;
                return (saveFileDialog.ShowDialog() == DialogResult.OK) ? saveFileDialog.FileName : null;
            }
        }

        #region Event Handlers

        private void AddStationButtonClick(object sender, EventArgs e)
        {
            // Trimmed, so " A " and "A" are the same name. Blank names and names StationNameExists
            // already reports are ignored.
            string name = this.stationNameTextBox.Text.Trim();
            if (this.fillManager != null && name.Length > 0 && !this.fillManager.StationNameExists(name))
            {
                Station station = new Station();
                station.Name = name;
                this.fillManager.Stations.Add(station);
                this.fillManager.Save();
                this.RefreshPlan();
                Raise(this.StationsChanged, this);
            }
        }

        private void RemoveStationButtonClick(object sender, EventArgs e)
        {
            // Null when nothing is selected. The list only has items while a plan is loaded, which
            // is why fillManager is not checked here.
            Station station = this.stationsListBox.SelectedItem as Station;
            if (station != null)
            {
                this.fillManager.Stations.Remove(station);
                this.fillManager.Save();
                this.RefreshPlan();
                Raise(this.StationsChanged, this);
            }
        }

        private void SlotMapButtonClick(object sender, EventArgs e)
        {
            // Only a WideNet has a slot map, so any other kind of net gives null and the button
            // does nothing.
            WideNet wideNet = this.netsListBox.SelectedItem as WideNet;
            if (wideNet != null)
            {
                this.FireLoadItemEvent(new SlotMappingScreen(wideNet));
            }
        }

        private void SavePlanButtonClick(object sender, EventArgs e)
        {
            if (this.fillManager != null)
            {
                string path = this.AskForSavePath(PlanFileFilter, this.fillManager.FillFilePath);
                if (path != null)
                {
                    // Save comes first so that edits held in the object reach the file that
                    // SaveFillToDisk writes.
                    this.fillManager.Save();
                    this.fillManager.SaveFillToDisk(path);
                    Raise(this.PlanFileNameChanged, this);
                }
            }
        }

        private void SetRoleIdButtonClick(object sender, EventArgs e)
        {
            string newRoleId = this.roleIdTextBox.Text.Trim();
            if (this.roleManager != null && newRoleId.Length > 0)
            {
                // Keeps the current id out of the list of others. Example: the others are {A, B}
                // and the current id is C; setting B leaves the others as {A} and makes B current,
                // and C is not added back to the list.
                this.roleManager.RoleIds.Remove(newRoleId);
                this.roleManager.RoleId = newRoleId;
                this.roleManager.Save();
                this.RefreshRole();
                Raise(this.CurrentRoleIDChanged, this);
            }
        }

        private void AddRoleIdButtonClick(object sender, EventArgs e)
        {
            string newRoleId = this.roleIdTextBox.Text.Trim();
            // Rejects a blank id, the current id and an id already listed. With current C and
            // others {A}, adding "A" or "C" does nothing, while adding "D" gives {A, D}.
            if (this.roleManager != null && newRoleId.Length > 0 && newRoleId != this.roleManager.RoleId
                && !this.roleManager.RoleIds.Contains(newRoleId))
            {
                this.roleManager.RoleIds.Add(newRoleId);
                this.roleManager.Save();
                this.RefreshRole();
                Raise(this.RoleIdsChanged, this);
            }
        }

        private void SaveRoleButtonClick(object sender, EventArgs e)
        {
            if (this.roleManager != null)
            {
                string path = this.AskForSavePath(RoleFileFilter, this.roleManager.RoleFilePath);
                if (path != null)
                {
                    // Save writes RoleId, StationType and RoleIds into the role's XML document.
                    // SaveRoleToDisk then writes that document to the chosen path, which becomes
                    // RoleFilePath.
                    this.roleManager.Save();
                    this.roleManager.SaveRoleToDisk(path);
                    Raise(this.RoleFileNameChanged, this);
                }
            }
        }

        /// <summary>
        /// Opens another key file without a pass phrase; a key file that needs one is opened from
        /// the fill screen.
        /// </summary>
        private void OpenKeysButtonClick(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = KeysFileFilter;
                openFileDialog.InitialDirectory = ApplicationHelper.DefaultSampleDirectory;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Uses an empty pass phrase. keyList is replaced only if CreateKeyList
                        // returns, so after a failure the old list stays in use and no event is
                        // raised.
                        this.keyList = KeyListFactory.CreateKeyList(openFileDialog.FileName, string.Empty);
                        Raise(this.KeyListChanged, this);
                        Raise(this.KeysFileNameChanged, this);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ShowMessage(Properties.Resources.RadioFillScreenKeysOpenErrorMessage + "\r\n" + ex.Message);
                    }
                }
            }
        }

        private void DoneButtonClick(object sender, EventArgs e)
        {
            this.FireNavigateEvent(NavigationLocation.Up);
        }

        #endregion

        /// <summary>
        /// Returns the button so the layout code can put a flow break after it.
        /// </summary>
        private Button AddButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            // The same blue as the splash screen background.
            button.BackColor = Color.FromArgb(201, 220, 233);
            button.Click += click;
            this.editorPanel.Controls.Add(button);
            return button;
        }

        private void AddLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            this.editorPanel.Controls.Add(label);
        }

        /// <summary>
        /// The flow panel places controls in the order they are added. The flow breaks after Save
        /// Plan, Slot Map and Save Role start the next group on a new row. Layout is suspended
        /// while the controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.editorPanel = new FlowLayoutPanel();
            this.stationsListBox = new ListBox();
            this.stationNameTextBox = new TextBox();
            this.netsListBox = new ListBox();
            this.roleIdTextBox = new TextBox();
            this.roleIdsListBox = new ListBox();
            this.SuspendLayout();
            this.editorPanel.Dock = DockStyle.Fill;
            this.editorPanel.AutoScroll = true;
            this.editorPanel.Name = "editorPanel";
            this.stationsListBox.Size = new Size(200, 60);
            this.netsListBox.Size = new Size(200, 60);
            this.roleIdsListBox.Size = new Size(200, 60);
            this.stationNameTextBox.Width = 200;
            this.roleIdTextBox.Width = 200;

            this.AddLabel("Stations");
            this.editorPanel.Controls.Add(this.stationsListBox);
            this.editorPanel.Controls.Add(this.stationNameTextBox);
            this.AddButton("Add", this.AddStationButtonClick);
            this.AddButton("Remove", this.RemoveStationButtonClick);
            this.editorPanel.SetFlowBreak(this.AddButton("Save Plan...", this.SavePlanButtonClick), true);
            this.AddLabel("Nets");
            this.editorPanel.Controls.Add(this.netsListBox);
            this.editorPanel.SetFlowBreak(this.AddButton("Slot Map...", this.SlotMapButtonClick), true);
            this.AddLabel("Role ID");
            this.editorPanel.Controls.Add(this.roleIdTextBox);
            this.AddButton("Set", this.SetRoleIdButtonClick);
            this.AddButton("Add", this.AddRoleIdButtonClick);
            this.editorPanel.Controls.Add(this.roleIdsListBox);
            this.editorPanel.SetFlowBreak(this.AddButton("Save Role...", this.SaveRoleButtonClick), true);
            this.AddButton("Open Keys...", this.OpenKeysButtonClick);
            this.AddButton("Done", this.DoneButtonClick);

            this.BackColor = Color.White;
            this.Controls.Add(this.editorPanel);
            this.Name = "RadioFillEditorScreen";
            this.ResumeLayout(false);
        }
    }
}
