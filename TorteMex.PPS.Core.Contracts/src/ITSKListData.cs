/*
 * A TSK list that is also communication plan data and an event source. It adds bulk add and
 * remove, where remove returns a bool, and a way to signal a modification.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITSKListData : IList<Core.Contracts.ITSK>, ICommunicationPlanData, ITSKEventsObject
    {
        void SignalTSKModified(ITSK originalTSK, ITSK modifiedTSK);
        bool RemoveRange(System.Collections.Generic.IList<ITSK> tskList);
        void AddRange(System.Collections.Generic.IList<ITSK> tskList);
    }
}
