/*
 * Pairs a read-only transmit operations type with a settable leader flag.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICWRPotentialLeadership {
        IStringEnum TxOperationsType { get; }
        bool IsLeader { get; set; }
    }
}
