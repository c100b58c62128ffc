/*
 * Two plain enumerations of behavior options, named for Enter and Tab, whose first members default
 * to zero.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    public enum DataGridViewExEnterBehavior
    {
        Normal,
        Right,
        RightAndNextRow,
        CommitValue
    }
    public enum DataGridViewExTabBehavior
    {
        UseStandardTabProperty,
        NextCellWhenEditing
    }

}
