using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for classes decorated with a property editor attribute (i.e. a custom attribute
    /// for directing a property to use a specific editor).
    /// </summary>
    public interface IPropertyEditorAttribute
    {
        /// <summary>
        /// Gets the string name for the property editor that should be used for the property
        /// that this attribute is decorating.
        /// </summary>
        string EditorName { get; }
    }
}
