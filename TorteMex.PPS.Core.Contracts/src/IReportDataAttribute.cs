using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for a report data attribute
    /// </summary>
    public interface IReportDataAttribute
    {
        /// <summary>
        /// Gets the tag string for the property
        /// </summary>
        string Tag { get; }
    }
}
