using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// List of protocol addressing consumers.
    /// </summary>
    public enum ProtocolAddressConsumerType
    {
        /// <summary>
        /// Kind of object that consumes protocol addresses: a station, a network or a subnet.
        /// </summary>
        Station,
        Network,
        Subnet
    }
}
