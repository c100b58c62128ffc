using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IInterface for RF 7800 W Wireless feature configuration options
    /// </summary>
    public interface IRF7800WWirelessConfiguration
    {
        /// <summary>
        /// Gets or sets the current antenna mode.
        /// </summary>
        int RFModeAsInt { get; set; }

        /// <summary>
        /// Returns all supported antenna modes for the selected radio
        /// </summary>
        int[] RFModeOptionsAsInt { get; }

        /// <summary>
        /// Gets the antenna configuration.
        /// </summary>
        IAntennasConfiguration AntennasConfiguration { get; }
    }
}
