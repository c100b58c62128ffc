using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface describing a route
    /// </summary>
    public interface IRoute
    {
        /// <summary>
        /// Gets the destination IP address of the route.
        /// </summary>
        string Destination { get; }

        /// <summary>
        /// Gets the subnet mask of the route.
        /// </summary>
        string Mask { get; }

        /// <summary>
        /// Gets the actual metric used by the device to calculate the lowest cost route.
        /// </summary>
        int DerivedMetric { get;  }

        /// <summary>
        /// Gets a value indicating if this route is shared with other networks or not.
        /// </summary>
        bool Shared { get; }
    }
}
