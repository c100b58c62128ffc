// Stands in for the PPS host program (the planning application that loads the PPS plug-ins; not in the tree):
// its plan (topology, networks, stations, plan data), kept by the plug-ins' own serialization, and the plan's XML, written
// and read by the plug-ins themselves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

namespace CpaHost
{
    public class Plan : IDataManager
    {
        private readonly PlatformServices m_services;
        private readonly Dictionary<string, ICommunicationPlanData> m_data = new Dictionary<string, ICommunicationPlanData>();

        public Plan(PlatformServices services)
        {
            m_services = services;
            Topology = new Topology { Name = "Topology 1" };
        }

        public Topology Topology { get; private set; }
        public IEnumerable<IStation> PlanStations { get { return Topology.StationList; } }
        public IEnumerable<INetwork> PlanNetworks { get { return Topology.NetworkList; } }
        public IEnumerable<ITopology> PlanTopologies { get { return new ITopology[] { Topology }; } }
        private List<IPlugin> PlanPlugins { get { return PlanStations.Concat<IPlugin>(PlanNetworks.Select(network => network.Preset)).ToList(); } }

        public bool Contains(string key) { return m_data.ContainsKey(key); }
        public void Add(string key, ICommunicationPlanData data) { m_data[key] = data; }
        public ICommunicationPlanData Find(string key) { return Contains(key) ? m_data[key] : null; }
        public void Remove(string key) { m_data.Remove(key); }

        /// <summary>
        /// A small plan: a station of each station plug-in, and a network of each waveform plug-in holding them all.
        /// </summary>
        public void Build()
        {
            List<IStation> stations = m_services.StationPlugins.Select(template => AddStation(template)).ToList();
            foreach (IWaveform template in m_services.Plugins.OfType<IWaveform>())
            {
                Network network = AddNetwork(template, "NET" + (Topology.NetworkList.Count + 1));
                stations.ForEach(station => Join(network, station));
            }
        }

        public IStation AddStation(IStation template)
        {
            IStation station = (IStation)template.Clone();
            Host.Create(station, m_services);
            Topology.StationList.Add(station);
            return station;
        }

        public Network AddNetwork(IWaveform template, string name)
        {
            IWaveform preset = (IWaveform)template.Clone();
            Network network = new Network { Name = name, Preset = preset };
            // the host tells the waveform which network it is the preset of, before it starts it: the waveform's features
            // (made as it starts) follow the keys of the plan only when the waveform belongs to a network
            Host.Call(preset, "SetAssociatedNetwork", network);
            Host.Create(preset, m_services);
            Topology.NetworkList.Add(network);
            return network;
        }

        /// <summary>
        /// Puts the station into the network when the station and the network's waveform allow it (their
        /// CanAddStationToNetwork, with the plan as context); a refusal is a notification with the reason.
        /// </summary>
        public bool Join(Network network, IStation station)
        {
            object[] asked = { network, Topology, null };
            bool allowed = Host.Ask(station, "CanAddStationToNetwork", asked);
            if (allowed)
            {
                asked = new object[] { network, station, Topology, null };
                allowed = Host.Ask(network.Preset, "CanAddStationToNetwork", asked);
            }
            if (allowed)
            {
                network.Add(station);
            }
            else
            {
                m_services.AddNotification(station, "refused by " + network.Name + ": " + asked[asked.Length - 1], UserNotificationMessageType.Warning);
            }
            return allowed;
        }

        /// <summary>
        /// Keeps the plan as the host does, by serialization: the topology with its stations and networks (each network's
        /// preset and members), the plan data of the data manager, the keys and the names in use (unique-name registries).
        /// </summary>
        public void Save(Stream stream)
        {
            new BinaryFormatter().Serialize(stream, new object[] { Topology, m_data, m_services.KeyManager.Keys.ToList(), m_services.Registries });
        }

