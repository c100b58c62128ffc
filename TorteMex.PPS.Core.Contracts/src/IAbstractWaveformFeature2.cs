using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes properties needed for AbstractWaveformFeature2, which extends AbstractWaveformFeature.
    /// </summary>
    public interface IAbstractWaveformFeature2 : TorteMex.PPS.Core.Contracts.IAbstractWaveformFeature, TorteMex.PPS.CPA.Contracts.IWaveformFeature, INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable
    {
        /// <summary>
        /// Gets or sets whether or not this feature was newly added while reading an old CWR
        /// </summary>
        bool IsNewFeatureAddedOnDeserialization { get; set; }
    }
}
