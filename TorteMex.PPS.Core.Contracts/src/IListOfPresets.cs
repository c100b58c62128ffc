using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Interface to extend the station interface so station can have a list of presets
    //
    public interface IListOfPresets
    {
        // ====== Presents Assignment related methods ======
        IEnumerable<IPreset> Presets { get; }

        // Return available preset number
        int MaximumPresetNumber { get; }

        /// <summary>
        /// Together with MaximumPresetNumber this gives the valid range of preset numbers, with
        /// both ends included.
        /// </summary>
        int MinimumPresetNumber { get; }

        // Event for Preset
        event PresetAssignmentChangedEH PresetAssignmentChanged;
        /// <summary>
        /// Raised before an assignment changes, while Changed is raised after it.
        /// </summary>
        event PresetAssignmentChangingEH PresetAssignmentChanging;

        // Return the preset availabe to assign a new preset
        int GetFirstAvailablePresetNumber();

        // Return the assigend number in the preset tab for this preset
        int GetPresetAssignment(IPreset preset);

        // Return the station to which this station tab station list belongs to
        IPresetListStation ParentPresetListStation { get; }

        // ====== End of Presents Assignment related methods ======

        // ====== Presents Assignment related methods ======
        void SetPresetAssignment(IPreset preset, int presetNumber);

        /// <summary>
        /// Returns false when the preset is not added.
        /// </summary>
        bool AddPreset(IPreset p);

        /// <summary>
        /// Returns false when the preset is not removed.
        /// </summary>
        bool RemovePreset(IPreset p);

        /// <summary>
        /// Looks up a preset by its assigned number within the minimum to maximum range.
        /// </summary>
        IPreset GetPreset(int presetNumber);

        // ====== End of Presents Assignment related methods ======
    }
}
