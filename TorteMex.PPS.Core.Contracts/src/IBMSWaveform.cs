using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the specialized behavior of the BMS MDR waveform and CSMA macapp.
    /// </summary>
    public interface IBMSWaveform : TorteMex.PPS.Core.Contracts.ITSKConsumer, TorteMex.PPS.Core.Contracts.IHopsetConsumer, IAbstractWaveformManager, IHeterogeneousWaveform, IAbstractWaveform, IWaveform, IDisplayable, INamedPropertySet, IAbstractPlugin, IPlugin, ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IExportableToXml, IDisposable, IReportable, TorteMex.PPS.CPA.Contracts.IConfigOption, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IPropertyChanged, IComsecHelper
    {
        /// <summary>
        /// Returns the current network ID
        /// </summary>
        string NetworkID { get; }

        /// <summary>
        /// Populates the opset for GSN. 
        /// </summary>
        void BuildGroupServerNodeOptionSet();

        /// <summary>
        /// Updates the mac address for the group server node.
        /// </summary>
        void UpdateMacAddressForGSN();

        /// <summary>
        /// Returns the MAC address of the station
        /// </summary>
        /// <param name="station">IStation to lookup.</param>
        /// <returns>Integer representation of the 6-byte mac address.</returns>
        int LookupMacAddress(IStation station);
    }
}
