using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // An implementation of this interface exposes an additional relationship between two (or more) stations
    // Each member of a group has a member list of which all group members (except themselves) on it.
    // Terminology ("Leader" is a legacy term).
    //
    public  interface ILeaderMembership
    {
        /// <summary>
        /// Returns an array copy. A member never lists itself, by the group rule above.
        /// </summary>
        IStation[] LeaderStations { get;}                // Retrieves current list of leader stations

        /// <summary>
        /// Adding a station should keep the list free of this station itself.
        /// </summary>
        void AddStationToLeaderStations(IStation stationToBeAdded);   // Add or remove a station to/from the leader station list
        void RemoveStationFromLeaderStations(IStation stationToBeRemoved);
        /// <summary>
        /// Empties only this station's list. The other members' lists are not touched here.
        /// </summary>
        void ClearAllFromLeaderStations();                          // Clear out the leader station list
    }
}
