using System.Collections.Generic;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exports a programmatic model of the ICD defined black table.
    /// </summary>
    public interface IBlackRouterTable : TorteMex.PPS.CPA.Contracts.IExportableToXml
    {
        /// <summary>
        /// Gets an Enumerable list of routes in the table.
        /// </summary>
        IEnumerable<TorteMex.PPS.Core.Contracts.IBlackIPRoute> Routes { get; }

        /// <summary>
        /// Removes a route from the table.
        /// </summary>
        /// <param name="route">The route to be removed.</param>
        void Remove(TorteMex.PPS.Core.Contracts.IBlackIPRoute route);

        /// <summary>
        /// Notifies the table that the route values have been changed so that actions can be taken if need be.
        /// </summary>
        /// <param name="route">The route that's been modified.</param>
        void ModifyRoute(IBlackIPRoute route);

        /// <summary>
        /// Returns a route that matches all four parameters.
        /// </summary>
        /// <param name="destIP">The destination IPv4 address</param>
        /// <param name="destMask">The destination IPv4 mask</param>
        /// <param name="nextHop">The next hop IPv4 address</param>
        /// <param name="applicationOptionsAsInteger">An integer representation of the application string.</param>
        IBlackIPRoute Get(IIPAddress destIP, IIPAddress destMask, IIPAddress nextHop, int applicationOptionsAsInteger);
    }
}
