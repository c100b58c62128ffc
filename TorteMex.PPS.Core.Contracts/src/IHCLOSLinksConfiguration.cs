using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HCLOSLinksConfiguration contract.
    /// </summary>
    public interface IHCLOSLinksConfiguration
    {
        /// <summary>
        /// IHCLOSLinkCollection
        /// </summary>
        IHCLOSLinkCollection Links { get; }
    }
}
