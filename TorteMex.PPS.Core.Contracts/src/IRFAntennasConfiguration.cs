using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Configuration interface for managing antenna configuration.
    /// </summary>
    public interface IRFAntennasConfiguration
    {
        /// <summary>
        /// Gets the rf antenna configurations.
        /// </summary>
        Dictionary<int, IRFAntennaConfiguration> RFAntennaConfigurations { get; }
    }
}
