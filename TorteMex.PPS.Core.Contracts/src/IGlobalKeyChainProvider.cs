/*
 * Exposes a single read-only integer, GlobalKeyChainInteger.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// GlobalKeyChainData
    /// </summary>
    public interface IGlobalKeyChainProvider
    {
        /// <summary>
        /// GlobalKeyChainInteger
        /// </summary>
        int GlobalKeyChainInteger
        {
            // The contract sets no range or default for this value.
            get;
        }
    }
}
