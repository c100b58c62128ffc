using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface defining behaviors needed to access presets on a Radio Channel
    /// </summary>
    public interface IPresetList
    {
        /// <summary>
        /// Event that occurs when a call is made to
        /// <see cref="TorteMex.PPS.Core.Contracts.IPresetList.SetPresetAssignment"/>
        /// </summary>
        event PresetAssignmentChangingEventHandler PresetAssignmentChanging;

        /// <summary>
        /// Event that occurs after a call is made to
        /// <see cref="TorteMex.PPS.Core.Contracts.IPresetList.SetPresetAssignment"/>
        /// </summary>
        event PresetAssignmentChangedEventHandler PresetAssignmentChanged;

        /// <summary>
        /// Gets the containing networks.
        /// </summary>
        IEnumerable<INetwork> ContainingNetworks { get; }
        
        /// <summary>
        /// Property identifying the device specific minimum preset number.
        /// </summary>
        int MinimumPresetNumber { get; }

        /// <summary>
        /// Property identifying the device specific maximum preset number.
        /// </summary>
        int MaximumPresetNumber { get; }

        /// <summary>
        /// Gets the preset assignment for the specified station
        /// </summary>
        /// <param name="network">The network to get a preset for</param>
        /// <returns>Preset assigment the the specified station or zero if
        /// no preset assignment for the specified station is found.</returns>
        int GetPresetAssignment(INetwork network);

        /// <summary>
        /// Sets the preset assigment for the specified station.
        /// </summary>
        /// <param name="network">The network to set the preset on</param>
        /// <param name="presetNumber">The preset number to assign</param>
        void SetPresetAssignment(INetwork network, int presetNumber);

        /// <summary>
        /// Gets the first available preset number
        /// </summary>
        int GetFirstAvailablePresetNumber();
    }
}
