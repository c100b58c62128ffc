/*
 * Builds the IP route table for one source station by running shortest-path searches over the
 * shared connection graph in Dijkstra.UniversalConnections and turning each reachable subnet
 * provider into IPRoute entries. GenerateRoutes hands GenerateRoutesThread to
 * WaitHelper.PerformLongOperation with an empty list, and the worker fills that list from
 * m_cachedRoutes, rebuilding the cache first when m_cachedValid is false. A rebuild has two
 * passes: one searches from each other member of the source station's networks, using that
 * member's address on the network as gateway, and one searches from the far end of each link the
 * source station holds directly. The cache stays in use until InvalidateCachedRoutes is called, so
 * topology changes only show up after invalidation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Plugin.Core;

/// <summary>
/// The TorteMex.PPS.Utility namespace.  Contains classes that aren't really plugins
/// </summary>
namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Holds one source station and the hop limit for its searches; the cached route list belongs
    /// to the instance and is replaced whole on each rebuild.
    /// </summary>
    public class RouteGenerator
    {
        /// <summary>
        /// Added to a path metric when the route leaves over a waveform network, and also reused in
        /// GenerateRoutesThread as the most routes kept toward one destination provider.
        /// </summary>
        private const int METRIC_WIRELESS = 10;
        /// <summary>
        /// Interface cost added for routes that leave over an Ethernet network or an Ethernet link.
        /// </summary>
        private const int METRIC_ETHERNET = 2;
        /// <summary>
        /// Interface cost added for routes that leave over a PPP link of the source station.
        /// </summary>
        private const int METRIC_PPP = 4;

        /// <summary>
        /// Overwritten by both constructors and passed unchanged to each Dijkstra.Perform call.
        /// </summary>
        private int m_RFHopLimit = -1;

        private IStation m_sourceStation;
        /// <summary>
        /// Last list built by a rebuild; callers receive the same IPRoute objects through AddRange,
        /// so editing a returned route also changes the cached one.
        /// </summary>
        private List<IPRoute> m_cachedRoutes;
        /// <summary>
        /// Starts false so the first GenerateRoutes builds; it is set true only after a rebuild
        /// completes, so a cancelled rebuild leaves it false and the next call starts over.
        /// </summary>
        private bool m_cachedValid = false;

        public RouteGenerator(IStation sourceStation, int RFHopLimit)
        {
            m_sourceStation = sourceStation;
            m_RFHopLimit = RFHopLimit;
        }

        /// <summary>
        /// Copies only the station and hop limit; the new instance has no cache and m_cachedValid
        /// is false, so its first GenerateRoutes rebuilds.
        /// </summary>
        public RouteGenerator(RouteGenerator other)
        {
            this.m_sourceStation = other.m_sourceStation;
            this.m_RFHopLimit = other.m_RFHopLimit;
        }

        public bool CachedValid
        {
            get { return m_cachedValid; }
        }

        /// <summary>
        /// Invalidates the cache
        /// </summary>
        public void InvalidateCachedRoutes()
        {
            // Only clears the flag; the old list stays in m_cachedRoutes until the next rebuild
            // replaces it.
            m_cachedValid = false;
        }

        /// <summary>
        /// Determines the best IP route between this radio and all known radios/devices.  This method traverses
        /// the list of networks that this radio is a member of, to include network preset connections and other
        /// objects, and excludes all radios/devices that are not known to this radio.
        /// </summary>
        public List<IPRoute> GenerateRoutes(bool isCancellable = true)
        {
            // Filled by the worker through its userData argument; this list is new on each call,
            // so callers can change it without altering the cached list itself.
            List<IPRoute> result = new List<IPRoute>();

            // The worker polls status.CancelOperation and throws RouteGenerationCanceledException
            // when it is set; isCancellable is forwarded to the wait helper.
            WaitHelper.PerformLongOperation(m_sourceStation.PlatformServices, m_sourceStation.Name, "Regenerating Routes", null,
                new WorkerDelegate(GenerateRoutesThread), isCancellable, false, result, true);

            return result;
        }

        // generates all routes for the CNR 7800S radio while the wait dialog is shown
        private void GenerateRoutesThread(WaitHelperForm status, object userData)
        {
            List<IPRoute> result = (List<IPRoute>)userData;

            // Everything inside rebuilds from scratch; when the cache is valid the worker only
            // copies it.
            if (!m_cachedValid)
            {
                List<IPRoute> generatedRoutes = new List<IPRoute>();

                List<IConnection> connections = new List<IConnection>();

                // Find all connections that radio has within its networks (includes waveform combine arrows)
                foreach (IConnection connection in Dijkstra.UniversalConnections.List)
                {
                    ISubnetProvider containedNetProvider = null;
                    bool addConnection = true;

                    // Drops a connection running from the source station to the subnet provider of
                    // one of its networks; the provider is the preset itself or, failing that, its
                    // first ISubnetProvider feature.
                    foreach (INetwork net in m_sourceStation.ContainingNetworks)
                    {
                        containedNetProvider = net.Preset as ISubnetProvider;

                        if (containedNetProvider == null)
                            containedNetProvider = net.Preset.Features.FirstOrDefault(feature => feature is ISubnetProvider) as ISubnetProvider;

                        if (containedNetProvider != null && object.Equals(connection.EndObject, containedNetProvider) && object.Equals(connection.StartObject, m_sourceStation))
                        {
                            addConnection = false;
                            break;
                        }
                    }

                    if (addConnection)
                        connections.Add(connection);
                }

                // Remove all connections that start or end with the source station
                List<IConnection> starterConnections = connections.FindAll(conn => conn.ContainsEndpoint(m_sourceStation));
                // With the source station taken out of the graph, no search can route back through
                // it, so every path runs only through other devices.
                starterConnections.ForEach(conn => connections.Remove(conn));

                // Traverse the connections list, starting at this radio and applying dykstra's algorithm
                foreach (INetwork net in m_sourceStation.ContainingNetworks)
                {
                    ISubnetProvider netProvider = net.Preset as ISubnetProvider;

                    if (netProvider == null)
                        netProvider = net.Preset.Features.FirstOrDefault(feature => feature is ISubnetProvider) as ISubnetProvider;

                    // Consider only networks that have active subnets
                    if (netProvider != null && netProvider.Subnets.Count() > 0)
                    {
                        // Whether the network is wireless decides the member filter below, the
                        // extra pruning of the station's connections and the interface cost of the
                        // route.
                        bool netIsWaveform = netProvider is IWirelessIP;

                        IEnumerable<IStation> destinationStations = net.MemberStations.Where(station => station != m_sourceStation);

                        foreach (IStation station in destinationStations)
                        {
                            // Checked once per destination station; throwing here skips the cache
                            // assignment, so nothing partial is stored.
                            if (status.CancelOperation)
                                throw new RouteGenerationCanceledException();

                            if (netIsWaveform)
                            {
                                // For waveform networks
                                // Ensure that the destination station is linked to the source or member of another waveform network
                                ILinkable2 destStationLinkable = station as ILinkable2;
                                ISubnetProvider stationNetProvider = station as ISubnetProvider;

                                // A waveform member is skipped only when all three hold: it has no
                                // links, it provides no subnets, and none of its networks uses an
                                // IIntLANWaveform preset; any one of these keeps it as a candidate
                                // gateway.
                                if (destStationLinkable == null || destStationLinkable.Links.Count() == 0)
                                {
                                    if (stationNetProvider == null || stationNetProvider.Subnets.Count() == 0)
                                    {
                                        if (!station.ContainingNetworks.Any(n => n.Preset is IIntLANWaveform))
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }    

                            // Only generate a path to "IP capable" devices
                            IIPAddressProvider staProvider = station as IIPAddressProvider;

                            if (staProvider != null)
                            {
                                // Each destination station gets its own copy, so the removals
                                // below affect only this station's search.
                                List<IConnection> forwardConnections = new List<IConnection>(connections);
                                // Remove connection from source station to cip connection
                                forwardConnections.Remove(forwardConnections.Where(conn => object.ReferenceEquals(conn.EndObject, netProvider) && object.ReferenceEquals(conn.StartObject, staProvider)).FirstOrDefault());

                                // Remove connections from station to other cip's.  This prevents tracing through the station to other networks
                                if (netIsWaveform)
                                {
                                    // On waveform networks the station's connections into any
                                    // wireless network are removed too, so it cannot act as a
                                    // bridge into other waveform networks.
                                    List<IConnection> cipContainers = forwardConnections.Where(connection => object.ReferenceEquals(connection.StartObject, staProvider) && connection.EndObject is IWirelessIP).ToList(); ;
                                    cipContainers.ForEach(connection => forwardConnections.Remove(connection));
                                }

                                // Returns a path for each object reached from the station, keyed
                                // by that object, honouring the hop limit.
                                Dictionary<object, IConnectionPath> shortestPaths = Dijkstra.Perform(staProvider, forwardConnections, m_RFHopLimit);

                                foreach (object objKey in shortestPaths.Keys)
                                {
                                    IConnectionPath path = shortestPaths[objKey];

                                    // Ensure that non-waveform end devices do not become gateways for the Target Waveform network
                                    // This could happen if the "device's CIP" is a connection end point, but should not be
                                    // since the station is used as a gateway to the final device
                                    if (path.Count > 0 && netIsWaveform && path[0] is IWirelessIP)
                                        continue;

                                    // Paths that begin by re-entering the target network are
                                    // dropped unless the reached object is the station itself.
                                    if (path.Count > 0 && netProvider == path[0] && objKey != station )
                                        continue;

                                    // Ensure that the target network does not participate in the path
                                    if (path.Count > 0 && netProvider == objKey)
                                        continue;

                                    // Ensure that the path is not incomplete
                                    if (path.Any(step => (step is IWirelessIP) && ((IWirelessIP)step).Enabled == false))
                                        continue;

                                    ISubnetProvider objProvider = objKey as ISubnetProvider;

                                    if (objProvider != null && path.Metric != ConnectionPath.UnreachableMetric)
                                    {
                                        // Only consider this route as valid if there are not already
                                        // 10 hops to this network
                                        if (generatedRoutes.Where(route => objProvider.Subnets.Any(subnet => route.Destination == subnet.Subnet.ToString())).Count() >= METRIC_WIRELESS)
                                            continue;

                                        // The gateway is the station's own address on the shared
                                        // network, so the next hop is reachable directly.
                                        IPAddress nextHopIP = new IPAddress(staProvider.GetIPAddress(net));

                                        foreach (ISubnet subnet in objProvider.Subnets)
                                        {
                                            // Routes are matched on the string forms of
                                            // destination, mask and gateway, so one subnet reached
                                            // through two gateways gives two routes, while the
                                            // same subnet and gateway found from a second network
                                            // reuses the route and only records that network.
                                            IPRoute routeToEdit = generatedRoutes.Where(route => route.Destination == subnet.Subnet.ToString()
                                                                                                 && route.Mask == subnet.Mask.ToString()
                                                                                                 && route.Gateway == nextHopIP.ToString()
                                                                                        ).FirstOrDefault();

                                            if (routeToEdit == null)
                                            {
                                                bool interfaceIsWireless = netProvider is IWirelessIP;

                                                // For example, a path metric of 3 over a waveform
                                                // network with a subnet DerivedMetric of 1 gives 3 +
                                                // 10 + 1 = 14; over Ethernet it would be 3 + 2 + 1 =
                                                // 6.
                                                int stationMetric = shortestPaths[objKey].Metric + (interfaceIsWireless ? METRIC_WIRELESS : METRIC_ETHERNET) + subnet.DerivedMetric;

                                                IPRoute newRoute = new IPRoute(new IPAddress(subnet.Subnet), new IPAddress(subnet.Mask), nextHopIP, new NamedIPAddress(nextHopIP),
                                                                 false, true, string.Empty, station.Name, stationMetric, (interfaceIsWireless ? IPRoute.ROUTE_INTERFACE.INTERFACE_WIRELESS : IPRoute.ROUTE_INTERFACE.INTERFACE_ETHERNET), objProvider);
                                                
                                                newRoute.AddApplicableNetwork(net);
                                                generatedRoutes.Add(newRoute);
                                            }
                                            else
                                            {
                                                routeToEdit.AddApplicableNetwork(net);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Now visit the IP connections attached directly to the source station
                if (m_sourceStation is ILinkable2 && ((ILinkable2)m_sourceStation).Links.Count() > 0)
                {
                    // Remove all connections that pass through the source station
                    List<IConnection> radioConnections = connections.FindAll(conn => conn.ContainsEndpoint(m_sourceStation));
       
                    // Removes any connections still touching the source station; unlike the
                    // network pass, this pass searches the shared connections list itself, not a
                    // per-station copy.
                    radioConnections.ForEach(conn => connections.Remove(conn));

                    foreach (ILink link in ((ILinkable2)m_sourceStation).Links)
                    {
                        if (status.CancelOperation)
                            throw new RouteGenerationCanceledException();

                        // The far end of the link becomes the search start and its address on this
                        // link the gateway; ends that are not IIPAddressProvider are skipped.
                        IIPAddressProvider destination = GetOtherEndPoint(link) as IIPAddressProvider;
                        if (destination != null)
                        {
                            Dictionary<object, IConnectionPath> shortestPathsInLink = Dijkstra.Perform(destination, connections, m_RFHopLimit);

                            foreach (object objKey in shortestPathsInLink.Keys)
                            {

                                ISubnetProvider objProvider = objKey as ISubnetProvider;

                                if (objProvider != null && shortestPathsInLink[objKey].Metric != ConnectionPath.UnreachableMetric)
                                {
                                    foreach (ISubnet subnet in objProvider.Subnets)
                                    {
                                        IPAddress nextHopIP = new IPAddress(destination.GetIPAddress(link));

                                        // Same matching as the network pass, but an existing match
                                        // is left as it is here, so a route found earlier keeps
                                        // its metric, gateway name and networks.
                                        IPRoute routeToEdit = generatedRoutes.Where(route => route.Destination == subnet.Subnet.ToString()
                                                                                             && route.Mask == subnet.Mask.ToString()
                                                                                             && route.Gateway == nextHopIP.ToString()).FirstOrDefault();

                                        if (routeToEdit == null)
                                        {
                                            // Links that are neither Ethernet nor PPP keep these
                                            // defaults: wireless interface, interface cost 0 and a
                                            // gateway name built from an empty string.
                                            int interfaceMetric = 0;
                                            IPRoute.ROUTE_INTERFACE routeInterface = IPRoute.ROUTE_INTERFACE.INTERFACE_WIRELESS;
                                            NamedIPAddress gatewayIP = new NamedIPAddress(string.Empty);

                                            if (link is IEthernetLink)
                                            {
                                                interfaceMetric = METRIC_ETHERNET;
                                                routeInterface = IPRoute.ROUTE_INTERFACE.INTERFACE_ETHERNET;
                                                gatewayIP = new NamedIPAddress(nextHopIP);
                                            }
                                            else if (link is IPPPLink)
                                            {
                                                interfaceMetric = METRIC_PPP;
                                                routeInterface = IPRoute.ROUTE_INTERFACE.INTERFACE_PPP;
                                                // The gateway shows a fixed peer label instead of an
                                                // address, while nextHopIP is still passed as the
                                                // route's next hop.
                                                gatewayIP = new NamedIPAddress("PPP PEER");
                                            }

                                            // For example, a path metric of 5 gives 5 + 4 = 9 over
                                            // a PPP link, 5 + 2 = 7 over Ethernet and 5 over any
                                            // other link.
                                            int consolidatedDestinationMetric = shortestPathsInLink[objKey].Metric + interfaceMetric;

                                            // Non-station endpoints get an empty name on the
                                            // route.
                                            string destinationName = destination is IStation ? ((IStation)destination).Name : String.Empty;

                                            IPRoute newRoute = new IPRoute(new IPAddress(subnet.Subnet), new IPAddress(subnet.Mask), nextHopIP, gatewayIP,
                                                             false, true, string.Empty, destinationName, consolidatedDestinationMetric,
                                                             routeInterface,
                                                             objProvider
                                                            );
                                            
                                            // Routes learned over a direct link are marked for all
                                            // networks instead of recording particular ones.
                                            newRoute.IsApplicableToAllNetworks = true;
                                            generatedRoutes.Add(newRoute);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The cache is committed only here, after both passes finish without cancellation.
                m_cachedRoutes = generatedRoutes;
                m_cachedValid = true;
            }

            // Copies the cached route references into the caller's list, whether they were just
            // rebuilt or reused.
            result.AddRange(m_cachedRoutes);
        }


        /// <summary>
        /// Picks the end of the link that is not the source station, comparing by friendly name;
        /// when the first end is not a station the second end is returned unless it is the source station.
        /// </summary>
        private ILinkable GetOtherEndPoint(ILink link)
        {
            // Ends are compared by FriendlyName, not by reference, so a different object carrying
            // the source's friendly name counts as the source.
            ILinkable result = null;

            IStation stationEp1 = link.EndPoint1 as IStation;

            IStation stationEp2 = link.EndPoint2 as IStation;

            // Examples: EndPoint1 is the source and EndPoint2 a peer, so EndPoint2 is returned;
            // EndPoint1 is a non-station device and EndPoint2 the source, so EndPoint1 is
            // returned.
            if ((stationEp1 != null && stationEp1.FriendlyName != this.m_sourceStation.FriendlyName)
                || (stationEp1 == null && stationEp2 != null && stationEp2.FriendlyName == this.m_sourceStation.FriendlyName))
            {
                result = link.EndPoint1;
            }
            else
            {
                // Also reached when neither end is a station, in which case EndPoint2 is returned.
                result = link.EndPoint2;
            }

            return result;
        }
    }
}
