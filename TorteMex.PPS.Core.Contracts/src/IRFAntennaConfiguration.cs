using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Configuration interface for managing a two antenna configuration.
    /// </summary>
    public interface IRFAntennaConfiguration
    {
        /// <summary>
        /// Gets or sets the antenna type of an antenna.
        /// </summary>
        int AntennaTypeAsInt { get; set; }

        /// <summary>
        /// Gets or sets the configured height for an antenna.
        /// </summary>
        int AntennaHeight { get; set; }
    }
}
