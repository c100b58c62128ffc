/*
 * Extends IFPPACapableNetwork with a read-only IHCLOSLinksConfiguration that leads to the net's
 * links.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IFPPACapablePMPNet : IFPPACapableNetwork
    {
        IHCLOSLinksConfiguration LinksConfiguration
        {
            get;
        }
      }
}
