using System;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISADEntryV2
    {
    }
}
