using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes additional methods and properties on top of the IAbstractWaveform interface that are useful in defining waveforms.
    /// </summary>
    public interface IAbstractWaveform2 : TorteMex.PPS.Core.Contracts.IAbstractWaveform, TorteMex.PPS.CPA.Contracts.IWaveform, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IConfigOption
    {
        /// <summary>
        /// Determines whether or not the waveform strictly requires a preset.
        /// </summary>
        bool RequiresPreset { get; }
    }
}
