using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIPInterface contract.
    /// </summary>
    public interface IIPInterface                  // IP Interface interfaces
    {
        /// <summary>
        /// Local and peer addresses of the interface.
        /// </summary>
        IIPAddress InterfaceIPAddress { get; }          // IP address of interface
        IIPAddress InterfacePeerIPAddress { get; }      // IP Peer address of interface
    }
}
