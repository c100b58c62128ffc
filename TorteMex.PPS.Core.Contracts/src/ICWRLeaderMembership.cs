using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    /// <summary>
    /// This interface defines the methods that must be implemented to store leader membership for the CWR
    /// </summary>
    public interface ICWRLeaderMembership : ILeaderMembership {
        /// <summary>
        /// Each candidate station is paired with its potential leadership, which records its
        /// transmit operations type and whether it leads.
        /// </summary>
        IEnumerable<KeyValuePair<IStation, ICWRPotentialLeadership>> PotentialLeaderStations { get; }
        void AddPotentialStation(IStation station);
        /// <summary>
        /// Tells whether the given station is a leader.
        /// </summary>
        bool IsLeader(IStation station);
    }
}
