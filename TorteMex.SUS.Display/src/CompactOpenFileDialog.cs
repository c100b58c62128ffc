/*
 * Wraps a standard open-file dialog so that callers pass bare extensions and read the chosen path
 * back afterwards. ShowDialog builds the filter from the list, shows the dialog, and copies the
 * path into FileName only on OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Open-file dialog that offers only the file extensions in FileExtensionFilterList (for
    /// example ".exe"); an empty list offers every file.
    /// </summary>
    public class CompactOpenFileDialog
    {
        private List<string> fileExtensionFilterList = new List<string>();
        private string fileName = string.Empty;

        public List<string> FileExtensionFilterList
        {
            get { return this.fileExtensionFilterList; }
            set { this.fileExtensionFilterList = value; }
        }

        public string FileName
        {
            get { return this.fileName; }
        }

        public DialogResult ShowDialog()
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                List<string> patterns = new List<string>();
                foreach (string extension in this.fileExtensionFilterList)
                {
                    // An extension such as ".exe" becomes "*.exe", and {".exe", ".bat"} joins to
                    // "*.exe;*.bat".
                    patterns.Add("*" + extension);
                }
                string filter = patterns.Count > 0 ? string.Join(";", patterns.ToArray()) : "*.*";
                // The filter needs a "text|pattern" pair, so the same pattern string serves as
                // both the text shown and the pattern applied.
                openFileDialog.Filter = filter + "|" + filter;

                DialogResult result = openFileDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // On cancel FileName keeps whatever it held before, which is the empty string
                    // on first use.
                    this.fileName = openFileDialog.FileName;
                }
                return result;
            }
        }
    }
}
