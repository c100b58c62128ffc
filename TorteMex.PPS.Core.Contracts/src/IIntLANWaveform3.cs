/*
 * Adds an AddressTypeChanged event to the IIntLANWaveform2 contract.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IIntLANWaveform3 : IIntLANWaveform2
    {
        event AddressTypeChangedHandler AddressTypeChanged;
    }
}
