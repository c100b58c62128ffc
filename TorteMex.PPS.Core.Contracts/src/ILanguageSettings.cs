/*
 * Read-only display and input language selections, each an IStringEnum.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ILanguageSettings
    {
        IStringEnum DisplayLang { get; }
        IStringEnum InputLang { get; }
    }
}
