/*
 * A station that exposes the key slots it currently uses as a read-only sequence.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISTCCanBeTerminalOrController : IStation
    {
        IEnumerable<IKeySlot2> STCKeySlotsInUse{ get; }
    }
}
