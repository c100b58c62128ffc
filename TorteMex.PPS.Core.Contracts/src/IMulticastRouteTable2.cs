namespace TorteMex.PPS.Core.Contracts
{
    public interface IMulticastRouteTable2<T> : IMulticastRouteTable<T> where T : IMulticastRoute
    {
        //
        // Event used to notify waveform(s) that a multicast address was added to the network
        //
        event MulticastAddressHandler MulticastAddressAdd;
        /// <summary>
        /// Raised when an address is removed, so waveforms can drop their copy of it.
        /// </summary>
        event MulticastAddressHandler MulticastAddressRemove;
        /// <summary>
        /// Raised when an address changes value, as opposed to being added or removed.
        /// </summary>
        event MulticastAddressChangedHandler MulticastAddressUpdate;
    }
}
