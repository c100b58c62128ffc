using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // OSPF version 3 configuration interface.
    //
    public interface IOSPFConfiguration : IConfiguration4
	{
        /// <summary>
        /// OSPF router ID, written in IP address form.
        /// </summary>
        IIPAddress RouterID { get; }       // Router ID
	}
}
