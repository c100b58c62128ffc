using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes an interface to waveform types enabling the waveform to check whether or not 
    /// stations can be added to the network.
    /// </summary>
    public interface IAbstractWaveform : TorteMex.PPS.CPA.Contracts.IWaveform, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IConfigOption
    {
        /// <summary>
        /// This event will be fired when the waveform's associated network is set or changed.
        /// </summary>
        event TorteMex.PPS.Core.Contracts.AssociatedNetworkSetEventHandler AssociatedNetworkSet;

        /// <summary>
        /// Gets whether or not this waveform represents a template rather than an actual element
        /// of the network.
        /// </summary>
        bool IsTemplate { get; }

        /// <summary>
        /// Determines whether or not the waveform will allow the addition of a network to the topology.
        /// </summary>
        /// <param name="network">INetwork containing the waveform about to be added to the topology.</param>
        /// <param name="station">IStation hosting the waveform</param>
        /// <param name="context">ITopology passed in by the VExpress caller that can be used to limit scope</param>
        /// <param name="reason">If the function returns false, a reason for the failure can be provided to the user.</param>
        /// <returns>Whether or not this waveform will allow the addition of a new network.</returns>
        bool CanAddNetworkToTopology(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IStation station, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);

        /// <summary>
        /// Evaluates whether or not a station can be added to the topology.
        /// </summary>
        /// <param name="network">INetwork to which IStation station is being added.</param>
        /// <param name="station">IStation being added.</param>
        /// <param name="context">ITopology passed in by VExpress ot limit scope.</param>
        /// <param name="reason">If false, an explanation can be provided to the user.</param>
        /// <returns>Whether or not the waveform allows the addition.</returns>
        bool CanAddStationToTopology(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IStation station, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);

        /// <summary>
        /// Allows the waveform to validate that the network supports the station's membership.
        /// </summary>
        /// <param name="network">INetwork to which the station is being added.</param>
        /// <param name="station">IStation being added to the network.</param>
        /// <param name="context">ITopology passed in by the VEXpress layer to limit scope.</param>
        /// <param name="reason">If false, a reason for rejection can be provided to the user.</param>
        /// <returns>Whether or not this station can be a member of the network.</returns>
        bool CanAddStationToNetwork(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IStation station, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);
    }
}
