using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// A drop-down list editor. Subclasses fill the ListBox, and a click closes the drop-down and
    /// returns the selected item.
    /// </summary>
    public abstract class ListUITypeEditor : UITypeEditor
    {
        private IWindowsFormsEditorService m_edSvc;
        

        public abstract void PopulateList(ITypeDescriptorContext context, ListBox listBox);

        /// <summary>
        /// Indicates whether the UITypeEditor provides a form-based (modeless) dialog, drop down dialog, or no UI dialog.
        /// Returns <see cref="UITypeEditorEditStyle">UITypeEditorEditStyle.DropDown</see> if this UITypeEditor 
        /// provides a drop-down dialog box.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext">ITypeDescriptorContext</see> that can be used to gain
        /// additional context information</param>
        /// <returns>Returns <see cref="UITypeEditorEditStyle">UITypeEditorEditStyle.DropDown</see>
        /// if the <see cref="UITypeEditor.EditValue">UITypeEditor.EditValue</see> method edits the value by 
        /// displaying a drop-down dialog box; otherwise, <see cref="UITypeEditorEditStyle">UITypeEditorEditStyle.None</see>.
        /// </returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

        /// <summary>
        /// Edits the specified object's value using the editor style indicated 
        /// by the <see cref="UITypeEditor.GetEditStyle">UITypeEditor.GetEditStyle</see> method.
        /// This method edits the value by displaying a drop-down dialog box.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext">ITypeDescriptorContext</see> that can be used to gain
        /// additional context information</param>
        /// <param name="provider">A service provider object through which editing services may be obtained</param>
        /// <param name="value">An instance of the value being edited</param>
        /// <returns>Returns the <see cref="Object">Object</see> of the new value</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Only int values are edited. Any other type is returned unchanged without showing a
            // list.
            if (value.GetType() != typeof(int))
            {
                return value;
            }

            m_edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (m_edSvc != null)
            {
                try
                {
                    ListBox lb = new ListBox();
                    lb.Click += new EventHandler(List_Click);

                    PopulateList(context, lb);

                    // If the value is not among the items, there is no selection, so null is
                    // returned.
                    lb.SelectedItem = value;
                    m_edSvc.DropDownControl(lb);
                    return lb.SelectedItem;
                }
                finally
                {
                    // The service is released so List_Click can only act while this drop-down is
                    // open.
                    m_edSvc = null;
                }
            }
            return value;
        }

		protected void List_Click(object sender, EventArgs args)
		{
			m_edSvc.CloseDropDown();
		}
    }    
    
}
