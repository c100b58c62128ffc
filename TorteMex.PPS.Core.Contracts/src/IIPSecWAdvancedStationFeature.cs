/*
 * Extends IIPSecStationFeature with an advanced configuration and multicast add and remove
 * handlers that take an ITEK key with an effective month and year.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIPSecWAdvancedStationFeature contract.
    /// </summary>
    /// <verified>[1.0.1.5]</verified>
    public interface IIPSecWAdvancedStationFeature : IIPSecStationFeature
    {
        /// <summary>
        /// IIPSecAdvancedConfiguration
        /// </summary>
        IIPSecAdvancedConfiguration Advanced { get; }


        /// <summary>
        /// IHAIPEStationFeature's handler of the same name takes an int key chain instead, with no
        /// key object or dates.
        /// </summary>
        void HandleMulticastAddressAdd(IIPAddress multicastAddress, ITEK key, int effectiveMonth, int effectiveYear);

        void HandleMulticastAddressRemove(IIPAddress multicastAddress, ITEK key, int effectiveMonth, int effectiveYear);
    }
}
