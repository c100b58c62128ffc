using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Describes a single entry within the mulitcast route table. (Type 3 multicast route)
    //
    public interface IMulticastRouteType3 : IMulticastRoute
	{
        //
        // Type 3 keying definitions
        //
        ITEK Key { get; set; }
        /// <summary>
        /// Month and year give the date Key takes effect. Change them together with Key.
        /// </summary>
        int EffectiveMonth { get; set; }
        int EffectiveYear { get; set; }
	}
}
