using TorteMex.PPS.CPA.Contracts;
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Contract describing a the basic SAPA global station feature
    /// </summary>
    public interface ISAPAGlobalStationFeature2
    {
        /// <summary>
        /// Gets a configuration object for the station.
        /// </summary>
        /// <param name="station">Station to get configuration for</param>
        /// <returns>Configuration object for station.</returns>
        ISAPAConfiguration InitializeConfigurationData(IStation station);
    }
}
