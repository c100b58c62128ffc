using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CpaHost;
using TorteMex.PPS.Core;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.RF7800S.Core;

namespace TorteMex.Tests.PPS.FixedFrequency
{
    /// <summary>
    /// The example host (stubs/CpaHost) with the Fixed Frequency/LOS waveform installed and a network NET1 of it; the stations are
    /// the tests' own, which the waveform supports through a parameters file of the tests in its folder.
    /// </summary>
    public sealed class FixedFrequencyHost : IDisposable
    {
        [Serializable]
        public class RF7800STR : AbstractRF7800SStation
        {
            public override object Clone() { return new RF7800STR(); }
            public override void LaunchProgrammer(XmlDocument planData, IProgrammingStatus statusRecipient, IEnumerable<IStation> stationList) { }
        }

        [Serializable]
        public class RF7800MMP : AbstractStation
        {
            public override string FriendlyName { get { return "RF-7800M-MP"; } }
            public override object Clone() { return new RF7800MMP(); }
        }

        [Serializable]
        public class PRC152 : AbstractStation
        {
            public override string FriendlyName { get { return "AN/PRC-152"; } }
            public override object Clone() { return new PRC152(); }
        }

        /// <summary>
        /// An installed product, as the host's plug-in store lists it.
        /// </summary>
        public class Product : IProductIdentifier
        {
            public Product(string name, string version) { FriendlyName = name; Version = version; }
            public string FriendlyName { get; private set; }
            public string Version { get; private set; }
            public IEnumerable<IPlugin> DiscoveredPlugins { get { return new IPlugin[0]; } }
            public IEnumerable<IPlugin> Features { get { return new IPlugin[0]; } }
            public bool IsExportControlled { get { return false; } }
            public IPlatformServiceResolver PlatformServices { set { } }
            public string TargetPlatformVersion { get { return "1.0"; } }
            public event EventHandler StateChanged;
            public void InitializePlugin() { }
            public void OnDeserializationComplete() { }
            public object Clone() { return this; }
        }

        private static readonly object s_lock = new object();
        private static bool s_stationTypesRead;
        private readonly Form m_window = new Form();

        public FixedFrequencyHost(params IPlugin[] installed)
        {
            Services = new PlatformServices(m_window, new VisualHint.SmartPropertyGrid.PropertyGrid());
            Services.Plugins.AddRange(installed);
            Services.Plugins.Add(Install(new RF7800STR()));
            Services.Plugins.Add(Install(new RF7800MMP()));
            Services.Plugins.Add(Install(new PRC152()));
            lock (s_lock)
            {
                // A waveform reads the parameter files of its folder once, when the first of its kind starts.
                string folder = Path.Combine(Path.GetDirectoryName(typeof(FixedFrequencyHost).Assembly.Location), "TorteMex.PPS.Plugin.FixedFrequency");
                string paramsFile = Path.Combine(folder, "TestStations.params");
                if (!s_stationTypesRead)
                {
                    string[] types = { typeof(RF7800STR).FullName, typeof(RF7800MMP).FullName, typeof(PRC152).FullName };
                    File.WriteAllText(paramsFile, "<params radioType=\"" + String.Join(";", types) + "\" radioTypeAssemblies=\"TorteMex.Tests;TorteMex.Tests;TorteMex.Tests\" radioID=\"7S\" />");
                    // A waveform that an earlier test started read the folder without this file: it is read again.
                    foreach (string cache in new[] { "s_cachedEntries", "s_paramsFiles", "s_rulesFiles", "s_cachedParamsFiles" })
                    {
                        ((System.Collections.IDictionary)typeof(AbstractWaveformManager).GetField(cache, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
                    }
                }
                try
                {
                    Services.Plugins.Add(Install(new TorteMex.PPS.Plugin.FixedFrequency.FixedFrequency()));
                }
                finally
                {
                    s_stationTypesRead = true;
                    File.Delete(paramsFile);
                }
            }
            Network = Services.Plan.AddNetwork((IWaveform)Services.Plugins[Services.Plugins.Count - 1], "NET1");
        }

        public PlatformServices Services { get; private set; }
        public Network Network { get; private set; }
        public TorteMex.PPS.Plugin.FixedFrequency.FixedFrequency Preset { get { return (TorteMex.PPS.Plugin.FixedFrequency.FixedFrequency)Network.Preset; } }

        private IPlugin Install(IPlugin plugin)
        {
            Host.Create(plugin, Services);
            return plugin;
        }

        /// <summary>
        /// A station of the plan, made as the host makes it from the installed station plug-in.
        /// </summary>
        public IStation AddStation<T>() where T : IStation
        {
            return Services.Plan.AddStation(Services.StationPlugins.First(plugin => plugin.GetType() == typeof(T)));
        }

        /// <summary>
        /// Asks the waveform, as the host does, before it puts the station into the network.
        /// </summary>
        public bool Join(IStation station, out string reason)
        {
            reason = null;
            bool allowed = Preset.CanAddStationToNetwork(Network, station, Services.Plan.Topology, ref reason);
            if (allowed)
            {
                Network.Add(station);
            }
            return allowed;
        }

        /// <summary>
        /// Picks an option of a list property, as the property grid does.
        /// </summary>
        public void Select(string property, string option)
        {
            StringEnum value = (StringEnum)((StringEnum)Preset.GetStringEnum(property)).Clone();
            value.Value = option;
            Preset.SetProperty(property, value, true);
        }

        public void Dispose()
        {
            m_window.Dispose();
        }
    }
}
