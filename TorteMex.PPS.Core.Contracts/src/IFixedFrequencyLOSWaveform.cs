using System;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IFixedFrequencyLOSWaveform
    {
        string GetTransform(int radioId);
    }
}
