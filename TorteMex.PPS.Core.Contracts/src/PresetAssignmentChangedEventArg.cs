using System;

namespace TorteMex.PPS.Core.Contracts
{
    public class PresetAssignmentChangedEventArg : EventArgs
    {
    }
}
