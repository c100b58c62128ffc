using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extend the IWaveformStationFeature interface with commonly useful methods
    /// </summary>
    public interface IAbstractStationFeature : TorteMex.PPS.CPA.Contracts.IStationFeature, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml,System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable
    {
        /// <summary>
        /// Can be fired if the feature changes the station it's on.
        /// </summary>
        event EventHandler ExtendedStationChanged;

        /// <summary>
        /// Pre-membership check
        /// </summary>
        /// <param name="network">The network to test membership to</param>
        /// <param name="context">The topology containing the network</param>
        /// <param name="reason">Return parameter for extra information if return value is false</param>
        /// <returns>Return true if membership ok, false if not</returns>
        bool CanBeMemberOfNetwork(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);

        /// <summary>
        /// Pre-removal check.
        /// </summary>
        /// <param name="network">The network to test membership to</param>
        /// <param name="context">The topology containing the network</param>
        /// <param name="reason">Return paramater for extra information if return value is false</param>
        /// <returns>Return true if removal ok, false if not</returns>
        bool CanBeRemovedFromNetwork(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);
    }
}
