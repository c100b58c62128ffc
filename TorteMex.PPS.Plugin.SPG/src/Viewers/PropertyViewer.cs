using TorteMex.PPS.Core.Contracts;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    /// <summary>
    /// Used wherever the Look function is called in SPG viewer classes
    /// </summary>
    public class PropertyViewer : PropertyLook, IPropertyViewer
    {

        #region Constructors
        /// <summary>
        /// SPG class constructs a viewer
        /// </summary>
        public PropertyViewer()
        { }
        #endregion
    }
}
