/*
 * Read-only name, category and notes that describe a telephony registry user.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITelephonyRegistryUser
    {
        string Name { get; }
        string Category { get; }
        string Notes { get; }
    }
}
