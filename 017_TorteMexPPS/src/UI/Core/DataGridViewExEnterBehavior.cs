namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Specifies the different types of row behavior of a DataGridViewEx control.
    /// </summary>
    public enum DataGridViewExEnterBehavior
    {
        /// <summary>
        /// Normal
        /// </summary>
        Normal,
        /// <summary>
        /// Right
        /// </summary>
        Right,
        /// <summary>
        /// Right and Next row
        /// </summary>
        RightAndNextRow,
        /// <summary>
        /// Commit Value
        /// </summary>
        CommitValue,
        // the name the firmware download tool's (019) designer uses
        NextRowFirstCell = RightAndNextRow
    }
}
