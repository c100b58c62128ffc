/*
 * A station feature whose one settable member is the extended radio channel.
 */
using System.Drawing.Design;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IChannelStationFeature : IStationFeature
    {
        IRadioChannel ExtendedChannel { get; set; }
    }
}
