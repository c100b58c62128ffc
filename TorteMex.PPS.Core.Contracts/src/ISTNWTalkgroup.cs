/*
 * A named talkgroup with a list of key source strings. ISTNWTalkgroup2 adds read-only VoIP channel
 * lists grouped by station.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISTNWTalkgroup
    {
        string TalkgroupName { get; set; }
        List<string> KeySources { get; set; }
    }

    public interface ISTNWTalkgroup2 : ISTNWTalkgroup
    {
        Dictionary<IStation, List<IRTPChannel>> VoIPChannels { get; }
    }
}
