using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for features that support data conversion to and from SAPA
    /// </summary>
    public interface ISAPAConversion
    {
        /// <summary>
        /// Converts data to SAPA.
        /// </summary>
        void ConvertDataToSAPA();
    }
}
