// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IDataManager
    {
        IEnumerable<IStation> PlanStations { get; }
        IEnumerable<INetwork> PlanNetworks { get; }
        IEnumerable<ITopology> PlanTopologies { get; }
        bool Contains(string key);
        void Add(string key, ICommunicationPlanData data);
        ICommunicationPlanData Find(string key);
        void Remove(string key);
    }
}
