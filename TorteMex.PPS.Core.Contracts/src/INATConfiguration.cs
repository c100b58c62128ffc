using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Station NAT configuration interface.  Includes eligibility interface.
    //
    public interface INATConfiguration : IConfiguration4
	{
        //
        // NAT tables
        //
        INATTable NATAddressMapTable { get; }
        /// <summary>
        /// Each table lists private and public addresses. A row pairs the entries at the same
        /// index.
        /// </summary>
        INATTable NATALGTable { get; }
        INATTable NATPortForwardTable { get; }
        INATTable NATPortMapTable { get; }
        INATTable NATDMZTable { get; }
	}
}
