/*
 * A station that exposes a read-only display name.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISpecialSATCOMFrequencyStation : IStation
    {
        string DisplayName { get; }
    }
}
