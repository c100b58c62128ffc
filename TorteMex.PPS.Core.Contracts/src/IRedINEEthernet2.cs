using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// New Version of RED INE Ethernet interface
    /// </summary>
    public interface IRedINEEthernet2 : IRedINEEthernet
    {
        /// <summary>
        /// Gets the manual INE mode if the manual INE mode button is clicked
        /// </summary>
        bool IsManualINEMode { get; }
    }
}
