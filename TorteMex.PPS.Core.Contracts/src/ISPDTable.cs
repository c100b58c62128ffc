/*
 * Declares two SPD table contracts, one over HAIPE station features and one over IPSec ones. Each
 * adds the same two lookup overloads to IAbstractTableV2, and the two differ only in their entry
 * and feature types.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISPDTableV2 : IAbstractTableV2<ISPDEntryV2, IHAIPEStationFeature>
    {
        /// <summary>
        /// The six-argument form matches on two addresses, an integer, a multicast address, another
        /// address and a second integer. The three-argument form matches on two addresses and a
        /// protocol.
        /// </summary>
        ISPDEntryV2 Get(IIPAddress iPAddress, IIPAddress iPAddress_2, int p, IIPAddress multicastAddress, IIPAddress iPAddress_5, int p_6);
        ISPDEntryV2 Get(IIPAddress iIPAddress, IIPAddress iIPAddress_2, int protocol);
    }

    public interface ISPDTableV2IPSec : IAbstractTableV2<ISPDEntryV2IPSec, IIPSecWAdvancedStationFeature>
    {
        ISPDEntryV2IPSec Get(IIPAddress iPAddress, IIPAddress iPAddress_2, int p, IIPAddress multicastAddress, IIPAddress iPAddress_5, int p_6);
        ISPDEntryV2IPSec Get(IIPAddress iIPAddress, IIPAddress iIPAddress_2, int protocol);
    }

}
