namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the API to manipulate a subset of an ethernet interface, specifically those
    /// parameters relevant for a black ethernet interface.
    /// </summary>
    public interface IBlackEthernetConfiguration : TorteMex.PPS.Core.Contracts.IEthernetConfiguration
    {
        /// <summary>
        /// Gets a flag indicating whether the interface should dynamically configure IP addressing
        /// using DHCP or use a static IP address.
        /// </summary>
        bool DHCPEnabled { get; }
    }
}
