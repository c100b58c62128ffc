using System;
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for a custom attribute that can be used on a property to specify the viewer type
    /// that should be used for displaying the value of the property.
    /// </summary>
    public interface IPropertyViewerAttribute
    {
        /// <summary>
        /// Gets the viewer type that will be used for the property that this attribute is declared on
        /// </summary>
        Type ViewerType { get; }
    }
}
