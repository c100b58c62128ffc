using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This provider is used to get default values for the SAD feature
    /// </summary>
    public interface ISADDefaultProvider
    {
        /// <summary>
        /// Gets the default block size as an integer.
        /// </summary>
        int SADBlockSizeAsInteger { get; }
    }
}
