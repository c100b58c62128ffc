using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface represents the configuration information for an RNDIS device.
    /// </summary>
    public interface IRNDISConfiguration
    {
        /// <summary>
        /// Gets the local IP address
        /// </summary>
        IIPAddress LocalIPAddress { get; }

        /// <summary>
        /// Gets the net mask
        /// </summary>
        IIPAddress NetMask { get; }

        /// <summary>
        /// Gets the remote gateway
        /// </summary>
        IIPAddress RemoteGateway { get; }

        /// <summary>
        /// Gets the remote IP address
        /// </summary>
        IIPAddress RemoteIPAddress { get; }

        /// <summary>
        /// Gets a value whether DHCP should be used
        /// </summary>
        bool UseDHCPD { get; }
    }
}
