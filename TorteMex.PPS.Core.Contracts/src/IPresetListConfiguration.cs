using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for anything that can return an IPresetList
    /// </summary>
    public interface IPresetListConfiguration
    {
        /// <summary>
        /// Gets the preset list
        /// </summary>
        IListOfPresets PresetList { get; }
    }
}
