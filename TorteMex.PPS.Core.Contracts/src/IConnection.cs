/*
 * A serializable, weighted link between a start object and an end object, with a settable source
 * and a clone. Its endpoint checks take a pair, a single object, types or an object array.
 */
using System.Runtime.Serialization;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IConnection : ISerializable
    {
        object StartObject { set; get; }
        object EndObject { set; get; }
        int Weight { set; get; }
        object Source { get; set; }
        IConnection Clone();
        bool ContainsEndpoints(object x, object y);
        bool ContainsEndpoint(object x);
        bool ContainsEndpoints(System.Type x, System.Type y);
        bool ContainsEndpoint(System.Type x);
        bool ContainsEndpoint(object[] obj);
    }
}
