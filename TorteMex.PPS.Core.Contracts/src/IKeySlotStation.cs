using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Station interface for those stations that own IKeySlots. In general its not required
    // to know who owns the keyslots, but presently this is for:
    // - IP waveform packet filters
    //
    public interface IKeySlotStation
    {
        //
        // Summary:
        //      This should return all the KeySlot objects installed in this station.
        //      
        List<IKeySlot> AllKeySlots { get; }
    }
}
