using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // The interface that should be implemented by ANW2 station only stations that want to
    // provide ANW2 presets functionality
    //
    public interface IListOfPresets2 : IListOfPresets
    {
        // Get presets that this station and specified network belongs to
        IEnumerable<IPreset> GetPresetsContainingNetwork(INetwork network);

		// Add the preset if the index number valid and argument is not null
		bool AddPreset(IANW2StationPreset preset);

        /// <summary>
        /// Lists the preset numbers that are still unassigned, in the range from minimum to
        /// maximum.
        /// </summary>
        List<int> GetAvailablePresetNumbers();

        /// <summary>
        /// The index is a preset number, not a position in the list.
        /// </summary>
        IANW2StationPreset GetANW2Preset(int index);

        /// <summary>
        /// Returns a single preset, while GetPresetsContainingNetwork returns every match.
        /// </summary>
        IANW2StationPreset GetPresetContainingNetwork(INetwork net);

        /// <summary>
        /// Pulls the presets from the ANW2 plug-in. ReloadANW2Presets refreshes the local copy.
        /// </summary>
        List<IANW2StationPreset> GetANW2PresetsFromANW2Plugin();

        /// <summary>
        /// Rebuilds the local ANW2 presets from the plug-in, so unsaved local changes may be
        /// replaced.
        /// </summary>
        void ReloadANW2Presets();

		// Remove the preset if the index number valid and argument is not null
		bool RemovePreset(IANW2StationPreset preset);
    }
}
