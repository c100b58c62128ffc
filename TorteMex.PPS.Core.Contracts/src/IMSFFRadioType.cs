/*
 * Exposes one read-only string that names the MSFF radio type.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IMSFFRadioType
    {
        string MSFFRadioType { get; }
    }
}
