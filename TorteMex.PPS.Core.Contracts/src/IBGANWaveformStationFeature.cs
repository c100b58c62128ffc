using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the necessary methods needed by BGANWaveformStationFeatures to do IP review
    /// </summary>
    public interface IBGANWaveformStationFeature
    {
        /// <summary>
        /// Fired when TermLocSource property is changed
        /// </summary>
        event EventHandler TermLocChanged;

        /// <summary>
        /// Gets or sets the Expected Satellite IP.
        /// </summary>
        IIPAddress ExpectedSatelliteIP { get; set; }

        /// <summary>
        /// Gets or sets whether or not the station term loc source is custom.
        /// </summary>
        bool TermLocSourceIsCustom { get; set; }

        /// <summary>
        /// Gets or sets whether the interface should dynamically configure IP addressing
        /// using DHCP or use statically configured addresses.
        /// </summary>
        bool DynamicAddressing { get; set; }
    }
}
