namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of tab behavior for a DataGridViewEx control.
    /// </summary>
    public enum DataGridViewExTabBehavior
    {
        /// <summary>
        /// Standard windows 
        /// </summary>
        UseStandardTabProperty,
        /// <summary>
        /// TAB/Enter key moves to the next cell
        /// </summary>
        NextCellWhenEditing,
        // the name the firmware download tool's (019) designer uses
        NextCellOrFirstCellNextRow = NextCellWhenEditing
    }
}
