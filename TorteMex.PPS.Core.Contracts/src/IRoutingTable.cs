using System;
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface defining a routing table
    /// </summary>
    public interface IRoutingTable
    {
        /// <summary>
        /// Gets whether there is a modified route.
        /// </summary>
        /// <param name="route">IRoute</param>
        bool HasModifiedRoute(IRoute2 route);

        /// <summary>
        /// Determines whether this route is to not exist anymore
        /// </summary>
        /// <param name="route">IRoute</param>
        /// <returns>Boolean</returns>
        bool IsOmitted(IRoute2 route);
    }
}
