/*
 * Exposes an entry's shareable fields as a name-to-value dictionary.
 */
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISNMPSharedTableEntry
    {
        Dictionary<string, object> SharableFields { get; }
    }
}
