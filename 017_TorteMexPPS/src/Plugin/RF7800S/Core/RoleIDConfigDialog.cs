/*
 * Shows a modal grid editor for a list of role ID settings. The constructor builds a new
 * RoleIDList from the one passed in, and every edit, add, delete and echelon choice changes that
 * list, which callers read through RoleIDs. UpdateDisplay rebuilds the whole grid from the list,
 * one AddSingleRow call per setting, and then sets the add and delete buttons. Grid row i always
 * stands for list entry i, so each handler uses the current row index to find the RoleIDSetting it
 * changes. The shared m_updating flag is raised while the dialog writes cells itself, and the
 * handlers that write back to the list skip their work while it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TorteMex.PPS.UI.Core;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    public class RoleIDConfigDialog : Form
    {
        /// <summary>
        /// The list every handler reads and changes; RoleIDs returns this instance rather than the
        /// one passed to the constructor.
        /// </summary>
        private RoleIDList m_roleIDList;
        /// <summary>
        /// Set while the dialog fills cells itself, so CellValueChanged, CellValidating and the
        /// button handlers do not treat those writes as user edits.
        /// </summary>
        private bool m_updating;
        /// <summary>
        /// The last editing control given the TextChanged handler; comparing against it keeps the
        /// handler from being attached twice to a reused control.
        /// </summary>
        private TextBoxEx m_roleIDTextBox;

        /// <summary>
        /// The flag is raised around InitializeComponent so grid events fired during setup are
        /// ignored, and it is cleared before UpdateDisplay, which does nothing while the flag is
        /// set.
        /// </summary>
        public RoleIDConfigDialog(RoleIDList roleIDs)
        {
            m_updating = true;
            InitializeComponent();
            foreach (DataGridViewColumn column in RoleIDGrid.Columns)
            {
                // Sorting stays off because the handlers look up list entries by row index, and a
                // sorted grid would edit the wrong setting.
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            m_updating = false;

            this.Text = string.Format(CoreResource.RoleIDConfigTitle, roleIDs.Parent.Name);
            m_roleIDList = new RoleIDList(roleIDs.Parent, roleIDs);

            RoleIDGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(RoleIDGrid_EditingControlShowing);
            UpdateDisplay();
        }

        /// <summary>
        /// Only the Role ID column's text box gets the handler, so clearing errors while typing
        /// applies to names alone.
        /// </summary>
        private void RoleIDGrid_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
        {
            // The TextChanged handler is attached once to each editing control: .NET's grid reuses
            // one per type, Mono's makes a new one for each edit.
            if (m_roleIDTextBox != e.Control && RoleIDGrid.CurrentCell.ColumnIndex == RoleIDColumn.Index)
            {
                DataGridViewTextBoxExEditingControl textBox = e.Control as DataGridViewTextBoxExEditingControl;
                if (textBox != null)
                {
                    textBox.TextChanged += EditingControl_TextChanged;
                    m_roleIDTextBox = textBox;
                }
            }
        }

        /// <summary>
        /// Any keystroke clears the current cell's error, so a message from a rejected name goes
        /// away as soon as the user retypes.
        /// </summary>
        void EditingControl_TextChanged(object sender, EventArgs e)
        {
            RoleIDGrid.SetError(RoleIDGrid.CurrentCell, String.Empty);
        }

        public RoleIDList RoleIDs
        {
            get
            {
                return m_roleIDList;
            }
        }

        /// <summary>
        /// Appends one row for a setting and returns its index. The previous flag value is saved
        /// and restored, so inside UpdateDisplay the flag stays raised, while a call from
        /// AddButton_Click leaves it cleared. With the override off, the Echelon cell shows the
        /// list-wide echelon and the select button is disabled; with it on, the cell shows the
        /// setting's own echelon and the button is enabled.
        /// </summary>
        protected int AddSingleRow(RoleIDSetting role)
        {
            bool oldUpdating = m_updating;
            m_updating = true;

            int index = RoleIDGrid.Rows.Add();
            DataGridViewRow row = RoleIDGrid.Rows[index];
            row.Cells[RoleIDColumn.Index].Value = role.Name;

            row.Cells[OverrideEchelonColumn.Index].Value = role.OverrideEchelon;

            // The Echelon cell is always read-only; it changes only through the select button or
            // the list-wide echelon.
            DisableCell(row.Cells[EchelonColumn.Index]);
            ((DataGridViewButtonExCell)row.Cells[SelectEchelonColumn.Index]).Value = CoreResource.SelectOption;


            if (role.OverrideEchelon)
            {
                row.Cells[EchelonColumn.Index].Value = role.CustomEchelon;
                ((DataGridViewButtonExCell)row.Cells[SelectEchelonColumn.Index]).Enabled = true;
                EnableCell(row.Cells[SelectEchelonColumn.Index]);
            }
            else
            {
                row.Cells[EchelonColumn.Index].Value = m_roleIDList.Echelon;
                ((DataGridViewButtonExCell)row.Cells[SelectEchelonColumn.Index]).Enabled = false;
                DisableCell(row.Cells[SelectEchelonColumn.Index]);
            }
            
            row.Cells[DescriptionColumn.Index].Value = role.Description;

            m_updating = oldUpdating;

            // Every added row takes focus and opens its Role ID cell for editing, so after a full
            // rebuild the last row is the one being edited.
            RoleIDGrid.CurrentCell = row.Cells[RoleIDColumn.Index];
            RoleIDGrid.BeginEdit(true);

            return index;
        }

        /// <summary>
        /// Clears and refills the grid from the list; a call made while m_updating is set returns
        /// without changing anything.
        /// </summary>
        private void UpdateDisplay()
        {
            if (!m_updating)
            {
                m_updating = true;
                EchelonIDText.Text = m_roleIDList.Echelon;

                RoleIDGrid.Rows.Clear();

                foreach (RoleIDSetting roleid in m_roleIDList.RoleIDs)
                {
                    AddSingleRow(roleid);
                }

                UpdateButtons();
                m_updating = false;
            }
        }

        /// <summary>
        /// For example, a non-template list with 100 entries gets Add disabled and Delete enabled,
        /// and an empty one gets Add enabled and Delete disabled.
        /// </summary>
        protected void UpdateButtons()
        {
            // Template lists have no add/remove, just override options
            if (m_roleIDList.Parent.IsTemplate)
            {
                AddButton.Enabled = false;
                DeleteButton.Enabled = false;
                return;
            }

            // Update the add button - restricted by table limits
            if (m_roleIDList.RoleIDs.Count() >= 100)
            {
                AddButton.Enabled = false;
            }
            else
            {
                AddButton.Enabled = true;
            }

            // Update the remove button
            if (m_roleIDList.RoleIDs.Count() > 0)
            {
                DeleteButton.Enabled = true;
            }
            else
            {
                DeleteButton.Enabled = false;
            }
        }

        /// <summary>
        /// Read-only plus the control background color; CellContentClick ignores read-only cells,
        /// so disabling the select cell is what blocks its echelon picker.
        /// </summary>
        protected void DisableCell(DataGridViewCell cell)
        {
            cell.ReadOnly = true;
            cell.Style.BackColor = SystemColors.Control;
        }

        protected void EnableCell(DataGridViewCell cell)
        {
            cell.ReadOnly = false;
            cell.Style.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Sets the list-wide echelon and rebuilds the grid, so every row without an override shows
        /// the new value.
        /// </summary>
        private void SelectEchelonButton_Click(object sender, EventArgs e)
        {
            EchelonConfigDialog dialog = new EchelonConfigDialog(m_roleIDList.Parent.PlatformServices);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                m_roleIDList.Echelon = dialog.SelectedNodeName;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Names are the configuration's prefix followed by a counter padded to at least three
        /// digits, starting at 1 and checked through RoleIDsInUseData. For example, with prefix
        /// "RID" and RID001 and RID002 in use, the loop tries RID001, RID002 and RID003 and takes
        /// RID003. Past 999 the counter simply widens to four digits.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            if (!m_updating)
            {
                RoleIDSetting row = new RoleIDSetting();

                // Generate a unique name for the new role ID
                bool checkName = true;
                int newValue = 1;
                string prefix = ((AbstractRF7800SConfigurationOption)m_roleIDList.Parent.Configuration).RoleIDNamePrefix;

                // loop until we find one that isn't used
                string newName = string.Empty;
                while (checkName)
                {
                    newName = String.Format("{0}{1:D3}", prefix, newValue);
                    if (!RoleIDsInUseData.IsRoleIDNameInUse(newName))
                    {
                        checkName = false;
                    }
                    newValue++;
                }
                row.Name = newName;
                m_roleIDList.AddRoleID(row);
                int index = AddSingleRow(row);

                RoleIDGrid.CurrentCell = RoleIDGrid.Rows[index].Cells[RoleIDColumn.Index];

                UpdateButtons();
            }
        }

        /// <summary>
        /// Finds the setting by the current row index, clears that row's name error so its tooltip
        /// does not stay behind, removes the setting from the list, then removes the grid row at
        /// the same index.
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            if (!m_updating)
            {
                RoleIDSetting roleid = m_roleIDList.RoleIDs[RoleIDGrid.CurrentCell.RowIndex];

                // clear any validation errors on the row
                RoleIDGrid.SetError(RoleIDGrid.Rows[RoleIDGrid.CurrentCell.RowIndex].Cells[RoleIDColumn.Index], String.Empty);

                m_roleIDList.RemoveRoleID(roleid);
                RoleIDGrid.Rows.RemoveAt(RoleIDGrid.CurrentCell.RowIndex);

                UpdateButtons();
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog; the edits are already in the list that
        /// RoleIDs returns.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Checks only the Role ID column, and only when the edited text differs from the stored
        /// value, so a row's own unchanged name is never reported as a duplicate. An empty name, a
        /// tab or a name already in use sets an error and cancels, which keeps the user in the
        /// cell.
        /// </summary>
        private void RoleIDGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (!m_updating)
            {
                if (RoleIDGrid.CurrentCell.ColumnIndex == RoleIDColumn.Index)
                {
                    string oldName = (string)RoleIDGrid.CurrentCell.Value;
                    string newName = (string)RoleIDGrid.CurrentCell.EditedFormattedValue;

                    if (oldName != newName)
                    {
                        // Validate the name - other  edit columns have internal constraints
                        if (String.IsNullOrEmpty(newName))
                        {
                            RoleIDGrid.SetError(RoleIDGrid.CurrentCell, "Role ID cannot be empty.");
                            e.Cancel = true;
                        }
                        else if (newName.Contains("\t"))
                        {
                            RoleIDGrid.SetError(RoleIDGrid.CurrentCell, "Role ID cannot contain tabs.");
                            e.Cancel = true;
                        }
                        else if (RoleIDsInUseData.IsRoleIDNameInUse(newName))
                        {
                            RoleIDGrid.SetError(RoleIDGrid.CurrentCell, "Role ID already exists.");
                            e.Cancel = true;
                        }
                        else
                        {
                            RoleIDGrid.ClearError();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read-only cells are skipped, so the select button does nothing in rows without an
        /// override. A chosen echelon is stored as the setting's CustomEchelon and copied into the
        /// row's Echelon cell.
        /// </summary>
        private void RoleIDGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!m_updating && RoleIDGrid.CurrentCell != null && !RoleIDGrid.CurrentCell.ReadOnly)
            {
                RoleIDSetting roleid = m_roleIDList.RoleIDs[RoleIDGrid.CurrentCell.RowIndex];
                if (RoleIDGrid.CurrentCell.ColumnIndex == SelectEchelonColumn.Index)
                {
                    EchelonConfigDialog dialog = new EchelonConfigDialog(m_roleIDList.Parent.PlatformServices);
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        roleid.CustomEchelon = dialog.SelectedNodeName;
                        RoleIDGrid.Rows[RoleIDGrid.CurrentCell.RowIndex].Cells[EchelonColumn.Index].Value = roleid.CustomEchelon;
                    }
                }
            }
        }

        /// <summary>
        /// Copies a user edit back into the setting at the current row, choosing the field from the
        /// current column rather than the event arguments.
        /// </summary>
        private void RoleIDGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!m_updating)
            {
                RoleIDSetting roleid = m_roleIDList.RoleIDs[RoleIDGrid.CurrentCell.RowIndex];
                if (RoleIDGrid.CurrentCell.ColumnIndex == RoleIDColumn.Index)
                {
                    string name = (string)RoleIDGrid.CurrentCell.Value;
                    // A null cell value is stored as an empty string, so Name never becomes null.
                    if (String.IsNullOrEmpty(name))
                    {
                        roleid.Name = String.Empty;
                    }
                    else
                    {
                        roleid.Name = name;
                    }
                }
                else if (RoleIDGrid.CurrentCell.ColumnIndex == OverrideEchelonColumn.Index)
                {
                    DataGridViewRow row = RoleIDGrid.Rows[RoleIDGrid.CurrentCell.RowIndex];
                    roleid.OverrideEchelon = (bool)RoleIDGrid.CurrentCell.Value;

                    // Turning the override on seeds CustomEchelon with the list-wide echelon when
                    // that is not empty, and otherwise keeps the setting's earlier custom value.
                    // Turning it off only shows the list-wide echelon and leaves CustomEchelon
                    // unchanged. For example, a setting with CustomEchelon "B" in a list with
                    // echelon "A" shows "A" when toggled off and also "A" when toggled back on.
                    if (roleid.OverrideEchelon)
                    {
                        if (!String.IsNullOrEmpty(m_roleIDList.Echelon))
                        {
                            roleid.CustomEchelon = m_roleIDList.Echelon;
                        }

                        row.Cells[EchelonColumn.Index].Value = roleid.CustomEchelon;
                        ((DataGridViewButtonExCell)row.Cells[SelectEchelonColumn.Index]).Enabled = true;
                        EnableCell(row.Cells[SelectEchelonColumn.Index]);
                    }
                    else
                    {                        
                        row.Cells[EchelonColumn.Index].Value = m_roleIDList.Echelon;
                        ((DataGridViewButtonExCell)row.Cells[SelectEchelonColumn.Index]).Enabled = false;
                        DisableCell(row.Cells[SelectEchelonColumn.Index]);
                    }
                }
                else if (RoleIDGrid.CurrentCell.ColumnIndex == DescriptionColumn.Index)
                {
                    string description = (string)RoleIDGrid.CurrentCell.Value;
                    // As with names, a null description is stored as an empty string.
                    if (String.IsNullOrEmpty(description))
                    {
                        roleid.Description = String.Empty;
                    }
                    else
                    {
                        roleid.Description = description;
                    }
                }
            }
        }


        #region Windows Form Designer generated code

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

        private IContainer components;
        private Button SelectEchelonButton;
        private Label label1;
        private TextBox EchelonIDText;
        private Button AddButton;
        private Button DeleteButton;
        private DataGridViewEx RoleIDGrid;
        private Button OKButton;
        private Button CancelButton;
        private DataGridViewTextBoxExColumn RoleIDColumn;
        private DataGridViewExCheckBoxColumn OverrideEchelonColumn;
        private DataGridViewTextBoxColumn EchelonColumn;
        private DataGridViewButtonExColumn SelectEchelonColumn;
        private DataGridViewTextBoxExColumn DescriptionColumn;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle9 = new DataGridViewCellStyle();
            this.SelectEchelonButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.EchelonIDText = new System.Windows.Forms.TextBox();
            this.AddButton = new System.Windows.Forms.Button();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.RoleIDGrid = new TorteMex.PPS.UI.Core.DataGridViewEx();
            this.RoleIDColumn = new TorteMex.PPS.UI.Core.DataGridViewTextBoxExColumn();
            this.OverrideEchelonColumn = new TorteMex.PPS.UI.Core.DataGridViewExCheckBoxColumn();
            this.EchelonColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SelectEchelonColumn = new TorteMex.PPS.UI.Core.DataGridViewButtonExColumn();
            this.DescriptionColumn = new TorteMex.PPS.UI.Core.DataGridViewTextBoxExColumn();
            ((System.ComponentModel.ISupportInitialize)(this.RoleIDGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // SelectEchelonButton
            // 
            this.SelectEchelonButton.Location = new System.Drawing.Point(604, 10);
            this.SelectEchelonButton.Name = "SelectEchelonButton";
            this.SelectEchelonButton.Size = new System.Drawing.Size(75, 23);
            this.SelectEchelonButton.TabIndex = 2;
            this.SelectEchelonButton.Text = "Select...";
            this.SelectEchelonButton.UseVisualStyleBackColor = true;
            this.SelectEchelonButton.Click += new System.EventHandler(this.SelectEchelonButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Echelon:";
            // 
            // EchelonIDText
            // 
            this.EchelonIDText.Location = new System.Drawing.Point(67, 12);
            this.EchelonIDText.Name = "EchelonIDText";
            this.EchelonIDText.ReadOnly = true;
            this.EchelonIDText.Size = new System.Drawing.Size(531, 20);
            this.EchelonIDText.TabIndex = 1;
            // 
            // AddButton
            // 
            this.AddButton.Location = new System.Drawing.Point(255, 412);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(75, 23);
            this.AddButton.TabIndex = 4;
            this.AddButton.Text = "Add";
            this.AddButton.UseVisualStyleBackColor = true;
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // DeleteButton
            // 
            this.DeleteButton.CausesValidation = false;
            this.DeleteButton.Location = new System.Drawing.Point(336, 412);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Size = new System.Drawing.Size(75, 23);
            this.DeleteButton.TabIndex = 5;
            this.DeleteButton.Text = "Delete";
            this.DeleteButton.UseVisualStyleBackColor = true;
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(523, 412);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 6;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton
            // 
            this.CancelButton.CausesValidation = false;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(604, 412);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(75, 23);
            this.CancelButton.TabIndex = 7;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // RoleIDGrid
            // 
            this.RoleIDGrid.AllowUserToAddRows = false;
            this.RoleIDGrid.AllowUserToDeleteRows = false;
            this.RoleIDGrid.AllowUserToOrderColumns = true;
            this.RoleIDGrid.AllowUserToResizeRows = false;
            this.RoleIDGrid.BackgroundColor = System.Drawing.SystemColors.Control;
            this.RoleIDGrid.ClearSelectionWhenBackgroundClicked = false;
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle9.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle9.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.RoleIDGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle9;
            this.RoleIDGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.RoleIDGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RoleIDColumn,
            this.OverrideEchelonColumn,
            this.EchelonColumn,
            this.SelectEchelonColumn,
            this.DescriptionColumn});
            this.RoleIDGrid.DisableLastChecked = false;
            this.RoleIDGrid.EnterKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExEnterBehavior.Normal;
            this.RoleIDGrid.FirstEditColumnIndex = 0;
            this.RoleIDGrid.LastEditColumnIndex = 2;
            this.RoleIDGrid.Location = new System.Drawing.Point(15, 49);
            this.RoleIDGrid.MultiSelect = false;
            this.RoleIDGrid.Name = "RoleIDGrid";
            this.RoleIDGrid.RowHeadersVisible = false;
            this.RoleIDGrid.RowTemplate.Height = 18;
            this.RoleIDGrid.Size = new System.Drawing.Size(664, 357);
            this.RoleIDGrid.TabIndex = 3;
            this.RoleIDGrid.TabKeyBehavior = TorteMex.PPS.UI.Core.DataGridViewExTabBehavior.UseStandardTabProperty;
            this.RoleIDGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.RoleIDGrid_CellValueChanged);
            this.RoleIDGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.RoleIDGrid_CellValidating);
            this.RoleIDGrid.CellContentClick += RoleIDGrid_CellContentClick;
            // 
            // RoleIDColumn
            // 
            this.RoleIDColumn.AllowCopyToClipboard = true;
            this.RoleIDColumn.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.RoleIDColumn.CommitValueOnEnterKeyPress = true;
            this.RoleIDColumn.DecimalOptions.AllowLeadingZeros = false;
            this.RoleIDColumn.DecimalOptions.AllowTrailingZeros = false;
            this.RoleIDColumn.DecimalOptions.Max = 100D;
            this.RoleIDColumn.DecimalOptions.Min = 0D;
            this.RoleIDColumn.DecimalOptions.MultipleOf = 0D;
            this.RoleIDColumn.DecimalOptions.Precision = 2;
            this.RoleIDColumn.HeaderText = "Role ID";
            this.RoleIDColumn.IntegerOptions.AllowLeadingZeros = false;
            this.RoleIDColumn.IntegerOptions.Max = 100;
            this.RoleIDColumn.IntegerOptions.Min = 0;
            this.RoleIDColumn.Name = "RoleIDColumn";
            this.RoleIDColumn.ShowToolTipOnError = true;
            this.RoleIDColumn.StringOptions.AllowAllCharacters = true;
            this.RoleIDColumn.StringOptions.AllowDigits = true;
            this.RoleIDColumn.StringOptions.AllowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            this.RoleIDColumn.StringOptions.AllowLetters = true;
            this.RoleIDColumn.StringOptions.AllowSpaces = true;
            this.RoleIDColumn.StringOptions.CultureAware = false;
            this.RoleIDColumn.StringOptions.MaxLength = 20;
            this.RoleIDColumn.StringOptions.MinLength = 1;
            this.RoleIDColumn.Type = TorteMex.PPS.UI.Core.TextBoxExType.String;
            this.RoleIDColumn.UnsignedIntegerOptions.AllowLeadingZeros = false;
            this.RoleIDColumn.UnsignedIntegerOptions.Max = ((uint)(100u));
            this.RoleIDColumn.UnsignedIntegerOptions.Min = ((uint)(0u));
            this.RoleIDColumn.ValidateInput = true;
            this.RoleIDColumn.Width = 150;
            // 
            // OverrideEchelonColumn
            // 
            this.OverrideEchelonColumn.HeaderText = "Override Echelon";
            this.OverrideEchelonColumn.Name = "OverrideEchelonColumn";
            this.OverrideEchelonColumn.Width = 50;
            // 
            // EchelonColumn
            // 
            this.EchelonColumn.HeaderText = "Echelon";
            this.EchelonColumn.Name = "EchelonColumn";
            this.EchelonColumn.ReadOnly = true;
            this.EchelonColumn.Width = 150;
            // 
            // SelectEchelonColumn
            // 
            this.SelectEchelonColumn.HeaderText = "Select Echelon";
            this.SelectEchelonColumn.Name = "SelectEchelonColumn";
            this.SelectEchelonColumn.Width = 50;
            // 
            // DescriptionColumn
            // 
            this.DescriptionColumn.AllowCopyToClipboard = true;
            this.DescriptionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DescriptionColumn.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.DescriptionColumn.CommitValueOnEnterKeyPress = true;
            this.DescriptionColumn.DecimalOptions.AllowLeadingZeros = false;
            this.DescriptionColumn.DecimalOptions.AllowTrailingZeros = false;
            this.DescriptionColumn.DecimalOptions.Max = 100D;
            this.DescriptionColumn.DecimalOptions.Min = 0D;
            this.DescriptionColumn.DecimalOptions.MultipleOf = 0D;
            this.DescriptionColumn.DecimalOptions.Precision = 2;
            this.DescriptionColumn.HeaderText = "Description";
            this.DescriptionColumn.IntegerOptions.AllowLeadingZeros = false;
            this.DescriptionColumn.IntegerOptions.Max = 100;
            this.DescriptionColumn.IntegerOptions.Min = 0;
            this.DescriptionColumn.Name = "DescriptionColumn";
            this.DescriptionColumn.ShowToolTipOnError = true;
            this.DescriptionColumn.StringOptions.AllowAllCharacters = true;
            this.DescriptionColumn.StringOptions.AllowDigits = true;
            this.DescriptionColumn.StringOptions.AllowedCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            this.DescriptionColumn.StringOptions.AllowLetters = true;
            this.DescriptionColumn.StringOptions.AllowSpaces = true;
            this.DescriptionColumn.StringOptions.CultureAware = false;
            this.DescriptionColumn.StringOptions.MaxLength = 255;
            this.DescriptionColumn.StringOptions.MinLength = 0;
            this.DescriptionColumn.Type = TorteMex.PPS.UI.Core.TextBoxExType.String;
            this.DescriptionColumn.UnsignedIntegerOptions.AllowLeadingZeros = false;
            this.DescriptionColumn.UnsignedIntegerOptions.Max = ((uint)(100u));
            this.DescriptionColumn.UnsignedIntegerOptions.Min = ((uint)(0u));
            this.DescriptionColumn.ValidateInput = true;
            // 
            // RoleIDConfigDialog
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(691, 447);
            this.ControlBox = false;
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.RoleIDGrid);
            this.Controls.Add(this.DeleteButton);
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.EchelonIDText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SelectEchelonButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(697, 479);
            this.MinimizeBox = false;
            this.Name = "RoleIDConfigDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Role ID Configuration";
            ((System.ComponentModel.ISupportInitialize)(this.RoleIDGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
