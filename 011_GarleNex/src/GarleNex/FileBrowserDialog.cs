/*
 * A modal file picker. The combo box shows the current folder as one entry per path segment under
 * "My Computer", and the list view shows that folder's subfolders plus the files that pass the
 * extension filter, or the drives when no folder is set. All navigation goes through the
 * SelectedFile setter, which keeps m_sCurrentPath and m_sCurrentFile in step. The list, combo and
 * Up handlers each build a path string, assign SelectedFile, then call UpdateDisplay, which
 * rebuilds both controls. OK is enabled only while SelectedFile names an existing file; callers
 * set SelectedFile and ExtensionFilter before showing the form, and Load draws the first view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace GarleNex
{
    public class FileBrowserDialog : Form
    {
        /// <summary>
        /// Positions in imageList1. InitializeComponent adds nine icons in order, so the order of
        /// those Add calls decides which icon each value shows.
        /// </summary>
        protected enum ImageIndexs
        {
            CLOSED_FOLDER = 0,
            CD_ROM = 1,
            FLOPPY = 2,
            HARD_DISK = 3,
            MOBILE_DEVICE = 4,
            OPEN_FOLDER = 5,
            REMOVABLE = 6,
            NETWORK_DRIVE = 7,
            CLOSED_FOLDER2 = 8
        }
        protected const string MY_DEVICE = "My Device";
        protected const string MY_COMPUTER = "My Computer";
        protected const string PPC_ROOT_STRING = @"\";
        protected const string PATH_SEPERATOR = @"\";
        /// <summary>
        /// Added once per folder level in combo entries; the Up and combo handlers strip it again
        /// with Trim.
        /// </summary>
        protected const string COMBO_BOX_INDENT_CHAR = " ";
        protected const string LIST_VIEW_COLUMN_NAME = "Name";
        /// <summary>
        /// A removable drive whose name equals either label exactly, compared ordinally, gets the
        /// floppy icon.
        /// </summary>
        protected const string A_DRIVE_LABEL = "A:\\";
        protected const string B_DRIVE_LABEL = "B:\\";
        protected string m_sCurrentPath = string.Empty;
        protected string m_sCurrentFile = string.Empty;
        /// <summary>
        /// Compared ordinally with FileSystemInfo.Extension, which includes the leading dot, so the
        /// filter needs the dot and is case-sensitive: "APP.EXE" is hidden by ".exe". Null or empty
        /// lists every file.
        /// </summary>
        protected string m_sExtensionFilter = ".exe";

        public FileBrowserDialog()
        {
            InitializeComponent();
            imageList1.ColorDepth = ColorDepth.Depth32Bit;
            // Stops the user shrinking the form below its designed size.
            MinimumSize = Size;
        }

        #region Public_Stuff

        public string SelectedFile
        {
            get { return m_sCurrentFile; }
            // An existing file sets both fields, e.g. "C:\Tools\a.exe" gives folder "C:\Tools". An
            // existing folder clears the file. Anything else, including empty or null, clears
            // both, and UpdateDisplay then shows the drive list.
            set
            {
                if (File.Exists(value))
                {
                    m_sCurrentFile = value;
                    m_sCurrentPath = Path.GetDirectoryName(m_sCurrentFile);
                }
                else if (Directory.Exists(value))
                {
                    m_sCurrentPath = value;
                    m_sCurrentFile = string.Empty;
                }
                else
                {
                    m_sCurrentFile = string.Empty;
                    m_sCurrentPath = string.Empty;
                }
            }
        }

        public string ExtensionFilter
        {
            get { return m_sExtensionFilter; }
            set { m_sExtensionFilter = value; }
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // With no start folder the combo holds only "My Computer". Selecting it raises
            // m_cbPath_SelectedIndexChanged, which builds an empty path equal to m_sCurrentPath
            // and so does nothing.
            if (m_sCurrentPath == String.Empty)
            {
                m_cbPath.Items.Add(MY_COMPUTER);
                m_cbPath.SelectedIndex = 0;
            }
            m_lvBrowser.View = View.Details;
            UpdateDisplay(m_sCurrentPath);
            // BeginInvoke queues the focus call to run after Load returns, when the list can take
            // focus.
            if (m_lvBrowser.SelectedIndices.Count > 0)
                BeginInvoke((EventHandler<EventArgs>)ShowFileFocus, sender, e);
        }

        /// <summary>
        /// Folders are always listed, with the CLOSED_FOLDER2 icon. Files are listed only when they
        /// pass the filter, and they keep the default image index. The method is virtual, and
        /// m_lvBrowser is protected, so a derived dialog can change what is shown.
        /// </summary>
        public virtual void AddFilesToListBox(FileSystemInfo[] items)
        {
            foreach (FileSystemInfo item in items)
            {
                ListViewItem lvItem = new ListViewItem(item.Name);
                if (item is DirectoryInfo)
                {
                    lvItem.ImageIndex = (int)ImageIndexs.CLOSED_FOLDER2;
                    m_lvBrowser.Items.Add(lvItem);
                }
                else
                {
                    if (item.Extension.Equals(m_sExtensionFilter, StringComparison.Ordinal)
                        || string.IsNullOrEmpty(m_sExtensionFilter))
                    {
                        m_lvBrowser.Items.Add(lvItem);
                    }
                }
            }
        }

        #endregion // Public_Stuff

        #region Private_Stuff
        // Update the combo box to show the path to the current directory
        private void UpdateComboBox(string path)
        {
            // A non-empty path that does not exist leaves the combo and Up button as they are.
            if (!String.IsNullOrEmpty(path))
            {
                if (Directory.Exists(path))
                {
                    m_cbPath.Items.Clear();
                    m_cbPath.Items.Add(MY_COMPUTER);
                    // "C:\Tools\Bin" splits to "C:", "Tools", "Bin" and gives entries " C:", "
                    // Tools", "  Bin": both index 0 and index 1 get one indent. A trailing
                    // separator leaves an empty last segment, which the loop skips.
                    string[] folders = path.Split(Path.DirectorySeparatorChar);
                    // A Linux path begins with its root "/", which the split leaves empty: it
                    // is kept as the first entry, as a drive is on Windows.
                    if (folders[0].Length == 0 && Path.DirectorySeparatorChar == '/')
                        folders[0] = Path.DirectorySeparatorChar.ToString();
                    for (int ii = 0; ii < folders.Length; ii++)
                    {
                        if (!string.IsNullOrEmpty(folders[ii]))
                        {
                            string sIndent = COMBO_BOX_INDENT_CHAR;
                            for (int jj = 1; jj < ii; jj++)
                                sIndent += COMBO_BOX_INDENT_CHAR;

                            string sItem = sIndent + folders[ii];
                            m_cbPath.Items.Add(sItem);
                        }
                    }
                    // Selecting the last entry raises the combo handler. It rebuilds the path from
                    // the entries and reloads only if that differs from m_sCurrentPath.
                    if (m_cbPath.Items.Count > 0)
                        m_cbPath.SelectedIndex = m_cbPath.Items.Count - 1;
                    m_bUp.Enabled = true;
                }
            }
            else
            {
                // At the drive list there is no parent, so Up is disabled.
                m_bUp.Enabled = false;
                m_cbPath.Items.Clear();
                m_cbPath.Text = string.Empty;
                m_cbPath.Items.Add(MY_COMPUTER);
                m_cbPath.SelectedIndex = 0;
            }       
        }

        private void UpdateDisplay(string path)
        {
            // Set back to Default at the end. An exception that escapes between the two calls
            // leaves the wait cursor showing.
            Cursor.Current = Cursors.WaitCursor;
            // Clear the list box and display the currently selected directory
            if (!string.IsNullOrEmpty(path))
            {
                UpdateComboBox(path);
                m_lvBrowser.Items.Clear();
                m_lvBrowser.Columns.Add(LIST_VIEW_COLUMN_NAME, m_lvBrowser.Width,
                    HorizontalAlignment.Left);
                // Get a list of the directories and display
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                try
                {
                    // Returns folders and files together; AddFilesToListBox sorts out which ones
                    // appear. Only UnauthorizedAccessException is caught here.
                    FileSystemInfo[] items = dirInfo.GetFileSystemInfos();
                    AddFilesToListBox(items);
                }
                catch (UnauthorizedAccessException)
                {
                    // A folder the account cannot read is shown empty; Up and the path still lead out.
                }
            }
            else
            {
                UpdateComboBox(path);
                m_lvBrowser.Items.Clear();
                m_lvBrowser.Columns.Add(LIST_VIEW_COLUMN_NAME, m_lvBrowser.Width,
                    HorizontalAlignment.Left);
                // Drive view: one item per drive, named as DriveInfo reports it (e.g. "C:\"), with
                // an icon chosen by drive type.
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    ListViewItem lvItem = new ListViewItem(drive.Name);
                    switch (drive.DriveType)
                    {
                        case DriveType.Fixed:
                            lvItem.ImageIndex = (int)ImageIndexs.HARD_DISK;
                            break;
                        case DriveType.Network:
                            lvItem.ImageIndex = (int)ImageIndexs.NETWORK_DRIVE;
                            break;
                        case DriveType.CDRom:
                            lvItem.ImageIndex = (int)ImageIndexs.CD_ROM;
                            break;
                        case DriveType.Removable:
                            if (drive.Name.Equals(A_DRIVE_LABEL, StringComparison.Ordinal)
                           || drive.Name.Equals(B_DRIVE_LABEL, StringComparison.Ordinal))
                            {
                                lvItem.ImageIndex = (int)ImageIndexs.FLOPPY;
                            }
                            else
                            {
                                lvItem.ImageIndex = (int)ImageIndexs.REMOVABLE;
                            }
                            break;
                        // Drive types with no case of their own, such as Ram or Unknown, get the
                        // closed-folder icon.
                        default:
                            lvItem.ImageIndex = (int)ImageIndexs.CLOSED_FOLDER;
                            break;
                    }
                    m_lvBrowser.Items.Add(lvItem);
                }
            }
            // Refreshed after every redraw, because navigating to a folder clears the selected
            // file.
            UpdateOKButton();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Drops the last combo entry and joins the rest, skipping "My Computer". For " C:", "
        /// Tools", "  Bin" the result is "C:\Tools". A lone drive "C:" has no separator and becomes
        /// "C:\". An empty result clears the selection and shows the drive list.
        /// </summary>
        private void m_bUp_Click(object sender, System.EventArgs e)
        {
            string selectedPath = string.Empty;
            m_cbPath.Items.RemoveAt(m_cbPath.Items.Count - 1);
            // start at index 1 since we don't need My Computer in the path
            for (int i = 1; i < m_cbPath.Items.Count; i++)
            {
                // Trim removes the indent that UpdateComboBox put in front of the segment.
                selectedPath += m_cbPath.Items[i].ToString().Trim();
                // the root "/" ends in a separator already
                if (i < (m_cbPath.Items.Count - 1) && !selectedPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    selectedPath += System.IO.Path.DirectorySeparatorChar.ToString();
            }
            if (!string.IsNullOrEmpty(selectedPath))
            {
                if (selectedPath.IndexOf(System.IO.Path.DirectorySeparatorChar.ToString())
                        == -1)
                {
                    selectedPath += System.IO.Path.DirectorySeparatorChar.ToString();
                }
            }
            SelectedFile = selectedPath;
            this.UpdateDisplay(selectedPath);
        }

        /// <summary>
        /// Joins the current folder and the clicked item. No separator is added when the folder is
        /// empty (drive items already end in one) or already ends in one. A folder opens that
        /// folder; a file only selects it. A deselection leaves Count at 0, so only the OK state is
        /// refreshed.
        /// </summary>
        private void m_lvBrowser_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_lvBrowser.SelectedIndices.Count > 0)
            {
                string selectedPath = string.Empty;
                if (m_sCurrentPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                  || string.IsNullOrEmpty(m_sCurrentPath))
                {
                    selectedPath = m_sCurrentPath
                        + m_lvBrowser.Items[m_lvBrowser.SelectedIndices[0]].Text;
                }
                else
                {
                    selectedPath = m_sCurrentPath + Path.DirectorySeparatorChar
                        + m_lvBrowser.Items[m_lvBrowser.SelectedIndices[0]].Text;
                }
                if (Directory.Exists(selectedPath))
                {
                    SelectedFile = selectedPath;
                    // SelectedFile has already moved m_sCurrentPath to the clicked folder, so this
                    // call shows the new folder.
                    UpdateDisplay(m_sCurrentPath);
                }
                else if (File.Exists(selectedPath))
                {
                    SelectedFile = selectedPath;
                }
            }
            UpdateOKButton();
        }

        private void m_cbPath_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Mono reports the selection that Up's RemoveAt clears (Windows does not): nothing
            // is chosen then.
            if (m_cbPath.SelectedIndex < 0)
                return;
            // Building up the chosen path readjust the current path
            // start at index 1 since we don't need My Computer in the path
            string selectedPath = string.Empty;
            // Joins entries 1 to SelectedIndex. Choosing index 2 of " C:", " Tools", "  Bin" gives
            // "C:\Tools". Choosing "My Computer" gives an empty path, which shows the drives.
            for (int i = 1; i <= m_cbPath.SelectedIndex; i++)
            {
                selectedPath += m_cbPath.Items[i].ToString().Trim();
                if (i < m_cbPath.SelectedIndex && !selectedPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    selectedPath += System.IO.Path.DirectorySeparatorChar.ToString();
            }
            // Skips the reload when the selection was set by UpdateComboBox and already matches
            // the current folder.
            if (!selectedPath.Equals(m_sCurrentPath, System.StringComparison.Ordinal))
            {
                SelectedFile = selectedPath;
                UpdateDisplay(selectedPath);
            }
        }

        /// <summary>
        /// Virtual, so a derived dialog can check the choice before closing.
        /// </summary>
        protected virtual void m_bOk_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The designer also sets the Cancel button's DialogResult, so pressing it yields Cancel
        /// either way.
        /// </summary>
        protected virtual void m_Cancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void UpdateOKButton()
        {
            // True only for an existing file, so a folder or an empty selection keeps OK disabled.
            bool enable = File.Exists(SelectedFile);
            m_bOk.Enabled = enable;
        }

        /// <summary>
        /// Signature matches EventHandler&lt;EventArgs&gt; so Form1_Load can pass it to
        /// BeginInvoke.
        /// </summary>
        private void ShowFileFocus(object sender, EventArgs e)
        {
            m_lvBrowser.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions and texts come from the form's resources. The nine imageList1 icons are added
        /// in ImageIndexs order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileBrowserDialog));
            this.m_bOk = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_cbPath = new System.Windows.Forms.ComboBox();
            this.m_bUp = new System.Windows.Forms.Button();
            this.m_lvBrowser = new System.Windows.Forms.ListView();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.panelClose = new System.Windows.Forms.Panel();
            this.panelBrowser = new System.Windows.Forms.Panel();
            this.panelDropdown = new System.Windows.Forms.Panel();
            this.panelClose.SuspendLayout();
            this.panelBrowser.SuspendLayout();
            this.panelDropdown.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_bOk
            // 
            resources.ApplyResources(this.m_bOk, "m_bOk");
            this.m_bOk.Name = "m_bOk";
            this.m_bOk.Click += new System.EventHandler(this.m_bOk_Click);
            // 
            // m_Cancel
            // 
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.Click += new System.EventHandler(this.m_Cancel_Click);
            // 
            // m_cbPath
            // 
            resources.ApplyResources(this.m_cbPath, "m_cbPath");
            this.m_cbPath.Name = "m_cbPath";
            this.m_cbPath.SelectedIndexChanged += new System.EventHandler(this.m_cbPath_SelectedIndexChanged);
            // 
            // m_bUp
            // 
            resources.ApplyResources(this.m_bUp, "m_bUp");
            this.m_bUp.Name = "m_bUp";
            this.m_bUp.Click += new System.EventHandler(this.m_bUp_Click);
            // 
            // m_lvBrowser
            // 
            resources.ApplyResources(this.m_lvBrowser, "m_lvBrowser");
            this.m_lvBrowser.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_lvBrowser.Name = "m_lvBrowser";
            this.m_lvBrowser.SmallImageList = this.imageList1;
            this.m_lvBrowser.View = System.Windows.Forms.View.Details;
            this.m_lvBrowser.SelectedIndexChanged += new System.EventHandler(this.m_lvBrowser_SelectedIndexChanged);
            // 
            // imageList1
            // 
            this.imageList1.Images.Clear();
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource1"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource2"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource3"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource4"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource5"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource6"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource7"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource8"))));
            // 
            // panelClose
            // 
            this.panelClose.Controls.Add(this.m_bOk);
            this.panelClose.Controls.Add(this.m_Cancel);
            resources.ApplyResources(this.panelClose, "panelClose");
            this.panelClose.Name = "panelClose";
            // 
            // panelBrowser
            // 
            this.panelBrowser.Controls.Add(this.m_lvBrowser);
            resources.ApplyResources(this.panelBrowser, "panelBrowser");
            this.panelBrowser.Name = "panelBrowser";
            // 
            // panelDropdown
            // 
            this.panelDropdown.Controls.Add(this.m_cbPath);
            this.panelDropdown.Controls.Add(this.m_bUp);
            resources.ApplyResources(this.panelDropdown, "panelDropdown");
            this.panelDropdown.Name = "panelDropdown";
            // 
            // FileBrowserDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelDropdown);
            this.Controls.Add(this.panelBrowser);
            this.Controls.Add(this.panelClose);
            this.Name = "FileBrowserDialog";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panelClose.ResumeLayout(false);
            this.panelBrowser.ResumeLayout(false);
            this.panelDropdown.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion // Private_Stuff

        #region Control_Declarations
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_bOk;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.ComboBox m_cbPath;
        private System.Windows.Forms.Button m_bUp;
        /// <summary>
        /// Protected so derived dialogs that override AddFilesToListBox can add items to it.
        /// </summary>
        protected System.Windows.Forms.ListView m_lvBrowser;
        private System.Windows.Forms.ImageList imageList1;
        private Panel panelClose;
        private Panel panelBrowser;
        private Panel panelDropdown;
        #endregion // Control_Declarations


    }
}
