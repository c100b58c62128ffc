/*
 * A named channel group with a settable number, a mode string and member channels; the second
 * version adds a read-only key.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IChannelGroup : IExportableToXml
    {
        int Number { get; set; }
        string Name { get; }
        string Mode { get; }
        IChannel[] Members { get; }
    }

    public interface IChannelGroup2 : IChannelGroup
    {
        int Key { get;}
    }
}
