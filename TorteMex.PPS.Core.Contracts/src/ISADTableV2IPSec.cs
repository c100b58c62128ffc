using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for a ipsec specific sad table.
    /// </summary>
    public interface ISADTableV2IPSec : IAbstractTableV2<ISADEntryV2IPSec, IIPSecWAdvancedStationFeature>
    {
        /// <summary>
        /// Gets an entry by multicast address, or null if no entry is found.
        /// </summary>
        /// <param name="multicastAddress">The multicast address to fetch the entry by.</param>
        /// <returns>The table entry or null if no entry exists at the specified multicast address</returns>
        ISADEntryV2IPSec Get(IIPAddress multicastAddress, IIPAddress multicastAddress_2);
    }
}
