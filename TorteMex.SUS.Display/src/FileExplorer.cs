using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Custom control that allows navigation of file and folders and file selection.
    /// </summary>
    public class FileExplorer : UserControl
    {
        #region Member Variables

        /// <summary>
        /// String denoting the root of the file system
        /// </summary>
        private readonly string rootString = Properties.Resources.PCRootString;

        /// <summary>
        /// String denoting the path to the root directory (for most operating systems this will be
        /// an empty string - All strings before the path separator in a path are then placed in front).
        /// </summary>
        private readonly string rootPath = String.Empty;

        /// <summary>
        /// Path that is currently being browsed.
        /// </summary>
        private string currentPath;

        /// <summary>
        /// Path to the file that was most recently selected.
        /// </summary>
        private string selectedFile;

        /// <summary>
        /// List of extensions that files must have in order to be displayed.
        /// </summary>
        private List<String> fileExtensionFilterList;

        #endregion

        #region Component Designer variables

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ListBox foldersAndFilesListBox;
        private Button upButton;
        private Label pathLabel;
        private ContextMenu contextMenuPath;
        private Panel upperPanel;

        #endregion

        #region Properties

        /// <summary>
        /// Property denoting the directory that should be displayed when the file explorer is first shown.
        /// </summary>
        public string InitialDirectory
        {
            set
            {
                // Any path is accepted. If it cannot be listed, the refresh moves it up and shows
                // a message. A null or empty value shows the drive list.
                currentPath = value;
                this.UpdateDisplayWithCurrentPath();
            }
        }

        /// <summary>
        /// Property denoting the path of the selected file.
        /// </summary>
        public String SelectedFile
        {
            get
            {
                return this.selectedFile;
            }
            set
            {
                // The folder is set and listed before the file is stored, so the list shows the
                // file's folder. A null value gives a null folder, which shows the drive list.
                this.currentPath = Path.GetDirectoryName(value);
                this.UpdateDisplayWithCurrentPath();
                // The refresh never touches selectedFile, so storing it last keeps the value
                // given. No NewFileSelected event is raised for this assignment.
                this.selectedFile = value;
            }
        }

        /// <summary>
        /// Property denoting the currently viewed folder.
        /// </summary>
        public String SelectedFolder
        {
            get
            {
                String returnValue = String.Empty;
                // Empty at the drive list and when the path no longer exists on disk.
                if (Directory.Exists(this.currentPath))
                {
                    returnValue = this.currentPath;
                }
                else
                {
                    if (File.Exists(this.currentPath))
                    {
                        returnValue = Path.GetDirectoryName(this.currentPath);
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Property denoting the list of file extensions that can be displayed in the file
        /// explorer.
        /// </summary>
        public List<String> FileExtensionFilterList
        {
            get
            {
                return this.fileExtensionFilterList;
            }
            set
            {
                // The list must not be null, since every refresh reads its Count. Entries are
                // compared with lower-cased extensions that include the dot, so ".txt" matches but
                // "txt" or ".TXT" never does. An empty list shows every file.
                this.fileExtensionFilterList = value;
                // Replacing the list refreshes at once. Changing the returned list in place shows
                // only at the next refresh.
                this.UpdateDisplayWithCurrentPath();
            }
        }

        #endregion

        #region Constructors

        #endregion

        #region Events

        /// <summary>
        /// Event to signal that a new file has been selected.
        /// </summary>
        public event EventHandler NewFileSelected;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the event that occurs when a new selection occurs in the folders and files list box.
        /// Updates the known path accordingly whether a file or folder has been selected.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Arguements associated with the event.</param>
        private void ListBoxFoldersAndFilesSelectedIndexChanged(object sender, EventArgs e)
        {
            /* Entry into a new folder */
            if (this.foldersAndFilesListBox.SelectedItem is DirectoryInfo)
            {
                // Path.Combine returns its second argument unchanged when that is rooted, so this
                // holds whether ToString gives the bare name or a full path.
                this.currentPath = Path.Combine(this.currentPath, this.foldersAndFilesListBox.SelectedItem.ToString());
                // The refresh clears and refills the list box while its own selection event is
                // still running.
                this.UpdateDisplayWithCurrentPath();
            }
            /* New file selected */
            else if (this.foldersAndFilesListBox.SelectedItem is FileInfo)
            {
                this.selectedFile = Path.Combine(this.currentPath, this.foldersAndFilesListBox.SelectedItem.ToString());
                if (this.NewFileSelected != null)
                {
                    this.NewFileSelected(this, new EventArgs());
                }
            }
            /* PC specific handling */
            else if (this.foldersAndFilesListBox.SelectedItem != null)
            {
                // Plain strings in the list are only the drive entries added at the drive-list
                // level. The null test keeps an empty selection, such as one left after the list
                // is cleared, from doing anything.
                this.currentPath = this.foldersAndFilesListBox.SelectedItem.ToString() + Path.DirectorySeparatorChar;
                this.UpdateDisplayWithCurrentPath();
            }
        }

        /// <summary>
        /// Handles the event that occurs when the up button is clicked.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Arguement associated with the event.</param>
        private void ButtonUpClick(object sender, EventArgs e)
        {
            /* Moved up a level */
            Boolean actionTaken = this.MoveCurrentPathUpOneLevelIfPossible();
            // The display is left as is when already at the drive list.
            if (actionTaken)
            {
                this.UpdateDisplayWithCurrentPath();
            }
        }

        /// <summary>
        /// Handles the event that occurs when the path menu is popped up.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Arguements associated with the event.</param>
        private void ContextMenuPathPopup(object sender, EventArgs e)
        {
            /* Split the path up into a list */
            String[] pathItems = (this.currentPath ?? this.rootPath).Split(Path.DirectorySeparatorChar);

            /* Refresh the context menu */
            this.contextMenuPath.MenuItems.Clear();

            /* Insert the PC root at the beginning of the context menu */
            MenuItem item = new MenuItem();
            // The root entry always comes first, so the menu is never empty and the last item,
            // checked below, always exists.
            item.Text = this.rootString;
            item.Click += this.PathChoiceClick;
            this.contextMenuPath.MenuItems.Add(item);

            /* Add each level of the path context menu */
            for (int i = 0; i < pathItems.Length; i++)
            {
                // Empty segments come from a leading, doubled or trailing separator. They add a
                // separator to the item before instead of making a new item. Example: "C:\Data\"
                // splits into "C:", "Data", "" and gives the items root, "C:", "Data\".
                if (!pathItems[i].Equals(String.Empty))
                {
                    item = new MenuItem();
                    item.Text += pathItems[i];
                    item.Click += this.PathChoiceClick;
                    this.contextMenuPath.MenuItems.Add(item);
                }
                else if (this.contextMenuPath.MenuItems.Count > 1)
                {
                    // item is still the last one added. The root entry keeps its text, so a
                    // click on it still matches the root string.
                    item.Text += Path.DirectorySeparatorChar;
                }
            }

            /* Check the current level */
            this.contextMenuPath.MenuItems[this.contextMenuPath.MenuItems.Count - 1].Checked = true;
        }

        /// <summary>
        /// Handles the event that occurs when the user selects a new spot in the context menu
        /// that represents the path.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Arguement associated with the event.</param>
        private void PathChoiceClick(object sender, EventArgs e)
        {
            /* Get the menu item that was selected */
            MenuItem item = sender as MenuItem;

            /* Resave the path */
            this.currentPath = this.rootPath;
            // Rebuilds the path by combining item texts from the top down to the clicked one.
            // Matching is by text, so the first item equal to the clicked text ends the walk, and
            // with a repeated folder name the earlier one wins. Clicking the root entry leaves
            // rootPath, which shows the drive list.
            foreach (MenuItem existingItem in this.contextMenuPath.MenuItems)
            {
                /*  Skip the root string */
                if (!existingItem.Text.Equals(this.rootString))
                {
                    this.currentPath = Path.Combine(this.currentPath, existingItem.Text);
                    if (this.currentPath.EndsWith(Path.VolumeSeparatorChar.ToString()))
                    {
                        this.currentPath += Path.DirectorySeparatorChar;
                    }
                }

                /* Move up until the selected text is found */
                if (existingItem.Text.Equals(item.Text))
                {
                    break;
                }
            }

            /* Refresh the display */
            this.UpdateDisplayWithCurrentPath();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the file explorer to show the current full path.
        /// </summary>
        private void UpdateDisplayWithCurrentPath()
        {
            // Set back to the default at the end, once listing and filtering are done.
            Cursor.Current = Cursors.WaitCursor;

            /* Correct the current path if the drive or directory is not accessible */
            this.CorrectCurrentPathIfNotNavigable();

            // A null or empty currentPath is the drive-list level.
            if (!String.IsNullOrEmpty(this.currentPath))
            {
                /* Get the directory info for the current path */
                DirectoryInfo currentDirectoryInfo = new DirectoryInfo(this.currentPath);

                /* Get the folders and files contained in the current path */
                FileSystemInfo[] directoriesAndFiles = currentDirectoryInfo.GetFileSystemInfos();

                /* Clear the current contents of the list box */
                this.foldersAndFilesListBox.Items.Clear();

                /* Add the directories and the files to the list box */
                foreach (FileSystemInfo fileSystemInfo in directoriesAndFiles)
                {
                    // Folders are always shown. Only files are filtered, and only when the filter
                    // list has entries.
                    Boolean displayItem = true;

                    /* Use the passed extensions to check if this is a file we are interested in viewing */
                    if ((this.fileExtensionFilterList.Count > 0)
                        && (fileSystemInfo is FileInfo))
                    {
                        String fileExtension = Path.GetExtension(fileSystemInfo.FullName).ToLower();
                        displayItem = this.fileExtensionFilterList.Contains(fileExtension);
                    }

                    /* Show the item */
                    if (displayItem)
                    {
                        this.foldersAndFilesListBox.Items.Add(fileSystemInfo);
                    }
                }

                /* Update the path label to show the selected directory or file */
                String[] pathItems = this.currentPath.Split(Path.DirectorySeparatorChar);
                // The label shows the last non-empty segment: "C:\Data\Logs" shows "Logs" and
                // "C:\" shows "C:".
                if ((this.currentPath.Equals(this.rootPath))
                    || (pathItems.Length <= 0))
                {
                    this.pathLabel.Text = this.rootString;
                }
                else
                {
                    for (int i = pathItems.Length - 1; i >= 0; i--)
                    {
                        if (!String.IsNullOrEmpty(pathItems[i]))
                        {
                            this.pathLabel.Text = pathItems[i];
                            break;
                        }
                    }
                }
            }
            /* The explorer is at the PC filesystem level */
            else
            {
                // The buffer is read as drive strings, each ended by '\0', and only the first
                // chars characters are scanned. Each terminator closes one entry, so "C:\", '\0',
                // "D:\", '\0' gives "C:\" and "D:\". A return of zero leaves the list empty.
                Char[] drives = new Char[512];
                UInt32 chars = Win32.GetLogicalDriveStrings(512, drives);

                this.foldersAndFilesListBox.Items.Clear();
                if (chars != 0)
                {
                    Int32 driveStart = 0;
                    for (int i = 0; i < chars; i++)
                    {
                        if (drives[i] == '\0')
                        {
                            String drive = new string(drives, driveStart, (i - driveStart));
                            this.foldersAndFilesListBox.Items.Add(drive);
                            driveStart = i + 1;
                        }
                    }
                }
                this.pathLabel.Text = this.rootString;
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Moves the current path up one level if it is possible.
        /// </summary>
        /// <returns>True if the path was moved up, false if it was already at the root.</returns>
        private Boolean MoveCurrentPathUpOneLevelIfPossible()
        {
            // Nothing happens at the drive list. GetDirectoryName gives null for a drive root,
            // which becomes rootPath: "C:\Data" goes to "C:\", and "C:\" goes to the drive list.
            Boolean actionTaken = !String.IsNullOrEmpty(this.currentPath) && !this.currentPath.Equals(this.rootPath);
            if (actionTaken)
            {
                this.currentPath = Path.GetDirectoryName(this.currentPath);
                if (this.currentPath == null)
                {
                    this.currentPath = this.rootPath;
                }
            }
            return actionTaken;
        }

        /// <summary>
        /// This method corrects the current path if it cannot navigate to it
        /// (Drive may have been removed or did not exist in the first place).
        /// </summary>
        private void CorrectCurrentPathIfNotNavigable()
        {
            // Probes the path before it is listed. Only IOException and
            // UnauthorizedAccessException are handled. Each moves up one level and tells the
            // user; after an IOException the new path is probed again. Other exceptions reach the
            // caller.
            if (!String.IsNullOrEmpty(this.currentPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(this.currentPath);
                try
                {
                    // The result is discarded. The call is made only to see whether it throws.
                    FileSystemInfo[] directoriesAndFiles = directoryInfo.GetFileSystemInfos();
                }
                catch (IOException)
                {
                    // Moving up first does not change the message, since directoryInfo still holds
                    // the path that failed.
                    this.MoveCurrentPathUpOneLevelIfPossible();
                    MessageBox.Show(Properties.Resources.FileExplorerDriveNotReadyMessage + " " + directoryInfo, Properties.Resources.GenericMessageBoxCaption);
                    this.CorrectCurrentPathIfNotNavigable();
                }
                catch (UnauthorizedAccessException)
                {
                    this.MoveCurrentPathUpOneLevelIfPossible();
                    MessageBox.Show(Properties.Resources.FileExplorerAccessDeniedMessage, Properties.Resources.GenericMessageBoxCaption);
                }
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer constructor.
        /// </summary>
        public FileExplorer()
        {
            this.InitializeComponent();
            // These must be set before the first refresh, which reads the filter list's Count. The
            // control starts at the drive list.
            this.currentPath = this.rootPath;
            this.selectedFile = String.Empty;
            this.fileExtensionFilterList = new List<String>();
            this.UpdateDisplayWithCurrentPath();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Flag indicating whether resources are being disposed due to Disposal.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required designer method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileExplorer));
            this.foldersAndFilesListBox = new System.Windows.Forms.ListBox();
            this.upButton = new System.Windows.Forms.Button();
            this.pathLabel = new System.Windows.Forms.Label();
            this.contextMenuPath = new System.Windows.Forms.ContextMenu();
            this.upperPanel = new System.Windows.Forms.Panel();
            this.upperPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // foldersAndFilesListBox
            // 
            resources.ApplyResources(this.foldersAndFilesListBox, "foldersAndFilesListBox");
            this.foldersAndFilesListBox.Name = "foldersAndFilesListBox";
            this.foldersAndFilesListBox.SelectedIndexChanged += new System.EventHandler(this.ListBoxFoldersAndFilesSelectedIndexChanged);
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.Name = "upButton";
            this.upButton.Click += new System.EventHandler(this.ButtonUpClick);
            // 
            // pathLabel
            // 
            resources.ApplyResources(this.pathLabel, "pathLabel");
            this.pathLabel.ContextMenu = this.contextMenuPath;
            this.pathLabel.Name = "pathLabel";
            // 
            // contextMenuPath
            // 
            this.contextMenuPath.Popup += new System.EventHandler(this.ContextMenuPathPopup);
            // 
            // upperPanel
            // 
            this.upperPanel.Controls.Add(this.upButton);
            this.upperPanel.Controls.Add(this.pathLabel);
            resources.ApplyResources(this.upperPanel, "upperPanel");
            this.upperPanel.Name = "upperPanel";
            // 
            // FileExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.foldersAndFilesListBox);
            this.Controls.Add(this.upperPanel);
            this.Name = "FileExplorer";
            resources.ApplyResources(this, "$this");
            this.upperPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
