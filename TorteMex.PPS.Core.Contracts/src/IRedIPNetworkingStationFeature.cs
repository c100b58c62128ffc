using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface defining behavours of a red IP networking feature.
    /// </summary>
    public interface IRedIPNetworkingStationFeature : IAbstractStationFeature
    {
        /// <summary>
        /// Event notifying consumers that an additional network path has been added
        /// </summary>
        event AdditionalNetworkPathEventHandler AdditionalNetworkAddedEvent;

        /// <summary>
        /// Event notifying consumers that an additional network path has been removed
        /// </summary>
        event AdditionalNetworkPathEventHandler AdditionalNetworkRemovedEvent;

        /// <summary>
        /// Returns the RED Ethernet configuration.
        /// </summary>
        IEthernetConfiguration RedEthernet { get; }

        /// <summary>
        /// Returns the LAN waveform associated with this feature that is part of the 
        /// LAN network for the station associated this feature.
        /// </summary>
        /// <param name="station">The station containing the lan waveform on the BLACK network.</param>
        /// <returns>The LAN waveform or null if not found</returns>
        ILANWaveform GetLANWaveform(IStation station);

        /// <summary>
        /// Performs any processing needed to add or update an S2-&gt;Red-&gt;IP route. The path is
        /// the list of objects along the route, and s2redIP is the feature at the far end.
        /// DoEntryRemoval takes the same arguments to undo the route.
        /// </summary>
        void DoEntryUpdate(IRedIPNetworkingStationFeature s2redIP, IList<IANW2Object> path);

        /// <summary>
        /// Performs any processing necessary perform the removal of an S2->Red->IP route.
        /// </summary>
        /// <param name="s2redIP">The path to remove.</param>
        /// <param name="path">The path to remoe.</param>
        void DoEntryRemoval(IRedIPNetworkingStationFeature s2redIP, IList<IANW2Object> path);

        /// <summary>
        /// Called when a station has been added to a RED LAN
        /// </summary>
        /// <param name="redLANWaveform">the LAN waveform of the station on the RED lan</param>
        void OnStationAddedToRedLAN(ILANWaveform redLANWaveform);

        /// <summary>
        /// Called when a station has been removed from a RED LAN
        /// </summary>
        /// <param name="redLANWaveform">the LAN waveform of the station on the RED lan</param>
        void OnStationRemovedFromRedLAN(ILANWaveform redLANWaveform);

        /// <summary>
        /// Called when a station is removed from a network.
        /// </summary>
        /// <param name="station">The station that is being removed from the network</param>
        /// <param name="network">The network the station is being removed from.</param>
        void OnStationRemovedFromNet(IStation station, INetwork network);

        /// <summary>
        /// Handles the additional network added event for this feature.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="additionalNetwork">The additional network added.</param>
        void HandleAdditionalNetworkAddedEvent(object sender, IAdditionalNetwork additionalNetwork);

        /// <summary>
        /// Handles the additional network removed event for this feature.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="additionalNetwork">The additional network removed.</param>
        void HandleAdditionalNetworkRemovedEvent(object sender, IAdditionalNetwork additionalNetwork);
    }
}
