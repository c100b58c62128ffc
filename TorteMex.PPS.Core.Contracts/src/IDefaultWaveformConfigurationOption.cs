/*
 * A cloneable option holding a name prefix and an abstract waveform.
 */
using System;

namespace TorteMex.PPS.Core.Contracts {
    public interface IDefaultWaveformConfigurationOption : IConfigurationOption, ICloneable {        
        string NamePrefix { get; set; }
        IAbstractWaveform Waveform { get; set; }
    }
}
