using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for retrieving data stored on a station that can be propagated throughout a mission plan through
    /// a Frequency Management Tool (FMT) compliant System.
    /// </summary>
    public interface IFrequencyPropagationTarget : IGeoreferenced2
    {
        /// <summary>
        /// The transmitter power of the station.
        /// </summary>
        int TxPower
        {
            // Read-only here; propagation reads it but does not set it.
            get;
        }
        
        /// <summary>
        /// The integer value of the antenna type associated with the station.
        /// </summary>
        int AntennaTypeAsInt
        {
            // Antenna type passed as a raw integer, so FMT systems need no enum type.
            get;
            set;
        }
    }
}
