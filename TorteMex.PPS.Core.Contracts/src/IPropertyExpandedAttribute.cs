using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for classes decorated with a property expanded attribution (i.e. a custom attribute 
    /// for directing a property to be expanded in the <see cref="TorteMex.PPS.MacGui.PropertiesWindow"/> when it is selected)
    /// </summary>
    public interface IPropertyExpandedAttribute
    {
        /// <summary>
        /// Gets a value that determines whether this property will be expanded when it is selected in the
        /// <see cref="TorteMex.PPS.MacGui.PropertiesWindow"/>.
        /// </summary>
        bool Expanded { get; }
    }
}
