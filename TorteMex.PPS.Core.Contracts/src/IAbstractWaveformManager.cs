using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an object that also exposes an IDynamicPropertyBag (and thus manages an IEvaluationHost) manages a group of waveforms.
    /// </summary>
    public interface IAbstractWaveformManager : TorteMex.PPS.CPA.Contracts.IHeterogeneousWaveform, TorteMex.PPS.Core.Contracts.IAbstractWaveform, TorteMex.PPS.CPA.Contracts.IWaveform, TorteMex.PPS.CPA.Contracts.IDisplayable, TorteMex.PPS.CPA.Contracts.INamedPropertySet, IAbstractPlugin, TorteMex.PPS.CPA.Contracts.IPlugin, System.ICloneable, INotifier, IConfiguration<object>, IConfiguration, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, TorteMex.PPS.CPA.Contracts.IExportableToXml, System.IDisposable, TorteMex.PPS.CPA.Contracts.IReportable, TorteMex.PPS.CPA.Contracts.IConfigOption, IPropertyDisplay, IDynamicAttributes, IRulesEngine, IPropertyChanged
    {
        /// <summary>
        /// Exposes the underlying dynamic property bag
        /// </summary>
        IDynamicPropertyBag PropertyBag { get; set; }

        /// <summary>
        /// Use this method to call LoadParamsOrRules, an overloaded private method which initializes all parameters, attributes
        /// and rules from XML files.  This method is called at construction time of the ANW2 object.
        /// </summary>
        /// <param name="directoryPath">The directory where the parameter and rules files can be found
        /// <remarks>Do not call this method from a rule declared by the underlying Rules and Params files. This can cause
        /// a strange recursive loading loop that results in a Stack Overflow.</remarks>
        /// </param>
        void LoadParamsAndRules(string directoryPath);

        /// <summary>
        /// The StationGroup's network type changed.
        /// </summary>
        void OnStationGroupChanged();

        bool IsStationGroupSupported(IEnumerable<IStation> stations);

        /// <summary>
        /// Sets the value of parameter name to value. If the object with name is not stored in this object.
        /// </summary>
        /// <param name="name">Text identifier for the value to set.</param>
        /// <param name="value">Value to retrieve.</param>
        void SetProperty(string name, object value);

        /// <summary>
        /// Sets the value of parameter name to value.
        /// </summary>
        /// <param name="name">Text identifier for the value to set.</param>
        /// <param name="value">Value to put into the waveform.</param>
        /// <param name="preventWarningDialog">Flag to prevent the warning dialog when force resetting a property.</param>
        void SetProperty(string name, object value, bool preventWarningDialog);

        /// <summary>
        /// Retrieves the value of parameter name.
        /// </summary>
        /// <param name="name">Text identifier for the value to retrieve.</param>
        /// <returns>Value retrieved</returns>
        object GetProperty(string name);

        /// <summary>
        /// Set the default value of a property for purposes of resetting.
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">Default value for the property</param>
        void SetDefault(string name, object value);

        /// <summary>
        /// This method will check UserModifiedProperty variables.  If it is equal with name, then this method returns true otherwise it returns false.
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <returns>True if UserModifiedProperty variables are equal</returns>
        bool CheckUserModifiedProperty(string name);

        /// <summary>
        /// Parameter name last modified by the user (not modified via rule or programmatically).
        /// </summary>
        string UserModifiedProperty
        {
            // This holds only the single most recent user edit, not a history. A rule that runs
            // after a user change can check CheckUserModifiedProperty to tell whether the user or
            // a rule caused the change, and so avoid overwriting the user's value. Changes made by
            // rules or in code do not update it. ClearUserModifiedProperty should be called once
            // the edit has been handled; otherwise later rule passes will still see the old name
            // and treat unrelated changes as user-driven. Compare it by exact name, because the
            // check tests equality with a parameter name. It can be empty or null before any user
            // edit, and callers must not assume it holds a name. Since LoadParamsAndRules loads
            // the rules that read this value, the rules must not call LoadParamsAndRules
            // themselves, or loading recurses until the stack overflows.
            get;
        }

        /// <summary>
        /// Clear user modified property stored in this waveform.
        /// </summary>
        void ClearUserModifiedProperty();

        /// <summary>
        /// Clear all property options set on this waveform.
        /// </summary>
        void ClearAllOptionSets();

        /// <summary>
        /// Clears all attributes except for the Visibility attrObjType.
        /// </summary>
        void ClearApplicableAttributes();

        /// <summary>
        /// Clears all attributes of a given attribute type parameter.
        /// </summary>
        /// <param name="attrType">Attribute type to be cleared</param>
        void ClearAttributesOfType(Type attrType);

        /// <summary>
        /// Clears all attributes of all attribute types.
        /// </summary>
        void ClearAttributes();

        /// <summary>
        /// Returns true if all of the items provided are applicable as tested using Attributes.IsApplicable.
        /// </summary>
        /// <param name="items">List of parameter names to examine.</param>
        /// <returns>True is all of the items are applicable.</returns>
        bool IsApplicable(params string[] items);

        /// <summary>
        /// Get the int32 value from a parameter name.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>Integer equivalent value</returns>
        int GetInt32(string propertyName);

        /// <summary>
        /// Get the bool value from a parameter name.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>Bool equivalent value</returns>
        bool GetBoolean(string propertyName);

        /// <summary>
        /// Get the double value from a parameter name.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>Double equivalent value</returns>
        double GetDouble(string propertyName);

        /// <summary>
        /// Get the string value from a parameter name.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>String equivalent value</returns>
        string GetString(string propertyName);

        /// <summary>
        /// Get the string enum from parameter name
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>Specialized enum item</returns>
        IStringEnum GetStringEnum(string propertyName);

        /// <summary>
        /// Export the waveform's property/value pairs in name=value format.
        /// </summary>
        /// <returns>Listing of the name=value contents of the waveform</returns>
        List<KeyValuePair<string, string>> GenerateReportableNameValuePairs();

        /// <summary>
        /// Configures parameter attributes needed for proper order of operations in displaying parameters
        /// in the waveform property editor.
        /// </summary>
        void AutoConfigurePropertyDisplayEnabledAttributeStatus();

        /// <summary>
        /// Sets the radio type prefix for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of property.</param>
        /// <param name="radioTypePrefix">Radio Type Prefix.</param>
        [System.Obsolete("With 5.1, this is no longer used, you should use IEnumRadioTypeCategory instead")]
        void SetRadioTypePrefix(string propertyName, string radioTypePrefix);

        /// <summary>
        /// Gets the display string for the given property name, given the value of the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">Value of the property.</param>
        /// <returns>Display string for the given property name.</returns>
        string GetDisplayString(string propertyName, string propertyValue);
    }
}
