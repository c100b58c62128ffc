/*
 * Checks route generation, shortest paths and default creation on deserialization against small
 * hand-built plans. Minimal plug-in classes model networks, radio networks and stations. Net
 * builds a network with one subnet under the mask 255.255.255.0. Join ties a station to a network
 * by recording its address, adding it to the members and adding one weight-1 connection in each
 * direction to the static Dijkstra.UniversalConnections list. The route and hop-limit tests set
 * the static Dijkstra.PlatformServices and then fill that shared list, so both are state held
 * across tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel with each other, so no other test in
    /// this collection changes the static Dijkstra state while one of these runs.
    /// </summary>
    [Collection("TorteMex.PPS controls")]
    public class RouteGeneratorTests
    {
        /// <summary>
        /// Minimal IPlugin under the classes below: FriendlyName echoes Name, and both plug-in
        /// lists are new empty arrays. Clone is MemberwiseClone, a shallow copy, so a cloned
        /// Network shares its Members list and Values dictionary with the original.
        /// </summary>
        public class Plugin : IPlugin
        {
            public string Name { get; set; }
            public IEnumerable<IPlugin> DiscoveredPlugins { get { return new IPlugin[0]; } }
            public IEnumerable<IPlugin> Features { get { return new IPlugin[0]; } }
            public string FriendlyName { get { return Name; } }
            public bool IsExportControlled { get { return false; } }
            public IPlatformServiceResolver PlatformServices { get; set; }
            public string TargetPlatformVersion { get { return "1.0"; } }
            public string Version { get { return "1.0"; } }
            public event EventHandler StateChanged;
            public void InitializePlugin() { }
            public void OnDeserializationComplete() { }
            public object Clone() { return MemberwiseClone(); }
        }

        /// <summary>A network that is its own preset, owns a subnet and has preset property values.</summary>
        public class Network : Plugin, INetwork, IWaveform, ISubnetProvider
        {
            public readonly List<IStation> Members = new List<IStation>();
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public ISubnet[] Subnets { get; set; }
            public string Description { get { return Name; } }
            /// <summary>
            /// Preset and GetAssociatedNetwork both return the network itself, so the preset's
            /// property values come from this object's Values.
            /// </summary>
            public IWaveform Preset { get { return this; } }
            public IEnumerable<IStation> MemberStations { get { return Members; } }
            public event StationAddedEventHandler StationAdded;
            public event StationRemovedEventHandler StationRemoved;
            public event NetworkMembershipEventHandler MultipleStationAdded;
            public event NetworkMembershipEventHandler MultipleStationRemoved;
            public void Remove(IStation station) { Members.Remove(station); }
            /// <summary>
            /// Add raises StationAdded, but Join fills Members directly and raises nothing. Remove
            /// raises no StationRemoved.
            /// </summary>
            public void Add(IStation station) { Members.Add(station); if (StationAdded != null) StationAdded(this, station); }
            public IEnumerable<string> PropertyNames { get { return new string[0]; } }
            public bool RequiresWizard { get { return false; } }
            public object GlobalConfig { get { return null; } }
            public void LaunchWizard() { }
            /// <summary>
            /// An unknown property name leaves value at its default, so the result is null rather
            /// than an exception.
            /// </summary>
            public string GetPropertyValue(string propertyName) { string value; Values.TryGetValue(propertyName, out value); return value; }
            public void ConsumeProperties(IWaveform source) { }
            public INetwork GetAssociatedNetwork() { return this; }
        }

        /// <summary>A radio network: an RF link on a path.</summary>
        public class Wireless : Network, IWirelessIP
        {
            /// <summary>
            /// IWirelessIP is the only thing Wireless adds to Network, so it is what sets W1 to W3
            /// apart as radio networks in the hop-limit test. Its address lookup and gateway both
            /// return null.
            /// </summary>
            public bool Enabled { get { return true; } }
            public IIPAddress StationAddressInNetwork(string stationName) { return null; }
            public IStation Gateway { get { return null; } }
        }

        /// <summary>A station with one address on each of its networks.</summary>
        public class Station : Plugin, IStation, IIPAddressProvider
        {
            public readonly Dictionary<INetwork, string> Addresses = new Dictionary<INetwork, string>();
            public IEnumerable<INetwork> ContainingNetworks { get { return Addresses.Keys; } }
            public event StationFeatureAddedEventHandler FeatureAdded;
            public event StationFeatureRemovedEventHandler FeatureRemoved;
            public void AddFeature(IStationFeature feature) { }
            public Image Icon { get { return null; } }
            public Image FullSizePicture { get { return null; } }
            public UserControl DesignViewObject { get { return null; } }
            /// <summary>
            /// Uses the dictionary indexer, so a network the station was never joined to throws
            /// KeyNotFoundException. The link overload always returns null.
            /// </summary>
            public IIPAddress GetIPAddress(INetwork network) { return new IPAddress(Addresses[network]); }
            public IIPAddress GetIPAddress(ILink link) { return null; }
        }

        /// <summary>Stored data whose plug-in type was not found when the plan was read.</summary>
        public class MissingPlugin : IMissingPlugin
        {
            public SerializationInfo Info { get; set; }
        }

        private static Network Net(string name, string subnet)
        {
            // The fixed mask here is the one the first test reads back from each route.
            return new Network { Name = name, Subnets = new ISubnet[] { new IPSubnet(subnet, "255.255.255.0", 0) } };
        }

        private static void Join(Station station, Network network, string address)
        {
            station.Addresses.Add(network, address);
            network.Members.Add(station);
            // There are two directed connections of weight 1, so every station-to-network or
            // network-to-station step adds 1 to a path's metric.
            Dijkstra.UniversalConnections.Add(new Connection(station, network, 1));
            Dijkstra.UniversalConnections.Add(new Connection(network, station, 1));
        }

        [Fact]
        public void RoutesLeadThroughTheNearestRouterOfTheStationsNetwork()
        {
            TestHost host = new TestHost();
            Dijkstra.PlatformServices = host;

            // source -- lan -- router1 -- net2 -- router2 -- net3; net4 hangs off nothing.
            Network lan = Net("LAN", "10.0.1.0"), net2 = Net("NET2", "10.0.2.0"), net3 = Net("NET3", "10.0.3.0"), net4 = Net("NET4", "10.0.4.0");
            Station source = new Station { Name = "SOURCE", PlatformServices = host };
            Station router1 = new Station { Name = "ROUTER1" }, router2 = new Station { Name = "ROUTER2" };
            Join(source, lan, "10.0.1.1");
            Join(router1, lan, "10.0.1.2");
            Join(router1, net2, "10.0.2.1");
            Join(router2, net2, "10.0.2.2");
            Join(router2, net3, "10.0.3.1");
            Dijkstra.UniversalConnections.Add(new Connection(net4, router2, 1));

            List<IPRoute> routes = new RouteGenerator(source, -1).GenerateRoutes(false);

            // Metric: the hops beyond router1 plus the Ethernet interface's 2.
            IPRoute toNet2 = routes.Single(r => r.Destination == "10.0.2.0");
            // This is ROUTER1's address on LAN, the network SOURCE shares with it. It is the
            // gateway for both destinations.
            Assert.Equal("10.0.1.2", toNet2.Gateway);
            Assert.Equal("255.255.255.0", toNet2.Mask);
            // ROUTER1 to NET2 is one weight-1 step, and the interface's 2 brings it to 3.
            Assert.Equal(1 + 2, toNet2.Metric);
            IPRoute toNet3 = routes.Single(r => r.Destination == "10.0.3.0");
            Assert.Equal("10.0.1.2", toNet3.Gateway);
            // ROUTER1 to NET2 to ROUTER2 to NET3 is three weight-1 steps, and the interface's 2
            // brings it to 5.
            Assert.Equal(3 + 2, toNet3.Metric);
            // No route is expected to LAN, SOURCE's own network.
            Assert.DoesNotContain(routes, r => r.Destination == "10.0.1.0" || r.Destination == "10.0.4.0");
            // The < operator must rank the metric-3 route ahead of the metric-5 one.
            Assert.True(toNet2 < toNet3);
        }

        [Fact]
        public void ConnectionsStoredWithoutTheirListLoadAsANewCollection()
        {
            SerializationInfo info = new SerializationInfo(typeof(ConnectionCollection), new FormatterConverter());
            // Only the version value is stored and no list entry, which is the case the helper has
            // to fill with a default.
            info.AddValue("ConnectionCollectionSerializationVersion", 2);
            bool defaultCreated;

            object connections = SerializationHelper.DeserializeMissingPlugin(new MissingPlugin { Info = info }, typeof(ConnectionCollection), out defaultCreated);

            // defaultCreated reports that the helper built a fresh ConnectionCollection.
            // Assert.Empty also shows its List is an empty list, not null.
            Assert.True(defaultCreated);
            Assert.Empty(((ConnectionCollection)connections).List);
        }

        [Fact]
        public void HopLimitLetsAPathCrossAsManyRadioNetworksAndNoMore()
        {
            Dijkstra.PlatformServices = new TestHost();

            // a -- w1 -- b -- lan1 -- c -- w2 -- d -- lan2 -- e -- w3, each w a radio network
            Wireless w1 = new Wireless { Name = "W1" }, w2 = new Wireless { Name = "W2" }, w3 = new Wireless { Name = "W3" };
            Network lan1 = Net("LAN1", "10.0.2.0"), lan2 = Net("LAN2", "10.0.4.0");
            Station a = new Station { Name = "A" }, b = new Station { Name = "B" }, c = new Station { Name = "C" }, d = new Station { Name = "D" }, e = new Station { Name = "E" };
            Join(a, w1, "10.0.1.1");
            Join(b, w1, "10.0.1.2");
            Join(b, lan1, "10.0.2.1");
            Join(c, lan1, "10.0.2.2");
            Join(c, w2, "10.0.3.1");
            Join(d, w2, "10.0.3.2");
            Join(d, lan2, "10.0.4.1");
            Join(e, lan2, "10.0.4.2");
            Join(e, w3, "10.0.5.1");

            // The last argument caps how many radio networks a path may cross, as the test's name
            // and asserts show. Each of the seven steps A to W1 to B to LAN1 to C to W2 to D to
            // LAN2 costs 1, so LAN2 gets metric 7 after crossing only W1 and W2.
            Dictionary<object, IConnectionPath> paths = Dijkstra.Perform(a, Dijkstra.UniversalConnections.List, 2);

            // lan2 lies behind two radio networks, w3 would be a third
            Assert.Equal(7, paths[lan2].Metric);
            // Reaching W3 through E would cross a third radio network after W1 and W2, so W3 keeps
            // the unreachable metric.
            Assert.Equal(ConnectionPath.UnreachableMetric, paths[w3].Metric);
        }
    }
}
