using System;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IPEPEntryV2IPSec
    {
    }
}
