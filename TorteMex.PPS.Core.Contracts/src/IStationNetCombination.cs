/*
 * Pairs a station with a network; both are read-only.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStationNetCombination
    {
        IStation Station { get; }
        INetwork Net { get; }        
    }
}
