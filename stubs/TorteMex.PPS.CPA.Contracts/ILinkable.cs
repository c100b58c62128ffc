// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface ILinkable
    {
        void AddLink(ILink link);
        void RemoveLink(ILink link);
        bool IsLinkable(object target, Type linkType, ITopology topology, INetwork network);
        IEnumerable<Type> GetSupportedLinkTypes();
    }
}
