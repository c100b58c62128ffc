using System;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Raised by a role ID setting after its name has changed.
    /// </summary>
    public delegate void RoleIDNameChangedEventHandler(object sender, RoleIDNameChangedEventArgs e);

    /// <summary>
    /// The new and the old name of a renamed role ID.
    /// </summary>
    public class RoleIDNameChangedEventArgs : EventArgs
    {
        public RoleIDNameChangedEventArgs(string newName, string oldName)
        {
            NewName = newName;
            OldName = oldName;
        }

        public string NewName { get; private set; }

        public string OldName { get; private set; }
    }
}
