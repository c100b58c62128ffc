// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface ITopology
    {
        string Name { get; }
        bool IsConnectivity { get; }
        IEnumerable<INetwork> Networks { get; }
        IEnumerable<IStation> Stations { get; }
    }
}
