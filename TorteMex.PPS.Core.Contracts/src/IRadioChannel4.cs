using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Adds changes to features and networks, and service resolution. Adding or removing a
    /// containing network should match the ContainingNetwork events declared on IRadioChannel.
    /// </summary>
    public interface IRadioChannel4 : IRadioChannel3
    {
        /// <summary>
        /// Associates a feature with a radio channel.
        /// </summary>
        /// <param name="feature">The feature to add.</param>
        void AddFeature(IPlugin feature);

        /// <summary>
        /// Removes a feature from the radio channel.
        /// </summary>
        /// <param name="feature">The feature to remove.</param>
        /// <returns>Boolean value specifying whether an item was removed or not.</returns>
        bool RemoveFeature(IPlugin feature);

        /// <summary>
        /// Allows the channel to be dissociated from a network
        /// </summary>
        /// <param name="network">Network to dissociate the channel from</param>
        void RemoveContainingNetwork(INetwork network);

        /// <summary>
        /// Allows the channel to be associated with a network
        /// </summary>
        /// <param name="network">Network to associate the channel to</param>
        void AddContainingNetwork(INetwork network);

        /// <summary>
        /// Gets or sets the platform service resolver of this radio channel.
        /// </summary>
        IPlatformServiceResolver PlatformServices { get; set; }
    }
}
