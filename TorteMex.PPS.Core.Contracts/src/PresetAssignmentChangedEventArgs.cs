using System;

namespace TorteMex.PPS.Core.Contracts
{
    public class PresetAssignmentChangedEventArgs : EventArgs
    {
    }
}
