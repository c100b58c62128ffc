using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;
namespace TorteMex.PPS.Core.Contracts
{
    //
    // Used to retrieve the private/public NAT tables
    //
    public interface INATTable
	{
        //
        // Returns list of private IP addresses
        //
        List<IIPAddress> PrivateIPAddresses { get; }

        //
        // Returns list of public IP addresses
        //
        List<IIPAddress> PublicIPAddresses { get; }
	}
}
