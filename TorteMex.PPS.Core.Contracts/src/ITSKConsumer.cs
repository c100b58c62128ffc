/*
 * A waveform manager that reports whether given TSKs may be removed or are in use.
 */
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITSKConsumer : IAbstractWaveformManager
    {
        bool CanRemoveTSKs(System.Collections.Generic.IList<ITSK> TSKsToDelete);
        bool IsTSKInUse(ITSK key);
    }
}
