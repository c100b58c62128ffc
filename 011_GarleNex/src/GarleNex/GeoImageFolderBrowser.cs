/*
 * Lets the user choose a folder and, when OK is clicked, loads the maps found in it through
 * MapHandler.EnumerateMaps. A full success closes the form with OK. If the load fails but some
 * maps did load, an OK/Cancel error list asks the user whether to accept the partial result. If no
 * maps loaded, the errors are shown with OK only and the form stays open.
 */
using System;
using System.Windows.Forms;

namespace GarleNex
{
    public class GeoImageFolderBrowser : Form_BrowseFolder
    {

        private System.ComponentModel.IContainer components;

        public GeoImageFolderBrowser()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Label formatted into the incomplete-load and failed-load messages.
        /// </summary>
        private string m_operation = string.Empty;
        public GeoImageFolderBrowser(string operation)
        {
            m_operation = operation;
            InitializeComponent();
        }
        protected override void m_btnOK_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            string path = PathSpec;
            // EnumerateMaps always receives the folder with a trailing backslash, so D:\maps
            // becomes D:\maps\ while D:\maps\ is left as is.
            if (!path.EndsWith("\\"))
            {
                path = path + "\\";
            }

            bool loadOK = MapHandler.EnumerateMaps(path);
            Cursor.Current = Cursors.Default;
            if (!loadOK)
            {
                // Some maps loaded despite the errors. Choosing OK keeps the partial result and
                // closes the form; Cancel leaves the form open.
                if (MapHandler.LoadedMapCount > 0)
                {
                    string text = string.Format(SOLBENIAPlugIn.RM.GetString("MapLoadOperationIncomplete"), m_operation);
                    MapLoadErrorsDialog dialog = new MapLoadErrorsDialog(text, MapHandler.Errors, MessageBoxButtons.OKCancel);
                    dialog.Width = this.Width;
                    dialog.Height = this.Height;

                    DialogResult HandlerResult = dialog.ShowDialog();
                    loadOK = (DialogResult.OK == HandlerResult);

                }
                else
                {
                    string text = string.Format(SOLBENIAPlugIn.RM.GetString("MapLoadOperationFailed"), m_operation);
                    MapLoadErrorsDialog dialog = new MapLoadErrorsDialog(text, MapHandler.Errors, MessageBoxButtons.OK);
                    dialog.Width = this.Width;
                    dialog.Height = this.Height;

                    dialog.ShowDialog();
                    // Nothing loaded, so the form does not close on this path.
                    loadOK = false;
                }
            }

            if (loadOK)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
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
            this.components = new System.ComponentModel.Container();
        }
        #endregion 

    }
}
