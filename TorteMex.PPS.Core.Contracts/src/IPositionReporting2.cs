using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for a Position Reporting feature.
    /// </summary>
    public interface IPositionReporting2 : IPositionReporting
    {
        /// <summary>
        /// Hide Report Interval IP Field
        /// </summary>
        void HideReportInterval(bool hide);

        /// <summary>
        /// Hide Position Difference Interval IP Field
        /// </summary>
        void HidePositionDifferenceInterval(bool hide);

        /// <summary>
        /// The Auto Report value used in Position Report Header.
        /// </summary>        
        string AutoReportValue { get; }
    }
}
