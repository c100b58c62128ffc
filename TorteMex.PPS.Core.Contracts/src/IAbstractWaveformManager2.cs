using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes additional methods and events to the IAbstractWaveformManager.
    /// </summary>
    public interface IAbstractWaveformManager2 : TorteMex.PPS.CPA.Contracts.IHeterogeneousWaveform, TorteMex.PPS.Core.Contracts.IAbstractWaveformManager, TorteMex.PPS.Core.Contracts.IAbstractWaveform, TorteMex.PPS.CPA.Contracts.IWaveform, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IConfigOption, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IPropertyChanged
    {
        /// <summary>
        /// This event will be fired when the Rollback() method is invoked.
        /// </summary>
        event EventHandler OnRollback;

        /// <summary>
        /// Gets whether or not the waveform is still in the midst of initialization rules.
        /// </summary>
        bool ExecutingInitializationRules { get; }

        /// <summary>
        /// Tests for visibility of an object.
        /// The object is visible unless hidden, hidden-by-rule, or hidden-by-default
        /// </summary>
        /// <param name="items">One or more items to test</param>
        bool IsVisible(params string[] items);

        /// <summary>
        /// Sets the applicability of property propertyName
        /// </summary>
        /// <param name="propertyName">Property name to set</param>
        /// <param name="applicable">Applicable property value to set</param>
        void SetApplicable(string propertyName, bool applicable);
    }
}
