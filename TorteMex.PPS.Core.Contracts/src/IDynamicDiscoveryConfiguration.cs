/*
 * A configuration whose typed parent is an IHAIPEStationFeature, holding an enable flag, IP
 * address, timeout, retry count and key chain number.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Drawing.Design;

namespace TorteMex.PPS.Core.Contracts
{    
    public interface IDynamicDiscoveryConfiguration : IConfiguration<IHAIPEStationFeature> 
    {
        bool DynamicDiscoveryEnable { get; set; }
        IIPAddress IPAddress { get; set; }
        int Timeout { get; set; }
        int MaxRetries { get; set; }
        int KeyChain { get; set; }
    }
}
