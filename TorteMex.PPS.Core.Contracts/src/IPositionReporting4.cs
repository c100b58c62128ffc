using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Adds editable position report settings on top of IPositionReporting3; the report destination
    /// it inherits is paired here with a report source and port.
    /// </summary>
    public interface IPositionReporting4 : IPositionReporting3
    {
        /// <summary>
        /// Allow position reporting
        /// </summary>
        bool AllowPositionReporting { get; set; }

        /// <summary>
        /// Auto Report
        /// </summary>
        IStringEnum AutoReport { get; }

        /// <summary>
        /// Report Interval
        /// </summary>
        int ReportInterval { get; set; }

        /// <summary>
        /// Position Difference
        /// </summary>
        int PositionDifference { get; set; }

        /// <summary>
        /// Report Source
        /// </summary>
        IIPAddress ReportSource { get; set; }

        /// <summary>
        /// Port
        /// </summary>
        int Port { get; set; }
    }
}
