using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface adds acess to the report destination
    /// </summary>
    public interface IPositionReporting3 : IPositionReporting2
    {
        /// <summary>
        /// Gets or sets the <see cref="IIPAddress"/> of the report destination.
        /// </summary>
        IIPAddress ReportDestination { get; set; }
    }
}
