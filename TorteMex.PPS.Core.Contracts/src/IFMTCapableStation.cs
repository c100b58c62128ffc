using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// FMT capable station Interface.
    /// When present on a station, this interface indicates that the station can support FMT propagation.
    /// </summary>
    public interface IFMTCapableStation : IStation
    {
        /// <summary>
        /// When true, FMT propagation may give this station the same frequency more than once.
        /// </summary>
        bool SupportsDuplicateFrequencies
        {
            get;
        }
    }
}
