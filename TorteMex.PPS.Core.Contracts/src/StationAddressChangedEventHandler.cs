/*
 * Sender-plus-arguments callback, with address details carried in StationAddressChangedEventArgs.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public delegate void StationAddressChangedEventHandler(object sender,
        StationAddressChangedEventArgs e);
}
