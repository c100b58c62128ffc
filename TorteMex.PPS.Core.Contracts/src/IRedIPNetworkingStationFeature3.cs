using System;

namespace TorteMex.PPS.Core.Contracts
{   
    /// <summary>
    /// New Version of the IRedIPNetworkingStationFeature interface
    /// </summary>
    public interface IRedIPNetworkingStationFeature3 : IRedIPNetworkingStationFeature2
    {
        /// <summary>
        /// Contains the RED Ethernet IP address information for the additional remote 
        /// INE selection option and the numeric INE port select numeric option.
        /// </summary>
        IRedINEEthernet2 RedINEEthernet2 { get; }
    }
}
