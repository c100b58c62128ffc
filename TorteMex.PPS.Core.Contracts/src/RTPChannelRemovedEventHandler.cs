/*
 * Callback taking only the removed RTP channel, with no sender parameter.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public delegate void RTPChannelRemovedEventHandler(IRTPChannel channel);
}
