namespace TorteMex.PPS.Core.Contracts
{
    //
    // Generates epx. Multicast Route objects an ANW2
    //
	// Contract for being able to construct multicast routes from a specified base IP
	// In Ananke IMulticastRoute does not declare a constructor. Therefore, the object
	// is constructed via a mutator method
    public interface IMulticastRouteFactory<T> where T : IMulticastRoute
    {
        /// <summary>
        /// Builds a route from an IP address packed as a uint, because T has no constructor the
        /// interface can require.
        /// </summary>
        T GenerateMulticastRoute(uint ipAddress);   // Generates a T object from the "uint" IP address
    }
}
