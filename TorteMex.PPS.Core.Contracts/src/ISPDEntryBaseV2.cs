/*
 * Generic SPD entry base that exposes a read-only destination address and mask.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISPDEntryBaseV2<X>
    {
        IIPAddress DestIP { get; }
        IIPAddress DestMask { get; }
    }
}
