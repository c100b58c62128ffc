using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extend IStationFeature with more methods for adding network membership behavior
    /// </summary>
    public interface IAbstractWaveformStationFeature : TorteMex.PPS.CPA.Contracts.IWaveformStationFeature, IAbstractStationFeature, TorteMex.PPS.CPA.Contracts.IStationFeature, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable
    {
        /// <summary>
        /// Should only be accessible when called by the Waveform.
        /// We will likely enforce this in a future version of VEXpress.
        /// </summary>
        /// <param name="waveform">The waveform that received the event, typically this</param>
        void HandleAssociatedNetworkSet(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IWaveform waveform);

        /// <summary>
        /// Exposes behavior to evaluate whether or not a station can be added to the topology.
        /// </summary>
        /// <param name="network">IStation being added</param>
        /// <param name="station">INetwork containing the feature about to be added to the topology.</param>
        /// <param name="context">ITopology passed in by the VExpress caller that can be used to limit scope.</param>
        /// <param name="reason">If the function returns false, a reason for the failure can be provided to the user.</param>
        /// <returns>Whether or not this feature will allow the addition of a new station to the network.</returns>
        bool CanStationBeMemberOfNetwork(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IStation station, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);

        /// <summary>
        /// Verifies that the feature permits the station to be removed from the network.
        /// </summary>
        /// <param name="network">INetwork containing this feature and being about to be allowed to delete the station.</param>
        /// <param name="station">IStation being deleted from the network.</param>
        /// <param name="context">ITopology passed in to limit scope of execution.</param>
        /// <param name="reason">If return is false, then a reason can be provided to the user.</param>
        bool CanStationBeRemovedFromNetwork(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IStation station, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);
    }
}
