using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Implement this interface on a plugin that will check a specific type of Connectivity
    /// </summary>
    public interface IConnectivityCheck : IPlugin
    {
        /// <summary>
        /// True when this plugin runs its own network connectivity check.
        /// </summary>
        bool PerformsOwnNetworkConnectivityCheck { get; }
    }
}
