/*
 * Exposes one settable string naming the call-sign type.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface ICallSignProvider {
        string CallSignTypeName { get; set; }
    }
}
