using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for a SAD Table
    /// </summary>
    public interface ISADTableV2 : IAbstractTableV2<ISADEntryV2, IHAIPEStationFeature>
    {
        /// <summary>
        /// Gets an entry by multicast address, or null if no entry is found.
        /// </summary>
        /// <param name="multicastAddress">The multicast address to fetch the entry by.</param>
        /// <returns>The table entry or null if no entry exists at the specified multicast address</returns>
        ISADEntryV2 Get(IIPAddress multicastAddress, IIPAddress multicastAddress_2);
    }
}
