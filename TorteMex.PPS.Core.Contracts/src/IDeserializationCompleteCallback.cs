/*
 * A single hook run once deserialization is complete.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDeserializationCompleteCallback {
        void OnDeserializationComplete();
    }
}
