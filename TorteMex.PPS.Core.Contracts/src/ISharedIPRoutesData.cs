/*
 * Holds settable lists of networks and HPWIP routes.
 */
using System.Collections.Generic;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISharedIPRoutesData
    {
        List<INetwork> NetworkList { get; set; }
        List<IHPWIPRoute> RouteList { get; set; }
    }
}
