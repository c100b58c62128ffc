namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// A new version of RED IP
    /// </summary>
    public interface IRedIPNetworkingStationFeature2 : IRedIPNetworkingStationFeature
    {
        /// <summary>
        /// Contains the IP address information for a remote INE.
        /// </summary>
        IRedINEEthernet RedINEEthernet { get; }
    }
}
