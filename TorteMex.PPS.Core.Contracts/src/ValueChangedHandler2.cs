/*
 * Counterpart of ValueChangedHandler for IMacAddress sources instead of IIPAddress.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public delegate void ValueChangedHandler2( IMacAddress source );
}
