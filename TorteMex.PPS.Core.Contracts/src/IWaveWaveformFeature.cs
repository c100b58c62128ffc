using System.Xml.Serialization;
using System.Windows.Forms;




namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Waveform feature that exposes its stations and gives a configuration for each one.
    /// </summary>
    public interface IWaveWaveformFeature
        : IAbstractWaveformFeature2
    {
        /// <summary>
        /// Returns the stations associated with the waveform.
        /// </summary>
        /// <seealso cref="TorteMex.PPS.CPA.Contracts.IStation"/>
        TorteMex.PPS.CPA.Contracts.IStation[] Stations
        {
            // Read only, so stations are added and removed through other members rather than by
            // setting this array.
            get;
        }
        /// <summary>
        /// Returns the station configuration for a station (this was overloaded due to the wideband upgrade).
        /// </summary>
        /// <param name="station"> The station whose configuration to return.</param>
        /// <returns>The station configuration for the station.</returns>
        /// <seealso cref="TorteMex.PPS.Core.Contracts.IStationWaveConfiguration"/>
        IStationWaveConfiguration GetConfiguration(TorteMex.PPS.CPA.Contracts.IStation station);
    }
}
