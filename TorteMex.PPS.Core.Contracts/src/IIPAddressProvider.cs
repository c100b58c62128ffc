using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIPAddressProvider contract.
    /// </summary>
    public interface IIPAddressProvider
    {
        /// <summary>
        /// GetIPAddress from the network.
        /// </summary>
        /// <param name="network"></param>
        /// <returns></returns>
        IIPAddress GetIPAddress(INetwork network);

        /// <summary>
        /// GetIPAddress from a link.
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        IIPAddress GetIPAddress(ILink link);
    }
}
