/*
 * Holds a settable station-to-flag dictionary and a method that returns PPP-enabled pairs in the
 * same shape.
 */
using System.Collections.Generic;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISharedPPPInterface
    {
        Dictionary<IStation, bool> PairList { get; set; }
        Dictionary<IStation, bool> GetPPPEnabledPairs();
    }
}
