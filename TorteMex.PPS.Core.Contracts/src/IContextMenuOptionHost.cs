/*
 * Lets toolstrip menu items be added, removed and checked for; removal and lookup return a bool.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IContextMenuOptionHost {
        void AddContextMenuOption(System.Windows.Forms.ToolStripMenuItem option);
        bool RemoveContextMenuOption(System.Windows.Forms.ToolStripMenuItem option);
        bool ContainsMenuOption(System.Windows.Forms.ToolStripMenuItem option);
    }
}
