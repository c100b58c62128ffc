/*
 * Same parameters as StationAddedToTalkGroupEventHandler: network, station and talkgroup.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void StationRemovedFromTalkGroupEventHandler(
        INetwork network, IStation station, ISTNWTalkgroup talkGroup);
}
