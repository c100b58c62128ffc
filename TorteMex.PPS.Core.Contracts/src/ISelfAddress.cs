/*
 * A sortable address string tied to a network. Its index is read-only, while the address and
 * network are settable.
 */
using System;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISelfAddress : IComparable<ISelfAddress>
    {
        int Index { get; }
        
        string Address { get; set; }

        INetwork Net { get; set; }
    }
}
