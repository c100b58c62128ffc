/*
 * Sender-plus-arguments callback, with name details carried in StationNameChangedEventArgs.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public delegate void StationNameChangedEventHandler(object sender,
        StationNameChangedEventArgs e);
}
