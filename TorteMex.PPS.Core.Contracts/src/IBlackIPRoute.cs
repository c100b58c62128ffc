namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface represents an entry residing in the black route table
    /// associated with a Gatekeeper or WSF.  There are two classes that implement this interface, 
    /// one for a WSF route and another for a Gatekeepe route.  The two interfaces are identical 
    /// save for type casting conveniences.  It represents a route to a black endpoint and provides 
    /// the next hop to get to that endpoint. 
    /// </summary>
    public interface IBlackIPRoute : TorteMex.PPS.CPA.Contracts.IExportableToXml
    {
        /// <summary>
        /// Gets or sets the endpoint object which is either an ANW2LANWaveform, ANW2WirelessWaveform, or 
        /// an ITunnel object.  This object points to the central object to which all other information is bound
        /// when calculating route relevant properties.
        /// </summary>
        IANW2Object EndpointObject
        {
            // Which Endpoint* getter returns a value depends on the runtime type of this object: a
            // tunnel, a black LAN waveform or a wireless waveform.
            get;
            // When this is reassigned, the typed endpoint getters change with it, so any cached
            // results from them become stale.
            set;
        }

        /// <summary>
        /// Gets the station associated with the endpoint.  Note this method returns a value if and only if 
        /// the EndpointObject is a Tunnel.  
        /// </summary>

        TorteMex.PPS.CPA.Contracts.IStation EndpointStation
        {
            // This returns a value only when EndpointObject is a tunnel. Otherwise expect no
            // station.
            get;
        }

        /// <summary>
        /// Gets the Black Lan Waveform associated with the endpoint.  Note this method returns a value if and only if 
        /// the EndpointObject is a Black LAN Waveform.
        /// </summary>
        IANW2LANWaveform EndpointBlackLANWaveform
        {
            // This returns a value only when EndpointObject is a black LAN waveform.
            get;
        }

        /// <summary>
        /// Gets the Wireless Waveform associated with the endpoint.  Note this method returns a value if and only if 
        /// the EndpointObject is a Wireless Waveform.
        /// </summary>
        IANW2WirelessWaveform EndpointWirelessWaveform
        {
            // This returns a value only when EndpointObject is a wireless waveform.
            get;
        }

        /// <summary>
        /// Gets the Black LAN waveform associated with the gateway next-hop.  Note this is only valid for WSFs.
        /// </summary>
        IANW2LANWaveform GatewayBlackLANWaveform
        {
            // This applies only to routes held by a WSF, not by a gatekeeper.
            get;
        }

        /// <summary>
        /// Gets the BGAN waveform associated with the gateway next-hop.  Note this is only valid for GKs.
        /// </summary>
        IANW2BGANWaveform GatewayBGANWaveform
        {
            // This applies only to routes held by a gatekeeper, not by a WSF.
            get;
        }

        /// <summary>
        /// Gets the Wireless waveform associated with the gateway next-hop.  Note this is only valid for WSFs.
        /// </summary>
        IANW2WirelessWaveform GatewayWirelessWaveform
        {
            // This applies only to routes held by a WSF.
            get;
        }

        /// <summary>
        /// Gets or sets the gateway waveform associated with the next-hop.
        /// </summary>
        IANW2Waveform GatewayWaveform
        {
            // This is the untyped next-hop waveform. The gateway-specific getters above are typed
            // views onto it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the gateway station associated with the next-hop.
        /// </summary>

        TorteMex.PPS.CPA.Contracts.IStation GatewayStation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not the user created the route.  User created entries can be edited, auto generated 
        /// entries can not.
        /// </summary>
        bool UserCreated
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not a tunnel exists between the WSF black lan and the Endpoint of the route.  If this
        /// value is not null, it means the VPN is used to protect the black traffic.
        /// </summary>
        IBlackTunnel Tunnel
        {
            // A non-null value means the route's black traffic is protected by the VPN.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the destination.
        /// </summary>
        string DestinationName
        {
            // This has only a getter, so the destination name is not set directly through this
            // interface.
            get;
        }

        /// <summary>
        /// Gets or sets the destination IP.
        /// </summary>
        IIPAddress DestinationIP
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the destination mask.
        /// </summary>
        IIPAddress DestinationMask
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the next hop IP.
        /// </summary>
        IIPAddress NextHopIP
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the metric. 
        /// </summary>
        int Metric
        {
            // Users may edit this on generated entries. DefaultMetric keeps the generated value so
            // the entry can be restored.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the default metric calculated on behalf of the entry.  The default
        /// metric is photocopied to the metric property when an entry is auto generated.  The metric can be
        /// user modified later, so this property is needed to restore modified entries to default.
        /// </summary>
        int DefaultMetric
        {
            // When an entry is generated, this is copied into Metric. Resetting an entry copies it
            // back, for example a default of 10, edited to 50, resets to 10.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a route object that describes up to three applications map to PDL settings for the route.
        /// </summary>
        int ApplicationAsInteger
        {
            // This is encoded as an integer and matched as one by IBlackRouterTable.Get, so the
            // same encoding must be used on both sides.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not this entry should be omitted from the SPEC programming file.
        /// </summary>
        bool OmitFromProgramming
        {
            // When true, the entry stays in the table but is left out of the generated programming
            // file.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not routing should be aware of an endpoint (at the endpoint station
        /// parent network) when calculating routes from a routing station. 
        /// </summary>
        bool RouteOverNetworkOnly
        {
            get;
            set;
        }
    }
}
