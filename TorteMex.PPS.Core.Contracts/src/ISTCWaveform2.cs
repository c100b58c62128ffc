/*
 * Extends ISTCWaveform with a read-only IsPTNetwork flag.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISTCWaveform2 : ISTCWaveform
    {
        bool IsPTNetwork { get; }
    }
}
