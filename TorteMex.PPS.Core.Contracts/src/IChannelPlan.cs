/*
 * A read-only plan with a name, a type string and one channel group.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IChannelPlan {
        string Name { get; }
        string Type { get; }
        IChannelGroup ChannelGroup { get; }
    }
}
