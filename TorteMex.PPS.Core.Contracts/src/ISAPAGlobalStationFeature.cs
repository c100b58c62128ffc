using System;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Contract describing a the basic SAPA global station feature
    /// </summary>
    [Obsolete("Use ISAPAGlobalStationFeature3", true)]
    public interface ISAPAGlobalStationFeature
    {
        /// <summary>
        /// Gets a configuration object for the station.  This method has been replaced by <see cref="ISAPAGlobalStationFeature2.InitializeConfigurationData(TorteMex.PPS.CPA.Contracts.IStation)" />
        /// </summary>
        /// <param name="station">Station to get configuration for</param>
        /// <returns>Configuration object for station.</returns>
        [Obsolete("Use ISAPAGlobalStationFeature2.InitializeConfigurationData")]
        ISAPAConfiguration GetConfig(IStation station);
    }
}
