/*
 * Holds a station's address, peer address and subnet mask. IStationIPAddresses returns these
 * records keyed by station, as communication plan data.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStationIPData
    {
        IIPAddress StationIPAddress { get; set; }
        IIPAddress StationPeerIPAddress { get; set; }
        IIPAddress StationSubnetMask { get; set; }
    }

    public interface IStationIPAddresses : ICommunicationPlanData
    {
        Dictionary<IStation, IStationIPData> GetIPData();
    }
}
