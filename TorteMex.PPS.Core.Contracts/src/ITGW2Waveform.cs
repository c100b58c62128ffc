using System;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITGW2Waveform : ICheckSituationalAwareness
    {
    }
}
