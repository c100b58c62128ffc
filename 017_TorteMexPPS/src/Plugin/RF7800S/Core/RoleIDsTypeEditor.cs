using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// This class provides a way for the role ID data section to have a property 
    /// grid item with a Windows style with ellipses control associated with it.
    /// </summary>
    public class RoleIDsTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Indicates what state this UITypeEditor needs to be in in order to use this UI editor.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <returns>UITypeEditorEditStyle</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The value is edited in a modal dialog opened from the ellipsis button.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Event handler for the grid's item's UI editor.  Shows a RoleIDConfigDialog.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <param name="provider">IServiceProvider</param>
        /// <param name="value">object</param>
        /// <returns>object</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if ((context != null) && (provider != null) && (value is RoleIDList))
            {
                IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (editorService != null)
                {
                    RoleIDList roleIDData = value as RoleIDList;

                    if (roleIDData != null)
                    {
                        RoleIDConfigDialog roleIDConfigDlg = new RoleIDConfigDialog(roleIDData);

                        // On OK, the dialog's list replaces the property value.
                        if (editorService.ShowDialog(roleIDConfigDlg) == DialogResult.OK)
                        {
                            return roleIDConfigDlg.RoleIDs; 
                        }
                        else
                        {
                            // On cancel, the names the dialog reserved are released first, and
                            // then the names of the unchanged list are reserved again. This order
                            // matters: doing it the other way round would release names the
                            // untouched list still uses.
                            foreach (RoleIDSetting setting in roleIDConfigDlg.RoleIDs.RoleIDs)
                            {
                                RoleIDsInUseData.RemoveRoleID(setting.Name);
                            }

                            foreach (RoleIDSetting setting in roleIDData.RoleIDs)
                            {
                                RoleIDsInUseData.AddRoleID(setting.Name);
                            }
                        }   
                    }
                }
            }

            // Any path other than OK returns the original value.
            return base.EditValue(context, provider, value);
        }
   }
}
