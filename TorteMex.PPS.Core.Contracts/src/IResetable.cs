using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for containers that support resetting to factory defaults.
    /// </summary>
    public interface IResetable
    {
        /// <summary>
        /// Resets the list implementing this interface.
        /// </summary>
        void Reset(ResetableItem[] resetOptions);

        /// <summary>
        /// Gets an array of supported reset options.
        /// </summary>
        ResetableItem[] SupportedResetOptions { get; }
    }
}
