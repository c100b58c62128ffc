using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Methods available to retrieve details of the red ethernet configuration
    /// </summary>
    public interface IRedEthernetConfiguration : IEthernetConfiguration
    {
        /// <summary>
        /// The red ethernet port
        /// </summary>
        string RedEthernetPort { get; }
    }
}
