using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface defining a Retransmit Feature.
    /// </summary>
    public interface IRetransmitWaveformFeature : IAbstractWaveformFeature2
    {
        /// <summary>
        /// Gets a list of stations with a retransmit configuration.
        /// </summary>
        IStation[] Stations { get; }

        /// <summary>
        /// Gets a retrnasmit configuration given a station.
        /// </summary>
        /// <param name="station">Station to return retrnasmit configuration.</param>
        /// <returns>Reference to IStationRetransmitConfiguration</returns>
        IStationRetransmitConfiguration GetConfiguration(IStation station);
    }
}
