/*
 * Declares validation settings for an IP address: per-octet enable flags, each paired with integer
 * minimum and maximum bounds.
 */
namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIPAddressPropertyValidator contract.
    /// </summary>
    public interface IIPAddressPropertyValidator
    {
        // Octet 1
        bool Octet1Enabled { get; set; }
        /// <summary>
        /// The bounds are plain ints with independent setters, so the contract itself imposes no
        /// 0–255 range and no min-before-max order.
        /// </summary>
        int Octet1Min { get; set; }
        int Octet1Max { get; set; }


        // Octet 2
        bool Octet2Enabled { get; set; }

        int Octet2Min { get; set; }

        int Octet2Max { get; set; }


        // Octet 3
        bool Octet3Enabled { get; set; }
        int Octet3Min { get; set; }
        int Octet3Max { get; set; }


        // Octet 4
        bool Octet4Enabled { get; set; }
        int Octet4Min { get; set; }
        int Octet4Max { get; set; }
    }
}
