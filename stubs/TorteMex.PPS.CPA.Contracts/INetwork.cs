// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface INetwork : IPlugin
    {
        string Name { get; }
        string Description { get; }
        IWaveform Preset { get; }
        IEnumerable<IStation> MemberStations { get; }
        event StationAddedEventHandler StationAdded;
        event StationRemovedEventHandler StationRemoved;
        event NetworkMembershipEventHandler MultipleStationAdded;
        event NetworkMembershipEventHandler MultipleStationRemoved;
        void Remove(IStation station);
    }
}
