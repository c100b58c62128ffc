using System.Collections.Generic;


namespace TorteMex.PPS.Core.Contracts
{
/*
 * The IMulticastRouteTable is used as the multicast IP address table in the IP plugin.
 * In IP version ANW2, all different ANW2 IP multicast addresses have been put together in one table, 
 * in NW Setting each IP multicast address has its key chain assigned, because number of key chains is limited to 8 IDs (IDs, not DIDs).
 * We can link one IP multicast address to one of these 8 IDs (including others). Linking "others" means two things:
 * (1) First, the network connecting the ID is not related to any AN/ANW2 radio, say, it could be a TACSAT ID, 
 * then this network is not dependent on ANW2 (means ANW2 wouldn't send data to this network). 
 * From operation procedure view, IP Data AN network design (in Waveform Design function) takes this issue into account 
 * and upload the IP Data configuration without key chain assignment to ANW2 based on AN network, in NW Setting 
 * it doesn't consider the key chain assignment any more.
 * (2) This is very similar to the case above, but the network is related to ANW2, it could be an ANW2 SECONDARY network, 
 * also the network would not dependent on ANW2 data services, in this case, it would not appear in the key chain list to chose. 
 * We know that ANW2 supports multiple ID and multiple CI types for one radio, then in NW Setting based on one ID (or 8 IDs), 
 * it has numerous of WaveIDs, each WaveID has different IDL, and I/Q multiplications based on DID. 
 */
    //
    // Describes a multicast route table (used within the IP station only)
    // to avoid an additional generic.  A specific type (waveform tbd?) is not
    // used as a base since the IP station officially only supports ANW2 (the
    // IP station never supported type 1 routes).
    //
    //
    public interface IMulticastRouteTable<T> : IList<T> where T : IMulticastRoute
    {
        /// <summary>
        /// New entries come from this factory because T cannot be constructed through the
        /// interface.
        /// </summary>
        IMulticastRouteFactory<T> MulticastRouteFactory { get; }
    }
}
