/*
 * Lets the user pick a georeferenced JPEG image and then loads maps from it. AddFilesToListBox
 * fills the inherited list view with folders and with those .jpg files that have both a .prj and a
 * .jgw file of the same name beside them, preselecting the one that equals the current file. When
 * OK is clicked, the chosen file goes to MapHandler.EnumerateMaps. Success closes the dialog with
 * OK; failure keeps it open and shows the handler's errors.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.ComponentModel;

namespace GarleNex
{
    public class GeoImageFileBrowserDialog : FileBrowserDialog
    {
        private System.ComponentModel.IContainer components;

        public GeoImageFileBrowserDialog()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Operation label inserted into the failure message shown by m_bOk_Click; empty when the
        /// parameterless constructor is used.
        /// </summary>
        private string m_operation = string.Empty;
        public GeoImageFileBrowserDialog(string file, string operation)
        {
            m_operation = operation;

            SelectedFile = file;
            InitializeComponent();
        }

        public override void AddFilesToListBox(System.IO.FileSystemInfo[] items)
        {
            ListViewItem selected = null;

            foreach (FileSystemInfo pFileInfo in items)
            {
                ListViewItem lvItem = new ListViewItem(pFileInfo.Name);

                DirectoryInfo pDir = pFileInfo as DirectoryInfo;
                if (pDir != null)
                {
                    // Folders get image index 8 and are listed whatever their name.
                    lvItem.ImageIndex = 8;
                    m_lvBrowser.Items.Add(lvItem);
                }
                else if (pFileInfo.Extension.Equals(".jpg", StringComparison.Ordinal))
                {
                    // Only reached for a lower-case .jpg extension, since the test above is
                    // ordinal; a .JPG file is not listed.
                    string file = pFileInfo.FullName;
                    string filenameNoExt = Path.GetFileNameWithoutExtension(file);
                    string path = Path.GetDirectoryName(file);
                    // Builds the path without its extension, so the check below needs both sidecar
                    // files. For example C:\maps\area.jpg gives C:\maps\area, which needs
                    // C:\maps\area.prj and C:\maps\area.jgw; an image missing either is left out.
                    string filepart = path + Path.DirectorySeparatorChar + filenameNoExt;
                    if (System.IO.File.Exists(filepart + ".prj") && System.IO.File.Exists(filepart + ".jgw"))
                    {
                        ListViewItem lvItemNew = m_lvBrowser.Items.Add(lvItem);
                        // An ordinal full-path match marks the item to preselect; the selection
                        // itself is applied after the loop.
                        if (!string.IsNullOrEmpty(m_sCurrentFile) && m_sCurrentFile.Equals(file,StringComparison.Ordinal))
                        {
                            selected = lvItemNew;
                        }
                    }
                }
            }
            if (selected != null)
            {
                selected.Selected = true;
            }
        }

        protected override void m_bOk_Click(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // The wait cursor covers only the map load and is reset before either outcome is
            // shown.
            bool loadOK = MapHandler.EnumerateMaps(this.SelectedFile);
            Cursor.Current = Cursors.Default;
            if (loadOK)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                // On failure the dialog stays open with focus back on the list, so another file
                // can be chosen.
                m_lvBrowser.Focus();
                string text = string.Format(SOLBENIAPlugIn.RM.GetString("MapLoadOperationFailed"), m_operation);
                MapLoadErrorsDialog dialog = new MapLoadErrorsDialog(text, MapHandler.Errors, MessageBoxButtons.OK);
                // The error dialog takes this dialog's size.
                dialog.Width = this.Width;
                dialog.Height = this.Height;

                dialog.ShowDialog();
            }

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeoImageFileBrowserDialog));
            this.SuspendLayout();
            // 
            // GeoImageFileBrowserDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Name = "GeoImageFileBrowserDialog";
            this.ResumeLayout(false);

        }
        #endregion 


    }
}
