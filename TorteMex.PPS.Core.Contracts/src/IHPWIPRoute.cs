using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{  
    /// <summary>
    /// IHPWIPRoute Data contract
    /// </summary>
    public interface IHPWIPRoute : IIPRoute
    {
        IIPAddress Subnet { get; set; }               // IP Subnet address
        IIPAddress Mask { get; set; }                 // IP Subnet mask
        IIPAddress Gateway { get; set; }              // gateway address

        bool Shared { get; set; }                    // shared flag
        string Interface { get; set; }              // outgoing interface
        string Origin { get; set; }                 // type of route entry
        /// <summary>
        /// Lower metric is the preferred route.
        /// </summary>
        int Metric { get; set; }                    // preferred route metric
    }
}
