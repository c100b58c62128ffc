using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends IAbstractStation
    /// </summary>
    public interface IAbstractStation2 : IAbstractStation, TorteMex.PPS.CPA.Contracts.IStation, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.ILinkable, TorteMex.PPS.CPA.Contracts.IConfigOption, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, ICloneable, INotifier, IConfiguration<object>, IConfiguration4, IConfiguration3, IConfiguration2, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IValidator, IResetable, IPropertyCollection, IDeserializationCompleteCallback, IInitializeConfigurationCallback
    {
        /// <summary>
        /// Method to determine if this station can be added to some other station's network (since the call is made on
        /// "this" instead of "this other" -- thus facilitating two station types having a conflict interaction, but not
        /// 1-way.)
        /// </summary>
        /// <param name="network">The network "this" station is being added to</param>
        /// <param name="stationBeingAdded">Some station that is requesting to be added to the 'network'</param>
        /// <param name="context">Holds all networks and stations where the stationBeingAdded is being added</param>
        /// <param name="reason">If return is false, then user will be shown the reason</param>
        /// <returns>True if allowed; False if not</returns>
        bool CanAddOtherStationToNetwork(TorteMex.PPS.CPA.Contracts.INetwork network, TorteMex.PPS.CPA.Contracts.IStation stationBeingAdded, TorteMex.PPS.CPA.Contracts.ITopology context, ref string reason);
    }
}
