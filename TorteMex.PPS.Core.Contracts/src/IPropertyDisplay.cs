/*
 * Gets and sets display metadata for a parameter, addressed by the parameter's name: its category,
 * enabled state, display name, order, value and visibility.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Attributes commonly used to define property formats
    /// </summary>
    public interface IPropertyDisplay : IDynamicAttributes
    {
        /// <summary>
        /// Each getter returns an attribute object, while its paired setter takes a plain value for
        /// the same parameter.
        /// </summary>
        CategoryAttribute GetDisplayCategory(string parameterName);
        void SetDisplayCategory(string parameterName, string category);

        /// <summary>
        /// Enabled, order, value and visibility use project attribute interfaces, unlike the
        /// framework CategoryAttribute and DisplayNameAttribute.
        /// </summary>
        IDisplayEnabledAttribute GetDisplayEnabled(string parameterName);
        void SetDisplayEnabled(string parameterName, bool enabled);

        DisplayNameAttribute GetDisplayName(string parameterName);
        void SetDisplayName(string parameterName, string name);

        IDisplayOrderAttribute GetDisplayOrder(string parameterName);
        void SetDisplayOrder(string parameterName, int order);

        IDisplayValueAttribute GetDisplayValue(string parameterName);
        void SetDisplayValue(string parameterName, string value);

        IDisplayVisibleAttribute GetDisplayVisible(string parameterName);
        void SetDisplayVisible(string parameterName, bool visible);
    }
}
