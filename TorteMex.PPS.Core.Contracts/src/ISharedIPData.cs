/*
 * Holds per-station IP data in a settable dictionary keyed by station.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISharedIPData
    {
        Dictionary<IStation, IStationIPData> IPData { get; set; }
    }
}
