/*
 * Callback given the network, the station and the talkgroup involved.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void StationAddedToTalkGroupEventHandler(
        INetwork network, IStation station, ISTNWTalkgroup talkGroup);
}
