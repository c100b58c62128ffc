/*
 * A station feature with a settable address and subnet and a read-only mask. It raises events when
 * the station address or subnet changes.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IWIPSubnetProvider : IStationFeature
    {
        event StationAddressChangedEventHandler StationAddressChanged;
        event SubnetChangedEventHandler SubnetChanged;

        IIPAddress IPAddress { get; set; }
        IIPAddress IPSubnet { get; set; }
        IIPAddress IPMask { get; }
    }
}
