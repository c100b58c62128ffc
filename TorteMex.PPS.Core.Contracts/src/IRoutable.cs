using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for routable components.
    /// </summary>
    public interface IRoutable
    {
        /// <summary>
        /// Gets the route table.
        /// </summary>
        ICollection<IRoute> RoutingTable { get; }
    }
}
