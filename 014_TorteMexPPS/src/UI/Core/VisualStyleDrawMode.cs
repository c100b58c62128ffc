namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Auto follows whether XP visual styles are active; the other two members force one style
    /// whatever the system setting.
    /// </summary>
    public enum VisualStyleDrawMode
    {
        /// <summary>
        /// Select the drawing style corresponding to the XP mode status.
        /// </summary>
        Auto,
        /// <summary>
        /// Drawing in accordance with the XP standard.
        /// </summary>
        WinXP,
        /// <summary>
        /// Drawing in accordance with the 2000 standard.
        /// </summary>
        Win2000
    }
}
