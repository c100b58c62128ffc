using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{  
    /// <summary>
    /// IIPSecurityItem IP Security Item interface
    /// </summary>
    /// <verified>[1.0.1.5]</verified>
    public interface IIPSecurityItem                                   // IPSec Item interface
    {                                                   // for specifying a specific carrier and peer address,etc.
        string Name { get; }                       // identifies item for end user

        int TunnelInterfaceTypeAsInt { get; }       // satellite type, ...
        
        IIPAddress PeerIPAddress { get; }               // addr of tunnel endpoint
        
        /// <summary>
        /// The radio SPI and the peer SPI identify the two ends of the tunnel.
        /// </summary>
        long RadioSPI { get; }                     // SPI of radio end of IPSec tunnel
        
        long PeerSPI { get; }                      // SPI of peer end of IPSec tunnel
        
        string RadioKey { get; }                   // key of radio end of IPSec tunnel
        
        string PeerKey { get; }                    // key of peer end of IPSec tunnel

        /// <summary>
        /// Source and destination pairs select the traffic the tunnel covers.
        /// </summary>
        IIPAddress SourceIP { get; }                    // source IP addr of traffic covered by item
        
        IIPAddress SourceMask { get; }                  // mask applied to source IP addr
        
        IIPAddress DestinationIPAddress { get; }        // ip addr of destination         
        
        IIPAddress DestinationMask { get; }             // mask applied to destination
    };
}
