/*
 * Sets an IP address and chooses which IP properties are shown.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IWIPHelper
    {
        void SetIPAddress(string iPAddress);
        void ShowIPProperties(bool showGateway, bool showIPAddress, bool showSubnetMask);
    }
}
