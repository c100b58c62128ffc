/*
 * IWIPHelper2 adds a way to set the subnet mask. IWIPHelper3 adds a ShowIPProperties overload that
 * takes a base subnet.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IWIPHelper2 : IWIPHelper
    {
        void SetSubnetMask( string subnetMask );
    }

    public interface IWIPHelper3 : IWIPHelper2
    {
        void ShowIPProperties( bool showGateway, bool showIPAddress, bool showSubnetMask, string baseSubnet );
    }
}
