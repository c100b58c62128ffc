using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE
    /// </summary>
    [System.Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface IBaseContact : IConfiguration4, IConfiguration3, IConfiguration2, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IValidator, IResetable, IPropertyCollection, IDeserializationCompleteCallback, IInitializeConfigurationCallback
    {
        /// <summary>
        /// Gets UserCreated property of a user contact
        /// </summary>
        bool UserCreated { get;}

        /// <summary>
        /// Gets or sets the contact name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets contact type
        /// </summary>
        IBaseContactType BaseContactType { get;}
    }
}
