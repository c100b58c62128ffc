using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for a reportable attribute
    /// </summary>
    public interface IReportableAttribute
    {
        /// <summary>
        /// Gets the display mode for the property
        /// </summary>
        DisplayMode DisplayMode { get; }
    }
}
