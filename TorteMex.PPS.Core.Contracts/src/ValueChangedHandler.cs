/*
 * Callback taking only the IIPAddress object that raised the change.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public delegate void ValueChangedHandler( IIPAddress source );
}
