// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IEthernetLink : ILink
    {
    }
}
