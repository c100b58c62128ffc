using TorteMex.PPS.CPA.Contracts;
using System.Xml.Serialization;
using System;

namespace TorteMex.PPS.Core.Contracts
{

    /// <summary>
    /// A conveyance that can change a global configuration attribute in a network.
    /// </summary>
    public interface IWaveformGlobalConfiguration : IPlugin, ICloneable
    {
        /// <summary>
        /// Returns and sets the waveform with which this configuration is associated.
        /// </summary>
        /// <seealso cref="TorteMex.PPS.Core.Contracts.IAbstractWaveformManager"/>
        TorteMex.PPS.Core.Contracts.IAbstractWaveformManager AssociatedWaveform { get; set; }


    }
}
