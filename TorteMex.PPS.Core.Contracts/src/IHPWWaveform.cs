using System;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IHPWWaveform
    {
    }
}
