using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Describes a class that can work with (local) multiroute table. 
    //
    public interface IMulticastRouteTableUser
    {
        /// <summary>
        /// False when no further route may be added.
        /// </summary>
        bool CanAddRoute { get;  }
        /// <summary>
        /// Routes are kept between MinimumRouteAddress and MaximumRouteAddress. An address outside
        /// that range should be refused.
        /// </summary>
        IIPAddress MinimumRouteAddress { get; }
        IIPAddress MaximumRouteAddress { get; }

    }
}
