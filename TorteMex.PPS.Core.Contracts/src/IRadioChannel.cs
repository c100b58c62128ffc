using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.CPA;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for a radio channel
    /// </summary>
    public interface IRadioChannel : IConfiguration5
    {
        /// <summary>
        /// Event for when channel has been added to a network.  Not firing on deserialization.  Channels will still
        /// need to initialize through deserailization to carry over this configuration data.
        /// </summary>
        event ContainingNetworkAddedEventHandler ContainingNetworkAdded;

        /// <summary>
        /// Event for when channel has been removed from a network.  This event fires on deserialization if the channel
        /// was disassociated and serialized.
        /// </summary>
        event ContainingNetworkRemovedEventHandler ContainingNetworkRemoved;

        /// <summary>
        /// Gets the channelID associated with this radio channel.
        /// </summary>
        int ChannelID
        {
            // Read-only; the channel ID is set by the implementation.
            get;
        }

        /// <summary>
        /// Gets the extended station
        /// </summary>
        IStation ExtendedStation
        {
            // The station that this channel extends.
            get;
        }

        /// <summary>
        /// Returns an enuemrable list of all containing networks
        /// </summary>
        IEnumerable<INetwork> ContainingNetworks
        {
            // A channel can belong to more than one network. Changes are announced by the
            // ContainingNetworkAdded and ContainingNetworkRemoved events.
            get;
        }

        /// <summary>
        /// Returns an enumerable list of all features that relate to now PPS abstractions.
        /// </summary>
        IEnumerable<IPlugin> Features
        {
            // The set of features changes through AddFeature and RemoveFeature on IRadioChannel4.
            get;
        }
    }
}
