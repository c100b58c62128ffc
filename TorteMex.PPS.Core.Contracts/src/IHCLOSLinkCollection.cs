using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HCLOSLinkCollection contract.
    /// </summary>

    public interface IHCLOSLinkCollection
    {
        /// <summary>
        /// IHCLOSLinks
        /// </summary>
        IEnumerable<IHCLOSLink> Items { get; }
    }
}
