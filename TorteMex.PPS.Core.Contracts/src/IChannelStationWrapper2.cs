/*
 * Extends the channel station wrapper with a read-only radio channel.
 */
namespace TorteMex.PPS.Core.Contracts { 
    public interface IChannelStationWrapper2 : IChannelStationWrapper {
        IRadioChannel Channel { get; }
    }
}
