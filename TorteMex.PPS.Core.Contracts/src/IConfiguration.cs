/*
 * A stack of configuration contracts, each numbered version extending the one before. The base
 * joins serialization, deserialization callback, property display, dynamic attributes, rules, XML
 * export, disposal and reporting, and adds a property-change event, rule entry points and report
 * data. Later versions add validation, reset, property collection and completion hooks; then
 * sub-property events and type binding by assembly and type name; then an untyped parent; then
 * ancestor lookup and property descriptions.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IConfiguration : ISerializable, IDeserializationCallback, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IExportableToXml, IDisposable, IReportable
    {
        event PropertyValueChangedEventHandler PropertyValueChanged;
        ResourceManager ResourceManager { set; get; }
        IConfiguration[] SubConfigurations { get; }
        bool IsClone { get; }
        void ExecuteInitializationRules();
        void ExecuteRules(string modifiedPropertyName);
        List<KeyValuePair<string, string>> GenerateReportableNameValuePairs();
        List<string[]> GenerateReportableTabularData();
    }

    public interface IConfiguration2 : IConfiguration, IValidator, IResetable, IPropertyCollection, IDeserializationCompleteCallback, IInitializeConfigurationCallback {
        bool ExecutingRules { get; }
        bool IsDisposed { get; }
    }

    public interface IConfiguration3 : IConfiguration2{
        event SubPropertyValueChangedEventHandler SubPropertyValueChanged;
        Type BindToType(string assemblyName, string typeName);
        Type RebindToType(string assemblyName, string typeName);
    }

    public interface IConfiguration4 : IConfiguration3 {
        object Parent { get;}
    }

    public interface IConfiguration5 : IConfiguration4{
        /// <summary>
        /// Generic: the caller picks the ancestor type T_A at the call site.
        /// </summary>
        T_A GetClosestAncestorOfType<T_A>();
        void SetPropertyDescription(string parameterName, string description);
    }
}
