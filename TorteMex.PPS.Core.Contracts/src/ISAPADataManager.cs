using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface describing a SAPA data manager implementation.
    /// </summary>
    public interface ISAPADataManager : ICommunicationPlanData2
    {
        /// <summary>
        /// Gets a SAPA configuration for a station
        /// </summary>
        /// <param name="station">Station to find configuration for.</param>
        /// <returns>Configuration object if found, null if not found</returns>
        ISAPAConfiguration GetConfiguration(IStation station);

        /// <summary>
        /// Updates a configuration object with the specified station key
        /// </summary>
        /// <param name="station">Station key to find configuration data for.</param>
        /// <param name="newConfig">Updated SAPA configuration object.</param>
        void UpdateConfiguration(IStation station, ISAPAConfiguration newConfig);

        /// <summary>
        /// Gets an enumerable list of SAPA station configuration pairs
        /// </summary>
        IEnumerable<KeyValuePair<IStation, ISAPAConfiguration>> StationSAPAConfigurationPairs { get; }

        /// <summary>
        /// Removes a station configuration pair
        /// </summary>
        /// <param name="station">The station</param>
        /// <returns>True if item is removed.</returns>
        bool RemoveStationConfigurationPair(IStation station);
    }
}
