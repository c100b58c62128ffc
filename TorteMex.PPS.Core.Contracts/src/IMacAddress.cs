/*
 * MAC address held as six settable string parts, serializable and with a change event; it
 * redeclares Equals, GetHashCode and ToString from object.
 */
using System.Runtime.Serialization;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IMacAddress : ISerializable
    {
        event ValueChangedHandler2 ValueChanged;

        string First { get; set; }
        string Second { get; set; }
        string Third { get; set; }
        string Fourth { get; set; }
        string Fifth { get; set; }
        string Sixth { get; set; }

        bool Equals(object obj);

        int GetHashCode();

        string ToString();
    }
}
