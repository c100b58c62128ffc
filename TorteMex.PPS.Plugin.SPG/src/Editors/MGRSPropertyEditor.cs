using VisualHint.SmartPropertyGrid;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
    /// <summary>
    /// MGRSPropertyEditor implementing of a StringPropertyEditor -- a property editor used for internal editing of the applicable property viwer, and the 
    /// associated data within each property.
    /// </summary>
    public class MGRSPropertyEditor : StringPropertyEditor
    {
        #region MGRS in-place control
        /// <summary>
        /// EditorName for matching this editor with the associated attribute.
        /// </summary>
        public new const string EditorName = "MGRSPropertyEditor";

        /// <summary>
        /// Initializes a new instance of the MGRSPropertyEditor class.
        /// </summary>
        /// <param name="propertyEditor">Controling property grid for this editor.</param>
        public MGRSPropertyEditor(PropertyGrid propertyEditor)
            : base(propertyEditor)
        {
        }
        #endregion
    }
}
