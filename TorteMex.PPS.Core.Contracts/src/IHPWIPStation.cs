using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HPW-IP Station Interface.  Validated 08/2012(f)
    /// </summary>
    public interface IHPWIPStation : IStation
    {
        /// <summary>
        /// Raised when PPPPeerIPAddress changes, so dependent data can be updated.
        /// </summary>
        event PPPPeerIPAddressChangedEventHandler PPPPeerIPAddressChanged;

        // Peer IP Address for UMD Passthrough
        IIPAddress PPPPeerIPAddress { get; }
    }
}
