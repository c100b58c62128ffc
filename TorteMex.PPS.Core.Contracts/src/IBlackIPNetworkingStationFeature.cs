using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes properties for MACGratia and other types supporting black IP networking.
    /// </summary>
    public interface IBlackIPNetworkingStationFeature : TorteMex.PPS.CPA.Contracts.IStationFeature, IPlugin, ICloneable, IExportableToXml, INamedPropertySet
    {
        /// <summary>
        /// Provides access to the subset of an ethernet interface that's applicable in a black ethernet interface's
        /// configuration
        /// </summary>
        TorteMex.PPS.Core.Contracts.IBlackEthernetConfiguration BlackEthernetConfiguration { get; }

        /// <summary>
        /// Notifications to the black IP station feature when a station gets added to a new black lan. Black IP station features
        /// in turn can action appropriately. For example, the feature can set IP and MAC addresses.
        /// </summary>
        /// <param name="blackLANWaveform">Black IP LAN the station was added to</param>
        void OnStationAddedToBlackLAN(TorteMex.PPS.Core.Contracts.IANW2LANWaveform blackLANWaveform);

        /// <summary>
        /// Notifications to the black IP station feature when a station gets removed from a black LAN.
        /// </summary>
        /// <param name="blackLANWaveform">Black IP LAN the station was removed from</param>
        void OnStationRemovedFromBlackLAN(TorteMex.PPS.Core.Contracts.IANW2LANWaveform blackLANWaveform);

        /// <summary>
        /// Gets a reference to the IBlackTunnelTable
        /// </summary>
        IBlackTunnelTable BlackTunnelTable { get; }

        /// <summary>
        /// Gets a reference to the IBlackRouterTable
        /// </summary>
        IBlackRouterTable BlackRouterTable { get; }

        /// <summary>
        /// Gets a reference to the IVPNPolicyTable
        /// </summary>
        IVPNPolicyTable VPNPolicyTable { get; }

        /// <summary>
        /// Gets a reference to the IVPNSATable
        /// </summary>
        IVPNSATable VPNSATable { get; }

        /// <summary>
        /// Gets or sets whether black ICMP traffic is sent and recieved.
        /// </summary>
        [Obsolete("This attribute will be removed in favor of IVPNPolicy.")]
        bool BlackICMP { get; set; }

        /// <summary>
        /// Gets or sets whether black ping requests are processed.
        /// </summary>
        [Obsolete("This attribute will be removed in favor of IVPNPolicy.")]
        bool BlackPingRequestProcessing { get; set; }

        /// <summary>
        /// Gets or sets the MTU setting.
        /// </summary>
        [Obsolete("This attribute will be removed in favor of IVPNPolicy.")]
        int BlackMTU { get; set; }

        /// <summary>
        /// Gets or sets the IP-in-IP VPN tunneling setting as an integer.
        /// </summary>
        int IPIPVPNTunnelingAsInteger { get; set; }
    }
}
