/*
 * Exposes one read-only IRF7800WWirelessConfiguration and, unlike its sibling contracts, does not
 * extend IFPPACapableNetwork.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IFPPACapableRF7800W
    {
        IRF7800WWirelessConfiguration WirelessConfiguration
        {
            get;
        }
    }
}
