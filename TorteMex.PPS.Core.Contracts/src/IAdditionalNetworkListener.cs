using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the means to listen for events on an address manager
    /// </summary>
    public interface IAdditionalNetworkListener
    {
        /// <summary>
        /// Processes an AdditionalNetworkAdded event
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="path">The path to Root object (object that changed the network) is an IANW2Station or IANW2Waveform</param>
        /// <param name="additionalNetwork">The additional network added</param>
        void HandleAdditionalNetworkAddedEvent(object sender, System.Collections.Generic.IList<IANW2Object> path, IAdditionalNetwork additionalNetwork);

        /// <summary>
        /// Processes an AdditionalNetworkRemoved event
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="path">The path to Root object (object that changed the network) is an IANW2Station or IANW2Waveform</param>
        /// <param name="additionalNetwork">The additional network removed</param>
        void HandleAdditionalNetworkRemovedEvent(object sender, System.Collections.Generic.IList<IANW2Object> path, IAdditionalNetwork additionalNetwork);
    }
}
