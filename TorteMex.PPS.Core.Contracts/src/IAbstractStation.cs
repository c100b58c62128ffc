using System;
using System.Windows.Forms;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends IStation
    /// </summary>
    public interface IAbstractStation : TorteMex.PPS.CPA.Contracts.IStation, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.ILinkable, TorteMex.PPS.CPA.Contracts.IConfigOption, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable
    {
        /// <summary>
        /// Event raised when network is added to this station
        /// </summary>
        event ContainingNetworkAddedEventHandler ContainingNetworkAdded;

        /// <summary>
        /// Event raised when network is removed to this station
        /// </summary>
        event ContainingNetworkRemovedEventHandler ContainingNetworkRemoved;

        /// <summary>
        /// Event raised when station name has been changed
        /// </summary>
        event StationNameChangedEventHandler NameChanged;

        /// <summary>
        /// Set the waveform containing the feature
        /// </summary>
        /// <param name="feature">the waveform station feature</param>
        /// <param name="source">the waveform containing that feature</param>
        void SetFeatureSource(TorteMex.PPS.CPA.Contracts.IWaveformStationFeature feature, TorteMex.PPS.CPA.Contracts.IWaveform source);

        /// <summary>
        /// Remove a waveform station feature, nulling the feature source as well.
        /// </summary>
        /// <param name="feature">the feature to remove</param>
        /// <param name="source">the source waveform that contains the waveform station feature</param>
        void RemoveWaveformStationFeature(IWaveformStationFeature feature, IWaveform source);

        /// <summary>
        /// IsTemplate property for all stations
        /// </summary>
        bool IsTemplate
        {
            // This is read-only here, so stations cannot be switched between template and real
            // through this interface. Membership and topology checks such as
            // CanAddStationToNetwork can use it to treat template stations differently from real
            // ones.
            get;
        }

        /// <summary>
        /// Call back to the Station to get the maximum name length.
        /// </summary>
        /// <param name="allowedCharacters">Any character not in this set will be removed.</param>
        /// <param name="casing">The casing to enforce</param>
        /// <param name="minLength">The smallest allowed string (excluding null/empty)#</param>
        /// <param name="maxLength">The maximum string length (characters).</param>
        void GetNameRestrictions(out string allowedCharacters, out CharacterCasing casing, out int minLength, out int maxLength);

        /// <summary>
        /// A property to set the platform service resolver(PSR)
        /// </summary>
        IPlatformServiceResolver PlatformServices
        {
            // IAbstractStation declares PlatformServices again with the same type as
            // IAbstractPlugin. An implementing class can satisfy both with one property. If it
            // implements either one explicitly, both declarations must return the same resolver,
            // or callers will see different services depending on which interface they cast to.
            get;
            // Setting the resolver on a station does not reach its features through this contract.
            // Features derive from IAbstractPlugin and have their own PlatformServices, which must
            // be assigned separately.
            set;
        }

        /// <summary>
        /// Call back to the Station to get the Network Description Restrictions
        /// </summary>
        /// <param name="preset">An IWaveform that can be checked for validity.</param>
        /// <param name="allowedCharacters">Any character not in this set will be removed.</param>
        /// <param name="casing">The casing to enforce</param>
        /// <param name="minLength">The smallest allowed string (excluding null/empty)#</param>
        /// <param name="maxLength">The maximum string length (characters).</param>
        void GetNetworkDescriptionRestrictions(IWaveform preset, out string allowedCharacters, out CharacterCasing casing, out int minLength, out int maxLength);

        /// <summary>
        /// Call back to the Station to get the Network Name Restrictions.
        /// </summary>
        /// <param name="preset">An IWaveform that can be checked for validity.</param>
        /// <param name="allowedCharacters">Any character not in this set will be removed.</param>
        /// <param name="casing">The casing to enforce</param>
        /// <param name="minLength">The smallest allowed string (excluding null/empty)#</param>
        /// <param name="maxLength">The maximum string length (characters).</param>
        void GetNetworkNameRestrictions(IWaveform preset, out string allowedCharacters, out CharacterCasing casing, out int minLength, out int maxLength);

        /// <summary>
        /// Method To determine if a network can be added to a topology
        /// </summary>
        /// <param name="network">Being added to context</param>
        /// <param name="context">Holds the group of networks and stations where the network is being added</param>
        /// <param name="reason">If return is false, then user will be shown this reason.</param>
        /// <returns>True if allowed; false if not</returns>
        bool CanAddNetworkToTopology(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);

        /// <summary>
        /// Method to determine it a station can be added to a topology
        /// </summary>
        /// <param name="network">The network being added to the context</param>
        /// <param name="context">Holds the group of network and stations where this station is being added.</param>
        /// <param name="reason">If return is false, then user will be shown the reason</param>
        /// <returns>True if allowed; False if not</returns>
        bool CanAddStationToTopology(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);

        /// <summary>
        /// Method to determine if this station can be added to a network
        /// </summary>
        /// <param name="network">The network this station is being added to</param>
        /// <param name="context">Holds all networks and stations where the station is being added.</param>
        /// <param name="reason">If return is false, then user will be shown the reason</param>
        /// <returns>True if allowed; False if not</returns>
        bool CanAddStationToNetwork(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);

    }
}
