using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes a <see cref="TorteMex.PPS.CPA.Contracts.IHeterogeneousWaveform">IHeterogeneousWaveform</see> manager
    /// with a Metric property.
    /// </summary>
    public interface IANW2Waveform2 : TorteMex.PPS.Core.Contracts.IAbstractWaveformManager, TorteMex.PPS.CPA.Contracts.IHeterogeneousWaveform, TorteMex.PPS.Core.Contracts.IAbstractWaveform, TorteMex.PPS.CPA.Contracts.IWaveform, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IConfigOption, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IPropertyChanged, IANW2Object
    {
        /// <summary>
        /// Gets the metric of this waveform.
        /// </summary>
        int Metric { get; }
        /// <summary>
        /// Adds a connection between the provided station and waveform.
        /// </summary>
        /// <param name="station">Station to connect</param>
        /// <param name="waveform">Waveform to connect</param>
        void AddConnection(TorteMex.PPS.Core.Contracts.IANW2Station2 station, TorteMex.PPS.Core.Contracts.IANW2Waveform2 waveform);
    }
}
