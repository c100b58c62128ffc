using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface describing a routing table.  This version of the interface adds one property.
    /// </summary>
    public interface IRoutingTable2 : IRoutingTable
    {
        /// <summary>
        /// Returns an enumerable list of routes available.
        /// </summary>
        IEnumerable<IRoute2> Routes { get; }
    }
}
