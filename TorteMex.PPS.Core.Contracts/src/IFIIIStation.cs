/*
 * Declares a station contract with a radio ID, two programming flags, and a programmability check
 * that returns its reasons.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// FIIIStation Interface
    /// </summary>
    public interface IFIIIStation : IAbstractStation
    {
        int RadioId { get; }

        bool CompressMissionPlan { get; }

        bool SupportsSharedProgramming { get; }

        /// <summary>
        /// Reasons is an out parameter, so every implementation must assign it before returning.
        /// </summary>
        bool IsProgrammable(out string[] reasons);
    }
}
