using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface describes an object that handles management of protocol address assignment and reservation
    /// among CWR components.  This object is automatically created in a CWR plan and when components need to 
    /// retrieve an address from this pool, they will do so through the provided interface for this object.
    /// </summary>
    public interface IProtocolAddressDataManager : ICommunicationPlanData2
    {
        /// <summary>
        /// Sets the protocol address to use for a particular consumer.
        /// </summary>
        /// <param name="consumer">The protocol address consumer to set the address for.</param>
        /// <param name="protocol">The protocol address to set for this consumer.</param>
        void SetProtocol(IProtocolAddressConsumer consumer, int protocol);

        /// <summary>
        /// Gets the protocol address associated with the given key or -1 if no key is found.
        /// </summary>
        /// <param name="consumer">Protocol address consumer to get address for</param>
        /// <returns>Protocol address associated with given consumers guid or -1 if it is not
        /// registered in this data manager.</returns>
        int GetProtocol(IProtocolAddressConsumer consumer);

        /// <summary>
        /// Removes a consumer from the list of consumers using the protocol address pool.  This would
        /// typically be used if the component using a protocol address was destroyed or otherwise no
        /// longer required to retain a protocol address.
        /// </summary>
        /// <param name="consumer">The component to remove from the list of protocol address consumers</param>
        /// <returns>True if consumer was on the list and is now removed.  False otherwise.</returns>
        bool RemoveConsumer(IProtocolAddressConsumer consumer);

        /// <summary>
        /// Adds a network that requires an address to consume the next available address in the protocol
        /// address pool.  It is important to note that this method only works when protocol addresses are not
        /// user managed.
        /// </summary>
        /// <param name="network">The network consumer that requires an address</param>
        void AddNetwork(IProtocolAddressConsumer network);

        /// <summary>
        /// Removes a given network from the list of networks requiring addresses.  It is important to note
        /// that this method only works when protocol addresses are not user managed.  Any address consumed by
        /// the RemoveNetwork function should also be released.
        /// </summary>
        /// <param name="network">The network consumer to remove from the protocal address register</param>
        void RemoveNetwork(IProtocolAddressConsumer network);

        /// <summary>
        /// Clears any existing networks from the protocol address manager and adds the networks specified in the argument
        /// to the list of networks.  This function is useful to use when changing the number of networks from multiple
        /// places.  It is important to note that this method only works when protocol addresses are not
        /// user managed.
        /// </summary>
        /// <param name="nets">The enumerable list of networks to replace the existing networks with</param>
        void SetEnumerableNetworks(IEnumerable<IProtocolAddressConsumer> nets);

        /// <summary>
        /// Adds a reservation for a specified station
        /// </summary>
        /// <param name="station">The station to reserve a protocol for</param>
        /// <param name="protocol">The protocol address to reserve.</param>
        void AddReservation(IStation station, int protocol);

        /// <summary>
        /// Updates a previously registered station.
        /// </summary>
        /// <param name="station">The station registered with the protocol address manager.</param>
        /// <param name="protocol">The protocol address to reserve.</param>
        void UpdateReservation(IStation station, int protocol);

        /// <summary>
        /// Removes a previously registered station.  That stations address will be automatically
        /// released.
        /// </summary>
        /// <param name="station">The station to remove.</param>
        void RemoveReservation(IStation station);

        /// <summary>
        /// Gets or sets a value indicating if this protocol address manager is user managed.
        /// A value of false indicates that automatic address management is enabled.
        /// </summary>
        bool UserManaged { get; set; }

        /// <summary>
        /// Gets an enumerable list of the address data contained within this data manager.
        /// </summary>
        IEnumerable<KeyValuePair<IProtocolAddressConsumer, int>> EnumerableAddressData { get; }

        /// <summary>
        /// Gets an enumerable list of the networks contained within this data manager.
        /// </summary>
        IEnumerable<IProtocolAddressConsumer> EnumerableNetworks { get; }

        /// <summary>
        /// Gets an enumerable list of the address reservations contained within this data manager.
        /// </summary>
        IEnumerable<KeyValuePair<IStation, int>> EnumerableReservations { get; }
    }
}
