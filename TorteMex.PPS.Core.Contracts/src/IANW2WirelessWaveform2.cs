using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends IANW2WirelessWaveform with the property MaximumMemberStations.
    /// </summary>
    public interface IANW2WirelessWaveform2 : TorteMex.PPS.Core.Contracts.IANW2WirelessWaveform, TorteMex.PPS.Core.Contracts.IANW2Waveform, TorteMex.PPS.Core.Contracts.IANW2IPWaveform, TorteMex.PPS.Core.Contracts.IANW2Waveform2, TorteMex.PPS.Core.Contracts.IAbstractWaveformManager, TorteMex.PPS.CPA.Contracts.IHeterogeneousWaveform, TorteMex.PPS.Core.Contracts.IAbstractWaveform, TorteMex.PPS.CPA.Contracts.IWaveform, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IConfigOption, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IPropertyChanged, IANW2Object
    {
        /// <summary>
        /// Gets the maximum number of stations allowed on this network.
        /// </summary>
        int MaximumMemberStations { get; }
    }
}
