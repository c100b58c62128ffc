/*
 * Groups the front panel, web, ASCII remote login and language user interface settings.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IUserInterfaces
    {
        IFrontPanelInterface FrontPanel { get; }
        IWebInterface Web { get; }
        bool AsciiRemoteLogin { get; }
        ILanguageSettings Language { get;}
    }
}