        /// <summary>
        /// Reads a kept plan in place of this one: the types are bound by CPASerializationBinder, which asks the installed
        /// plug-ins (BindToType, RebindToType) for those it does not find; the keys and the names in use become the kept
        /// plan's (the old plan is closed first: its plug-ins are disposed, which lets go of the key manager, then its keys are
        /// removed), then each plug-in of the plan gets the host's services and, once all have
        /// them, OnDeserializationComplete.
        /// </summary>
        public void Load(Stream stream)
        {
            CPASerializationBinder binder = new CPASerializationBinder();
            binder.BindType += (sender, e) => e.BindedType = Bind("BindToType", e);
            binder.RebindType += (sender, e) => e.BindedType = Bind("RebindToType", e);
            object[] saved = (object[])new BinaryFormatter { Binder = binder }.Deserialize(stream);
            PlanPlugins.OfType<IDisposable>().ToList().ForEach(plugin => plugin.Dispose());
            KeyManager keys = (KeyManager)m_services.KeyManager;
            keys.Keys.ToList().ForEach(keys.RemoveKey);
            foreach (Tek key in (List<ITEK>)saved[2])
            {
                keys.AddKey(key.Name, key.KeyType, key.Description, key.Value, key.EffectiveDate, key.ExpirationDate);
            }
            Register((Dictionary<string, UniqueEntryRegistry>)saved[3]);
            Topology = (Topology)saved[0];
            m_data.Clear();
            foreach (KeyValuePair<string, ICommunicationPlanData> data in (Dictionary<string, ICommunicationPlanData>)saved[1])
            {
                m_data.Add(data.Key, data.Value);
            }
            List<IPlugin> plugins = PlanPlugins;
            plugins.ForEach(plugin => plugin.PlatformServices = m_services);
            plugins.ForEach(plugin => plugin.OnDeserializationComplete());
        }

        /// <summary>
        /// The names in use become those of the plan that takes the place of this one (none of this plan's stay); each
        /// registry stays the one the plug-ins hold.
        /// </summary>
        private void Register(Dictionary<string, UniqueEntryRegistry> names)
        {
            foreach (string name in names.Keys.Union(m_services.Registries.Keys).ToList())
            {
                ((UniqueEntryRegistry)m_services.GetRegistry(name)).Replace(names.ContainsKey(name) ? names[name] : new UniqueEntryRegistry());
            }
        }

        private Type Bind(string method, BindTypeEventArgs e)
        {
            return m_services.Plugins.Select(plugin => Host.Call(plugin, method, e.AssemblyName, e.TypeName)).OfType<Type>().FirstOrDefault();
        }

        /// <summary>
        /// The plan's XML (/Plan/Stations/Station, /Plan/Networks/Network, /Plan/Keys/Key with the keys' values, tagged 1, 2 ...): each plug-in writes its own part (ToXml).
        /// </summary>
        public XmlDocument ToXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement plan = (XmlElement)doc.AppendChild(doc.CreateElement("Plan"));
            Append(plan, "Name", Topology.Name);
            XmlElement stations = Append(plan, "Stations", null);
            foreach (IStation station in PlanStations)
            {
                if (station is IExportableToXml)
                {
                    ((IExportableToXml)station).ToXml(stations);
                }
                else
                {
                    XmlElement element = Append(stations, "Station", null);
                    Append(element, "Name", station.Name);
                    Append(element, "RadioType", station.FriendlyName);
                }
            }
            XmlElement networks = Append(plan, "Networks", null);
            XmlElement keys = Append(plan, "Keys", null);
            foreach (Tek key in m_services.KeyManager.Keys.OfType<Tek>())
            {
                XmlElement element = Append(keys, "Key", key.Value);
                element.SetAttribute("name", key.Name);
                element.SetAttribute("tag", (keys.ChildNodes.Count).ToString());
                element.SetAttribute("type", key.KeyType.ToString());
                element.SetAttribute("effective", XmlConvert.ToString(key.EffectiveDate, XmlDateTimeSerializationMode.Unspecified));
                element.SetAttribute("expiration", XmlConvert.ToString(key.ExpirationDate, XmlDateTimeSerializationMode.Unspecified));
            }
            foreach (INetwork network in PlanNetworks)
            {
                XmlElement element = Append(networks, "Network", null);
                element.SetAttribute("Waveform", network.Preset.FriendlyName);
                Append(element, "Name", network.Name);
                XmlElement members = Append(element, "Members", null);
                foreach (IStation station in network.MemberStations)
                {
                    Append(members, "Name", station.Name);
                }
                (network.Preset as IExportableToXml)?.ToXml(element);
            }
            return doc;
        }

