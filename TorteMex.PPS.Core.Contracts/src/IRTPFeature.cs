using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface definition for an RTP.
    /// </summary>
    public interface IRTPFeature : IAbstractStationFeature
    {
        /// <summary>
        /// Fires when an RTP channel is removed.
        /// </summary>
        event RTPChannelRemovedEventHandler ChannelRemoved;

        /// <summary>
        /// Gets RTP channels.
        /// </summary>
        IRTPChannel[] RTPChannels { get; }
    }
}
