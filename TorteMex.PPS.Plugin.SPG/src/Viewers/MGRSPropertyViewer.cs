namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    /// <summary>
    /// SPG viewer used to define what and how the given object is displayed inside the grid.
    /// </summary>
    public class MGRSPropertyViewer : StringPropertyViewer
    {
        #region Constructors
        /// <summary>
        /// SPG class constructs a viewer
        /// </summary>
        public MGRSPropertyViewer()
        { }
        #endregion
    }
}
