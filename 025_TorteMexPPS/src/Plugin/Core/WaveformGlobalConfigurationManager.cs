using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// The global configuration of a waveform: its features that change a configuration attribute
    /// across the network (IWaveformGlobalConfiguration), kept tied to the waveform and to the
    /// host's services.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WaveformGlobalConfigurationManager
    {
        private readonly AbstractWaveformManager m_waveform;

        public WaveformGlobalConfigurationManager(AbstractWaveformManager waveform)
        {
            if (waveform == null)
            {
                throw new ArgumentNullException("waveform");
            }
            m_waveform = waveform;
        }

        /// <summary>
        /// The waveform's global configuration features.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<IWaveformGlobalConfiguration> Configurations
        {
            get { return m_waveform.Features.OfType<IWaveformGlobalConfiguration>().ToArray(); }
        }

        /// <summary>
        /// Hands the host's services to each global configuration.
        /// </summary>
        [Browsable(false)]
        public IPlatformServiceResolver PlatformServices
        {
            set
            {
                foreach (IWaveformGlobalConfiguration configuration in Configurations)
                {
                    configuration.PlatformServices = value;
                }
            }
        }

        /// <summary>
        /// Ties each global configuration to the waveform, for example after loading.
        /// </summary>
        public void InitializePlugin()
        {
            foreach (IWaveformGlobalConfiguration configuration in Configurations)
            {
                configuration.AssociatedWaveform = m_waveform;
            }
        }

        public override string ToString()
        {
            return string.Join(", ", Configurations.Select(c => c.FriendlyName).ToArray());
        }
    }
}
