using System.Drawing.Design;
using System.ComponentModel;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// UI type editor to be used for read-only fields.
    /// </summary>
    public class NoneUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// No button or drop-down appears, so the grid offers no editor for the property.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }
    }

}
