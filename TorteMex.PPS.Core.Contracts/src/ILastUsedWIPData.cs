/*
 * Holds one settable IP address, named as the last one used.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ILastUsedWIPData
    {
        IIPAddress LastUsedAddress { get; set; }        
    }
}
