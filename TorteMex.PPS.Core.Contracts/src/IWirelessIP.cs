namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Provides a configuration control for IP stations on a wireless network.
    /// This configuration is used to define defaults for addressing IP devices
    /// on the network.
    /// </summary>
    public interface IWirelessIP
    {
        /// <summary>
        /// Specifies whether or not the IP subnet is enabled to process traffic
        /// on the wireless network.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Given a station name, generate an IP address based on this subnet.
        /// </summary>
        /// <param name="stationName">the station name to generate from</param>
        /// <returns>the IP address of the station</returns>
        IIPAddress StationAddressInNetwork(string stationName);

        /// <summary>
        /// gets the gateway of the network, which all non-wideband stations talk through.
        /// </summary>
        TorteMex.PPS.CPA.Contracts.IStation Gateway { get; }
    }

    /// <summary>
    /// Adds a settable subnet and a change event to IWirelessIP, while the mask stays read only at
    /// this level.
    /// </summary>
    public interface IWirelessIP2
        : IWirelessIP
    {
        /// <summary>
        /// Event that alerts of a change in Subnet.
        /// </summary>
        event SubnetChangedEventHandler SubnetChanged;

        /// <summary>
        /// Returns and sets the subnet used to generate the IP address.
        /// </summary>
        IIPAddress Subnet { get; set; }

        /// <summary>
        /// Returns the subnet mask of the wireless network.
        /// </summary>
        IIPAddress SubnetMask { get; }
    }

    /// <summary>
    /// Makes the subnet mask settable and adds the list of stations allowed on the IP network.
    /// </summary>
    public interface IWirelessIP3
        : IWirelessIP2, IWirelessIP
    {
        /// <summary>
        /// Event that alerts of a change in the subnet mask.
        /// </summary>
        event SubnetMaskChangedEventHandler SubnetMaskChanged;

        /// <summary>
        /// Returns and sets the subnet mask of the wireless network.
        /// </summary>
        new IIPAddress SubnetMask { get; set; }

        /// <summary>
        /// The list of stations that are allowed on this IP network.
        /// </summary>
        System.Collections.Generic.ICollection<TorteMex.PPS.CPA.Contracts.IStation> StationList { get; }
    }
}
