using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes methods and events to a collection of additional networks
    /// </summary>
    public interface IAdditionalNetworks : System.Collections.Generic.IList<TorteMex.PPS.Core.Contracts.IAdditionalNetwork>, System.Collections.Generic.ICollection<TorteMex.PPS.Core.Contracts.IAdditionalNetwork>, System.Collections.Generic.IEnumerable<TorteMex.PPS.Core.Contracts.IAdditionalNetwork>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Event that is fired when an additional network is added
        /// </summary>
        event AdditionalNetworkEventHandler AdditionalNetworkAddedEvent;

        /// <summary>
        /// Event that is fired when an additional network is removed
        /// </summary>
        event AdditionalNetworkEventHandler AdditionalNetworkRemovedEvent;

        /// <summary>
        /// Finds a additionalnetwork given a subnet and mask
        /// </summary>
        /// <param name="subnet">The subnet</param>
        /// <param name="mask">The mask</param>
        /// <returns>IAdditionalNetwork matching the subnet and mask or null</returns>
        IAdditionalNetwork Find(IIPAddress subnet, IIPAddress mask);

        /// <summary>
        /// Called when an additional network is removed to allow routing to handle the
        /// change
        /// </summary>
        /// <param name="n">The IAdditionalNetwork being removed</param>
        void OnNetworkRemove(IAdditionalNetwork n);

        /// <summary>
        /// Called when an additional network is added to allow routing to handle the
        /// change
        /// </summary>
        /// <param name="n">The IAdditionalNetwork being added</param>
        void OnNetworkAdd(IAdditionalNetwork n);
    }
}
