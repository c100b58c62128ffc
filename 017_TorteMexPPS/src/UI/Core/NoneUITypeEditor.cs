using System.ComponentModel;
using System.Drawing.Design;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// An extension of the <see cref="UITypeEditor"/> class.
    /// This type editor provides no editing capabilities.
    /// </summary>
    public class NoneUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Gets the edit style of the object.
        /// </summary>
        /// <param name="context">A <see cref="ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
        /// <returns>A <see cref="UITypeEditorEditStyle"/> value that indicates the style of editor used by this method.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Returning None means the property grid shows no drop-down or ellipsis button for a
            // property that uses this editor, so the value cannot be picked through an editor
            // dialog.
            return UITypeEditorEditStyle.None;
        }
    }
}
