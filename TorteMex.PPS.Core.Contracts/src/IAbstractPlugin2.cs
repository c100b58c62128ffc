using System;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Extends IAbstractPlugin with a method for indicating whether a particular feature should be added to this plugin.
    /// </summary>
    public interface IAbstractPlugin2 : IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable
    {
        /// <summary>
        /// Queries the ExtensionDefinitions and returns true if this manager has no extension definition for pluginType
        /// </summary>
        /// <param name="pluginType">The plugin type of the plugin to hand to this manager for inspection.</param>
        /// <returns>true if this waveform wants to include pluginType; false otherwise</returns>
        bool ShouldAddFeature(TorteMex.PPS.CPA.Contracts.IPlugin pluginType);
    }
}
