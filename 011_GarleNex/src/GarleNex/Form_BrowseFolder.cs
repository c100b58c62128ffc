/*
 * A folder picker built on a tree of drives and folders. A node's children are read from disk only
 * when it is selected while childless, or when the SelectedPath setter walks through it. m_strPath
 * holds the chosen folder: the caller sets it through PathSpec before showing the form and reads
 * it afterwards. Load selects the matching node, and every later selection overwrites m_strPath.
 * New Folder asks for a name with Form_NewFolderName, creates the folder under the selected node
 * and selects it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace GarleNex
{
	/// <summary>
	/// FolderBrowserDialog.
	/// </summary>
	public class Form_BrowseFolder : Form
	{
		private ImageList ilFolderIcons;
		private MainMenu mainMenu1;
		private TreeView m_tvFolders;
		private Button m_btnNewFolder;
		private Button m_btnCancel;
		private Button m_btnOK;
		protected string m_strPath;

        /// <summary>
        /// Positions in ilFolderIcons, which InitializeComponent fills with four icons in this
        /// order.
        /// </summary>
        protected enum ImageIndexs
        {
            DEVICE = 0,
            CLOSED_FOLDER = 1,
            OPEN_FOLDER = 2,
            REMOVABLE = 3
        }

        protected const string DRIVE_INDICATION_STRING = ":";
        protected static readonly string PATH_SEPERATOR = Path.DirectorySeparatorChar.ToString();
        protected const string NEW_FOLDER_TEXT = "New Folder";
        protected const string PPC_ROOT_PATH = "\\";


        public Form_BrowseFolder()
		{
			InitializeComponent();
            MinimumSize = Size;
			m_tvFolders.ImageIndex = (int)ImageIndexs.DEVICE;
            m_tvFolders.SelectedImageIndex = (int)ImageIndexs.DEVICE;
			m_tvFolders.PathSeparator = PATH_SEPERATOR;

            // Reset empties m_strPath, so PathSpec must be set after construction and before Load.
            Reset();
		}

		private void m_btnNewFolder_Click(object sender, System.EventArgs e)
		{
			string folderName = string.Empty;

            Form_NewFolderName form = new GarleNex.Form_NewFolderName();
            form.FolderName = NEW_FOLDER_TEXT;
            if (DialogResult.OK == form.ShowDialog())
            {
                folderName = form.FolderName;
            }
			// A cancelled or blank name does nothing.
			if (!string.IsNullOrEmpty(folderName))
			{
				// Any exception in this block, including one from having no selected node, shows a
				// message box built from the two strings fetched below.
				try
				{
					string path = NodePath(m_tvFolders.SelectedNode) + PATH_SEPERATOR + folderName;
					System.IO.Directory.CreateDirectory(path);
					// The node is added without rereading the disk. Selecting it fires
					// AfterSelect, which moves m_strPath to the new folder.
					TreeNode tn = m_tvFolders.SelectedNode.Nodes.Add(folderName);
					tn.ImageIndex = (int)ImageIndexs.CLOSED_FOLDER;
					tn.SelectedImageIndex = (int)ImageIndexs.OPEN_FOLDER;
					m_tvFolders.SelectedNode = tn;
				}
				catch
				{
					string ErrorCreatingFolder = SOLBENIAPlugIn.RM.GetString("ErrorCreatingFolder");
					string CreateFolder = SOLBENIAPlugIn.RM.GetString("CreateFolder");

					MessageBox.Show(
						ErrorCreatingFolder,
						CreateFolder,
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation,
						MessageBoxDefaultButton.Button1);
				}
			}
		}

        protected virtual void m_btnOK_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        protected virtual void m_btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

		private void Form_BrowseFolder_Load(object sender, System.EventArgs e)
		{
			// "C:\Tools\" becomes "C:\Tools" before the tree is searched.
			if (m_strPath.Length > 0)
			{
				if (m_strPath.EndsWith(PATH_SEPERATOR))
				{
					m_strPath = m_strPath.Remove(m_strPath.Length - 1, 1);
				}
				SelectedPath = m_strPath;
			}
		}

		/// <summary>
		/// A segment containing ':' must match the root's drive name, otherwise that root is skipped.
		/// The first root where any segment matches wins, and the deepest matched node is selected. Names are compared
		/// ordinally, so matching is case-sensitive.
		/// </summary>
		private string SelectedPath
		{
			set
			{
				if (System.IO.Directory.Exists(value))
				{
					m_strPath = value;
					string [] pathParts = value.Split(PATH_SEPERATOR.ToCharArray());
					foreach (TreeNode tn in m_tvFolders.Nodes)
					{
						TreeNode fn = tn;
						bool fFound = false;
						foreach (string name in pathParts)
						{
							if (String.IsNullOrEmpty(name))
								continue;
							if (name.IndexOf(DRIVE_INDICATION_STRING) >= 0)
							{
								if (!string.Equals(tn.Text.TrimEnd(PATH_SEPERATOR.ToCharArray()), name, StringComparison.OrdinalIgnoreCase))
									break;
								continue;
							}

							// Rereads fn's subfolders from disk, replacing any children already
							// loaded. A segment that matches no child leaves fn where it was, and
							// the next segment is searched under the same node.
							AddFolders(fn);
							foreach (TreeNode subNode in fn.Nodes)
							{
								if (subNode.Text.Equals(name, StringComparison.Ordinal))
								{
									fn = subNode;
									fFound = true;
									break;
								}
							}
						}
						if (fFound)
						{
							// Fires AfterSelect, which sets m_strPath from the node.
							m_tvFolders.SelectedNode = fn;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The node's full path. A root that is the separator itself ("/" on Linux) gives a
		/// doubled separator at the start, which is taken for a network path: one is dropped.
		/// </summary>
		private string NodePath(TreeNode tn)
		{
			string path = tn.FullPath;
			if (path.StartsWith(PATH_SEPERATOR + PATH_SEPERATOR))
				path = path.Substring(PATH_SEPERATOR.Length);
			return path;
		}

		private void AddRoot()
		{
			m_tvFolders.BeginUpdate();
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				// The node text is the drive name as DriveInfo gives it, e.g. "C:\"; FullPath of
				// deeper nodes starts from it.
				TreeNode tn = m_tvFolders.Nodes.Add(drive.Name);
				tn.ImageIndex = (int)ImageIndexs.DEVICE;
				tn.SelectedImageIndex = (int)ImageIndexs.DEVICE;
			}
			m_tvFolders.EndUpdate();
		}

		private void AddFolders(TreeNode tn)
		{
			m_tvFolders.BeginUpdate();
			string path;

			// An empty FullPath is read as the root directory.
			if (string.IsNullOrEmpty(tn.FullPath))
          {
              path = PATH_SEPERATOR;
          }
          else
          {
              path = NodePath(tn);
          }

			tn.Nodes.Clear();
			try
			{
				foreach (string tSubDir in System.IO.Directory.GetDirectories(path))
				{
					try
					{
						TreeNode newNode = new TreeNode();
						// Keeps only the text after the last separator: "C:\Tools\Bin" gives
						// "Bin".
						newNode.Text = tSubDir.Substring(tSubDir.LastIndexOf(PATH_SEPERATOR) + 1, tSubDir.Length - tSubDir.LastIndexOf(PATH_SEPERATOR) - 1);
						DirectoryInfo d = new DirectoryInfo(tSubDir);
						
						// Folders with the Temporary attribute get the removable icon in both
						// states.
						if ((d.Attributes & System.IO.FileAttributes.Temporary) == System.IO.FileAttributes.Temporary)
						{
							newNode.ImageIndex = (int)ImageIndexs.REMOVABLE;
							newNode.SelectedImageIndex = (int)ImageIndexs.REMOVABLE;
						}
						else
						{
							newNode.ImageIndex = (int)ImageIndexs.CLOSED_FOLDER;
							newNode.SelectedImageIndex = (int)ImageIndexs.OPEN_FOLDER;
						}
						tn.Nodes.Add(newNode);
					}
					catch(Exception)
					{
					}
				}
			}
			catch (Exception)
			{
			}
			m_tvFolders.EndUpdate();
		}

		public void Reset()
		{
			m_strPath = string.Empty;
			m_tvFolders.Nodes.Clear();
			this.AddRoot();
			// With a single root, such as "/" on Linux, its folders are loaded and shown straight
			// away.
			if (m_tvFolders.Nodes.Count == 1)
			{
				AddFolders(m_tvFolders.Nodes[0]);
				m_tvFolders.Nodes[0].Expand();
			}
		}

		private void m_tvFolders_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (!String.IsNullOrEmpty(m_tvFolders.SelectedNode.FullPath))
			{
				m_strPath = NodePath(m_tvFolders.SelectedNode);
			}
			// Children load only when the node has none, so a folder with no subfolders is read
			// again each time it is selected.
			if (m_tvFolders.SelectedNode.Nodes.Count == 0)
			{
				AddFolders (m_tvFolders.SelectedNode);
				m_tvFolders.SelectedNode.Expand();
			}
		}
		
		/// <summary>
		/// Starting folder on the way in, chosen folder on the way out. It is not checked for
		/// existence here.
		/// </summary>
		public string PathSpec
		{
			get { return m_strPath; }
			set { m_strPath = value; }
		}


		#region Disposal Stuff

		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_BrowseFolder));
            this.ilFolderIcons = new System.Windows.Forms.ImageList();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.m_tvFolders = new System.Windows.Forms.TreeView();
            this.m_btnNewFolder = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ilFolderIcons
            // 
            this.ilFolderIcons.Images.Clear();
            this.ilFolderIcons.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource"))));
            this.ilFolderIcons.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource1"))));
            this.ilFolderIcons.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource2"))));
            this.ilFolderIcons.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource3"))));
            // 
            // m_tvFolders
            // 
            resources.ApplyResources(this.m_tvFolders, "m_tvFolders");
            this.m_tvFolders.ImageList = this.ilFolderIcons;
            this.m_tvFolders.Name = "m_tvFolders";
            this.m_tvFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_tvFolders_AfterSelect);
            // 
            // m_btnNewFolder
            // 
            resources.ApplyResources(this.m_btnNewFolder, "m_btnNewFolder");
            this.m_btnNewFolder.Name = "m_btnNewFolder";
            this.m_btnNewFolder.Click += new System.EventHandler(this.m_btnNewFolder_Click);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // Form_BrowseFolder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnNewFolder);
            this.Controls.Add(this.m_tvFolders);
            this.Menu = this.mainMenu1;
            this.Name = "Form_BrowseFolder";
            this.Load += new System.EventHandler(this.Form_BrowseFolder_Load);
            this.ResumeLayout(false);

		}

        #endregion
    }
}
