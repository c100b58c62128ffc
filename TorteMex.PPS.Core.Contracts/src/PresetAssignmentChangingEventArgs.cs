using System;

namespace TorteMex.PPS.Core.Contracts
{
    public class PresetAssignmentChangingEventArgs : EventArgs
    {
    }
}
