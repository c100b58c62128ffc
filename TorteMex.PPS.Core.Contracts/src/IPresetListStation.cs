/*
 * Combines station and preset-list access; the new PresetList hides the inherited one.
 */
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IPresetListStation : IStation, IPresetListConfiguration
    {
        new IListOfPresets PresetList { get; }
    }
}
