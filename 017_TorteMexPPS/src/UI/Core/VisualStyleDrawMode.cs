namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of visual styles for a TextBoxEx control.
    /// </summary>
    public enum VisualStyleDrawMode
    {
        /// <summary>
        /// Automatic
        /// </summary>
        Auto,
        /// <summary>
        /// WinXP style
        /// </summary>
        WinXP,
        /// <summary>
        /// Win2000 style
        /// </summary>
        Win2000
    }
}
