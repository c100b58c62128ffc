/*
 * Reads property names and values, optionally including those of children.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IPropertyCollection
    {
        string[] GetPropertyNames();

        string[] GetPropertyNames(bool includeChildren);

        object GetPropertyValue(string name);

        object GetPropertyValue(string name, bool includeChildren);

        /// <summary>
        /// The found flag reports whether the name matched, apart from the value returned.
        /// </summary>
        object GetPropertyValue(string name, bool includeChildren, out bool found);
    }
}
