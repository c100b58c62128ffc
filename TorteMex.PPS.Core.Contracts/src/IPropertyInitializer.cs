using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface that provides methods to be implemented by a class that can be decorated with a 
    /// property editor or property viewer attribute (i.e. a custom attribute for directing a property to use a
    /// specific editor or viewer).
    /// </summary>
    public interface IPropertyInitializer
    {
        /// <summary>
        /// Initializes an editor for a property
        /// </summary>
        /// <param name="context">The context (e.g. class instance) that has the property that an editor is being initialized for</param>
        /// <param name="descriptor">The property descriptor for the property that an editor is being initialized for</param>
        /// <param name="editor">The editor that will be initialized</param>
        void InitializeEditor(object context, PropertyDescriptor descriptor, IPropertyEditor editor);

        /// <summary>
        /// Initializes a viewer for a property
        /// </summary>
        /// <param name="context">The context (e.g. class instance) that has the property that a viewer is being initialized for</param>
        /// <param name="descriptor">The property descriptor for the property that a viewer is being initialized for</param>
        /// <param name="viewer">The viewer that will be initialized</param>
        void InitializeViewer(object context, PropertyDescriptor descriptor, IPropertyViewer viewer);
    }
}
