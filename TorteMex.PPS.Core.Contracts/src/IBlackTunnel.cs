/*
 * Declares one tunnel's surface: its endpoint station, the gateway and endpoint waveforms, its
 * addresses, its VPN settings, and the routes and security-association entries tied to it.
 * Station, waveform and most VPN members are settable, while the name, addresses, application
 * values and collections are read-only.
 */
using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface IBlackTunnel {

#region Properties

        IStation EndpointStation { get; set; }
        IANW2Waveform GatewayWaveform { get; set; }
        IANW2Waveform EndpointWaveform { get; set; }
        String DestinationName { get; }
        IIPAddress EndpointIP { get; }
        IIPAddress LocalEndpointIP { get; }
        /// <summary>
        /// Tunnels exposed as the reverse of this one; being an enumerable, it may yield none.
        /// </summary>
        IEnumerable<IBlackTunnel> ReverseTunnels { get; }

        bool IsVPNTunnel { get; }
        String VPNTunnelName { get; set; }
        String VPNPassphrase { get; set; }
        bool VPNAggressive { get; set; }
        int VPNLifetime { get; set; }
        int VPNLiveness { get; set; }
        int VPNIKEVersion { get; set; }
        int ApplicationAsInteger { get; }
        int EndpointApplicationAsInteger { get; }
        int VPNIntegrityAsInteger { get; set; }
        int VPNHashAsInteger { get; set; }
        int VPNEncryptionAsInteger { get; set; }
        int VPNDiffieHellmanGroupAsInteger { get; set; }

        IVPNSATable VPNSATable { get; }
        IEnumerable<IVPNSAEntry> VPNSATableEntriesForTunnel { get; }

        IEnumerable<IBlackIPRoute> BlackRoutes { get; }

#endregion
    }
}
