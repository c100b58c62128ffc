/*
 * A named role with its assigned talkgroups and an output destination string for each talkgroup,
 * all settable.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISTNWRole
    {
        string RoleName { get; set; }
        List<ISTNWTalkgroup> TalkgroupsAssigned { get; set; }
        Dictionary<ISTNWTalkgroup, string> OutputDestinations { get; set; }
    }
}
