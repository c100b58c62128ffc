using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends the IPlugin interface with generally useful operations.
    /// </summary>
    public interface IAbstractPlugin : TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable
    {
        /// <summary>
        /// Add the feature to this plugin's internal list.
        /// </summary>
        /// <param name="feature">Feature to add</param>
        void AddFeature(TorteMex.PPS.CPA.Contracts.IPlugin feature);

        /// <summary>
        /// Checks if a new Plugin should be added to this object given its targetPluginType
        /// by checking all the '<PluginType, ReplacementPluginType>' pair defined for this
        /// plugin at time of the call if targetPluginType is in the set.
        /// If it is, then return false; otherwise, return true.
        /// This method is a wrapper for ShouldInsertFeature(Type) for better readability.
        /// </summary>
        bool ShouldInsertFeature(TorteMex.PPS.CPA.Contracts.IPlugin targetPluginType);

        /// <summary>
        /// Create the resource manager
        /// </summary>
        void CreateResourceManager();

        /// <summary>
        /// Check whether the additional products are installed
        /// </summary>
        /// <param name="productName">Product Name</param>
        /// <returns>Returns product exists or not</returns>
        bool IsProductInstalled(string productName);

        /// <summary>
        /// A property for the service resolver
        /// </summary>
        TorteMex.PPS.CPA.Contracts.IPlatformServiceResolver PlatformServices
        {
            // Any plugin can swap the resolver at runtime through this setter. Callers should read
            // it at the point of use rather than cache it, so they never hold a resolver that was
            // later replaced.
            get;
            // Nothing in this contract says when the setter is called relative to
            // CreateResourceManager or IsProductInstalled. Code that needs platform services
            // should allow for the value not being set yet.
            set;
        }
    }
}