        /// <summary>
        /// Rebuilds the plan from its XML in place of this one (whose names are no longer in use): a station or network of the
        /// plug-in named there, which reads its own part (FromXml).
        /// </summary>
        public void FromXml(XmlDocument doc)
        {
            Register(new Dictionary<string, UniqueEntryRegistry>());
            Topology = new Topology { Name = doc.SelectSingleNode("/Plan/Name").InnerText };
            foreach (XmlElement key in doc.SelectNodes("/Plan/Keys/Key"))
            {
                if (!m_services.KeyManager.Keys.Any(other => other.Name == key.GetAttribute("name")))
                {
                    m_services.KeyManager.AddKey(key.GetAttribute("name"), (TEKType)Enum.Parse(typeof(TEKType), key.GetAttribute("type")), null,
                        key.InnerText, XmlConvert.ToDateTime(key.GetAttribute("effective"), XmlDateTimeSerializationMode.Unspecified),
                        XmlConvert.ToDateTime(key.GetAttribute("expiration"), XmlDateTimeSerializationMode.Unspecified));
                }
            }
            foreach (XmlElement element in doc.SelectNodes("/Plan/Stations/Station"))
            {
                string type = element.SelectSingleNode("RadioType").InnerText;
                IStation template = m_services.StationPlugins.FirstOrDefault(plugin => plugin.FriendlyName == type);
                if (template == null)
                {
                    m_services.AddNotification(this, "No station plug-in " + type + " is installed.", UserNotificationMessageType.Error);
                    continue;
                }
                IStation station = AddStation(template);
                ReadXml(station, element);
            }
            foreach (XmlElement element in doc.SelectNodes("/Plan/Networks/Network"))
            {
                string type = element.GetAttribute("Waveform");
                IWaveform template = m_services.Plugins.OfType<IWaveform>().FirstOrDefault(plugin => plugin.FriendlyName == type);
                if (template == null)
                {
                    m_services.AddNotification(this, "No waveform plug-in " + type + " is installed.", UserNotificationMessageType.Error);
                    continue;
                }
                Network network = AddNetwork(template, element.SelectSingleNode("Name").InnerText);
                ReadXml(network.Preset, element.SelectSingleNode("Preset") ?? element);
                foreach (XmlNode name in element.SelectNodes("Members/Name"))
                {
                    IStation station = PlanStations.FirstOrDefault(s => String.Equals(s.Name, name.InnerText, StringComparison.OrdinalIgnoreCase));
                    if (station != null)
                    {
                        Join(network, station);
                    }
                }
            }
        }

        private void ReadXml(IPlugin plugin, XmlNode node)
        {
            object read = Host.Call(plugin, "FromXml", node);
            if (read is bool && !(bool)read)
            {
                m_services.AddNotification(plugin, "Its part of the plan was not read completely.", UserNotificationMessageType.Warning);
            }
        }

        private static XmlElement Append(XmlElement parent, string name, string text)
        {
            XmlElement element = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            if (text != null)
            {
                element.InnerText = text;
            }
            return element;
        }
    }

    [Serializable]
    public class Topology : ITopology
    {
        public string Name { get; set; }
        public bool IsConnectivity { get { return false; } }
        public List<Network> NetworkList { get; } = new List<Network>();
        public List<IStation> StationList { get; } = new List<IStation>();
        public IEnumerable<INetwork> Networks { get { return NetworkList; } }
        public IEnumerable<IStation> Stations { get { return StationList; } }
        public override string ToString() { return Name; }
    }

    /// <summary>
    /// A network of the plan: its stations and the waveform (preset) they share.
    /// </summary>
    [Serializable]
    public class Network : INetwork
    {
        private readonly List<IStation> m_stations = new List<IStation>();

        public string Name { get; set; }
        public string Description { get; set; } = "";
        public IWaveform Preset { get; set; }
        public IEnumerable<IStation> MemberStations { get { return m_stations; } }
        [field: NonSerialized] public event StationAddedEventHandler StationAdded;
        [field: NonSerialized] public event StationRemovedEventHandler StationRemoved;
        [field: NonSerialized] public event NetworkMembershipEventHandler MultipleStationAdded;
        [field: NonSerialized] public event NetworkMembershipEventHandler MultipleStationRemoved;
        [field: NonSerialized] public event EventHandler StateChanged;

        public void Add(IStation station)
        {
            m_stations.Add(station);
            Host.Call(station, "AddContainingNetwork", this);
            StationAdded?.Invoke(this, station);
        }

        public void Remove(IStation station)
        {
            if (m_stations.Remove(station))
            {
                Host.Call(station, "RemoveContainingNetwork", this);
                StationRemoved?.Invoke(this, station);
            }
        }

        public IEnumerable<IPlugin> DiscoveredPlugins { get { return new IPlugin[0]; } }
        public IEnumerable<IPlugin> Features { get { return new IPlugin[0]; } }
        public string FriendlyName { get { return "Network"; } }
        public bool IsExportControlled { get { return false; } }
        public IPlatformServiceResolver PlatformServices { set { } }
        public string TargetPlatformVersion { get { return Host.Version; } }
        public string Version { get { return Host.Version; } }
        public void InitializePlugin() { }
        public void OnDeserializationComplete() { }
        public object Clone() { return new Network { Name = Name, Description = Description, Preset = Preset }; }
        public override string ToString() { return Name + " (" + Preset.FriendlyName + ")"; }
    }
}
