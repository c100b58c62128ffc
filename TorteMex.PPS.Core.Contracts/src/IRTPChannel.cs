using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes a generic RTP channel.
    /// </summary>
    public interface IRTPChannel
    {
        /// <summary>
        /// The channel's display name.
        /// </summary>
        string Name { get; }
    }
}
