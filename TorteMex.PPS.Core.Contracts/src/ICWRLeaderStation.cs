/*
 * Adds to a station one read-only flag telling whether it can be leader.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICWRLeaderStation : IStation {
        bool CanBeLeader { get; }
    }
}
