/*
 * Exposes the channels an implementer uses, as an array.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IChannelConsumer {
        IChannel[] ChannelsConsumed { get; }
    }
}
