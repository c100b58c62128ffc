/*
 * Exposes a read-only ITSKManager. Because there is no setter, the implementer supplies the
 * manager.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// GlobalTRANSECData
    /// </summary>
    public interface IGlobalTRANSECData
    {
        /// <summary>
        /// TSKManager
        /// </summary>
        ITSKManager TSKManager
        {
            get;
        }
    }
}
