using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Adds the peer IP address taken from the PPPPeerIP feature.
    /// </summary>
    public interface IRadioChannel3 : IRadioChannel2
    {
        /// <summary>
        /// returns IP address from the PPPPeerIP feature
        /// </summary>
        IIPAddress PPPPeerIPAddress { get; }
    }
}
