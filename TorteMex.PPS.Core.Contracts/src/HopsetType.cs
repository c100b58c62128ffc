using System;

namespace TorteMex.PPS.Core.Contracts
{
    public enum HopsetType
    {
    }
}
