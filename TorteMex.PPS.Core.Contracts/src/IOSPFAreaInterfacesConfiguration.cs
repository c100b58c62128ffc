using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Station OSPF area configuration list.
    //
    //
    public interface IOSPFAreaInterfacesConfiguration
	{
        //
        // OSPF area interfaces
        //
        IList<IAbstractOSPFAreaConfiguration> AreaInterfaces { get; }
    }
}
