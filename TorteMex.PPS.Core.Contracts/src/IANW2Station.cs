using System;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IANW2Station
    {
    }
}
