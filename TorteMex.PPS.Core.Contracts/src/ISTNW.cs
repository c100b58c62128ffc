/*
 * ISTNW looks up the roles for a given station. ISTNW2 adds events for stations being added to or
 * removed from talk groups.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISTNW
    {
        List<ISTNWRole> GetSTNWRoles(IStation station);
    }

    public interface ISTNW2 : ISTNW
    {
        event StationAddedToTalkGroupEventHandler StationAddedToTalkGroup;
        event StationRemovedFromTalkGroupEventHandler StationRemovedFromTalkGroup;
    }
}
