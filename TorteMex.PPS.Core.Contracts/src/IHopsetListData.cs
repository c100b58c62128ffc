/*
 * Defines a hopset list that combines IList<IHopset> with bulk add and remove, a modification
 * signal, and the events from IHopsetEventsObject.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Collections.Generic;
using System.Resources;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Manages the HopsetList
    /// </summary>

    public interface IHopsetListData : IList<IHopset>, ICommunicationPlanData, IHopsetEventsObject
    {
        void SignalHopsetModified(IHopset originalHopset, IHopset modifiedHopset);        
        bool RemoveRange(IList<IHopset> hopsetList);
        void AddRange(IList<IHopset> hopsetList);
    }
}
