/*
 * Communication plan data that returns a PPP-enabled flag for each station as a dictionary.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISharedIPRoutes : ICommunicationPlanData
    {
        Dictionary<IStation, bool> GetPPPEnabledPairs();
    }
}
