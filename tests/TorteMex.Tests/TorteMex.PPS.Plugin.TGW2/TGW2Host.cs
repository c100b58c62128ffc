using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CpaHost;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.Tests.PPS.FixedFrequency;

namespace TorteMex.Tests.PPS.TGW2
{
    /// <summary>
    /// The example host (stubs/CpaHost) with the TGW2 waveform installed (its features from its folder) and a network NET1 of it;
    /// the stations are the Fixed Frequency tests' RF-7800S, which the waveform supports through a parameters file of the tests.
    /// </summary>
    public sealed class TGW2Host : IDisposable
    {
        private static readonly object s_lock = new object();
        private static bool s_stationTypesRead;
        private readonly Form m_window = new Form();

        public TGW2Host()
        {
            Services = new PlatformServices(m_window, new VisualHint.SmartPropertyGrid.PropertyGrid());
            Services.Plugins.Add(Install(new FixedFrequencyHost.RF7800STR()));
            lock (s_lock)
            {
                // A waveform reads the parameter files of its folder once, when the first of its kind starts.
                string folder = Path.Combine(Path.GetDirectoryName(typeof(TGW2Host).Assembly.Location), "TorteMex.PPS.Plugin.TGW2");
                string paramsFile = Path.Combine(folder, "TestStations.params");
                if (!s_stationTypesRead)
                {
                    File.WriteAllText(paramsFile, "<params radioType=\"" + typeof(FixedFrequencyHost.RF7800STR).FullName + "\" radioTypeAssemblies=\"TorteMex.Tests\" radioID=\"7S\" />");
                }
                try
                {
                    Services.Plugins.Add(Install(new TorteMex.PPS.Plugin.TGW2.TGW2()));
                }
                finally
                {
                    s_stationTypesRead = true;
                    File.Delete(paramsFile);
                }
            }
            Network = Services.Plan.AddNetwork((IWaveform)Services.Plugins.Last(), "NET1");
        }

        public PlatformServices Services { get; private set; }
        public Network Network { get; private set; }
        public TorteMex.PPS.Plugin.TGW2.TGW2 Preset { get { return (TorteMex.PPS.Plugin.TGW2.TGW2)Network.Preset; } }

        public IWaveformFeature Feature(string typeName)
        {
            return (IWaveformFeature)Preset.Features.Single(feature => feature.GetType().Name == typeName);
        }

        private IPlugin Install(IPlugin plugin)
        {
            Host.Create(plugin, Services);
            return plugin;
        }

        /// <summary>
        /// Two stations of the plan, made from the installed station plug-in and put into the network, as the host does.
        /// </summary>
        public void AddTwoStations()
        {
            for (int i = 0; i < 2; i++)
            {
                IStation station = Services.Plan.AddStation(Services.StationPlugins.Single());
                string reason = null;
                if (!Preset.CanAddStationToNetwork(Network, station, Services.Plan.Topology, ref reason))
                {
                    throw new InvalidOperationException(reason);
                }
                Network.Add(station);
            }
        }

        /// <summary>
        /// Clicks "..." of the network's Data/Voice property, as the property grid does (its UITypeEditor), and works the form
        /// that opens with the given action.
        /// </summary>
        public void EditDataVoice(Action<Form> work)
        {
            object dataVoice = Preset.GetProperty("DataVoice");
            UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetEditor(dataVoice, typeof(UITypeEditor));
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.GetType().Name == "DataVoiceForm" && open.Visible);
                if (form != null)
                {
                    timer.Stop();
                    work(form);
                }
            };
            timer.Start();
            editor.EditValue(null, null, dataVoice);
            timer.Dispose();
        }

        /// <summary>
        /// A control of a form by its name.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public void Dispose()
        {
            m_window.Dispose();
        }
    }
}
