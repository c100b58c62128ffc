/*
 * Callback taking only the event arguments, with no sender parameter.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public delegate void StartingPhoneNumberChangedEventHandler(
        StartingPhoneNumberChangedEventArgs e);
}
