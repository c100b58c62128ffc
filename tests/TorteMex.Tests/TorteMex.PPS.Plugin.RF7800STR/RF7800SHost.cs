using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CpaHost;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.Tests.PPS.Plugin.RF7800S
{
    /// <summary>
    /// The example host (stubs/CpaHost) with the RF-7800S TR and VR station plug-ins and the Fixed Frequency/LOS waveform installed,
    /// and a plan of a TR and a VR station in a network NETA; the notifications it was given.
    /// </summary>
    public sealed class RF7800SHost : IDisposable
    {
        private readonly Form m_window = new Form();

        public RF7800SHost()
        {
            Services = new PlatformServices(m_window, new VisualHint.SmartPropertyGrid.PropertyGrid());
            Services.Notified += Notifications.Add;
            foreach (IPlugin plugin in new IPlugin[] { new TorteMex.PPS.Plugin.RF7800STR.RF7800STR(), new TorteMex.PPS.Plugin.RF7800SVR.RF7800SVR(),
                new TorteMex.PPS.Plugin.FixedFrequency.FixedFrequency() })
            {
                Host.Create(plugin, Services);
                Services.Plugins.Add(plugin);
            }
            TR = Services.Plan.AddStation(Services.StationPlugins.ElementAt(0));
            VR = Services.Plan.AddStation(Services.StationPlugins.ElementAt(1));
            Network network = Services.Plan.AddNetwork(Services.Plugins.OfType<IWaveform>().Single(), "NETA");
            network.Add(TR);
            network.Add(VR);
        }

        public PlatformServices Services { get; private set; }
        public IStation TR { get; private set; }
        public IStation VR { get; private set; }
        public List<string> Notifications { get; } = new List<string>();

        /// <summary>
        /// Selects an option of the network's preset, as the grid does.
        /// </summary>
        public void Select(string property, string option)
        {
            TorteMex.PPS.Plugin.FixedFrequency.FixedFrequency preset = (TorteMex.PPS.Plugin.FixedFrequency.FixedFrequency)Services.Plan.PlanNetworks.Single().Preset;
            TorteMex.PPS.Core.StringEnum value = (TorteMex.PPS.Core.StringEnum)((TorteMex.PPS.Core.StringEnum)preset.GetStringEnum(property)).Clone();
            value.Value = option;
            preset.SetProperty(property, value, true);
        }

        /// <summary>
        /// Waits up to the seconds given (a minute if none) for what the function finds.
        /// </summary>
        public static T Find<T>(Func<T> find, int seconds = 60) where T : class
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                T found = find();
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException(typeof(T).Name);
        }

        /// <summary>
        /// The control's children and theirs, all the way down.
        /// </summary>
        public static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }

        /// <summary>
        /// Runs the job on a thread of its own (its dialogs are modal) and hands back the thread.
        /// </summary>
        public static Thread Start(ThreadStart job)
        {
            Thread thread = new Thread(job);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        public void Dispose()
        {
            m_window.Dispose();
        }
    }
}
