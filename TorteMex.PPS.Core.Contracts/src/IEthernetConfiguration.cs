/*
 * Settable IP address, mask and subnet, plus a Clear operation.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface IEthernetConfiguration { 
        IIPAddress IPAddress {get; set;} 
        IIPAddress IPMask {get; set;} 
        IIPAddress IPSubnet {get; set;} 
        void Clear();
    }
}
