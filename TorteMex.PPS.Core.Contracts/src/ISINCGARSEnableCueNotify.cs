/*
 * Exposes a read-only flag for whether cue notification is enabled.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface ISINCGARSEnableCueNotify
    {
        bool EnableCueNotify { get; }
    }
}
