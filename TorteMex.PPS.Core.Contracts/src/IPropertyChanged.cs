/*
 * Receives a notification carrying the name of a changed property.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IPropertyChanged
    {
        void PropertyChanged(string name);
    }
}
