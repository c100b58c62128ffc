using System;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface defining behaviors of a potential substation
    /// </summary>
    public interface IPotentialSubstation : IAbstractStation
    {
        /// <summary>
        /// Event raised when the containing station is changed
        /// </summary>
        event EventHandler ContainingStationChanged;

        /// <summary>
        /// Gets/sets the containing station.
        /// </summary>
        IAbstractStation ContainingStation { get; set; }
    }
}
