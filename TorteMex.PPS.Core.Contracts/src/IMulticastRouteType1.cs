namespace TorteMex.PPS.Core.Contracts
{
    //
    // Describes a single entry within the mulitcast route table. (Type 1 multicast route)
    //
    public interface IMulticastRouteType1 : IMulticastRoute
	{
        //
        // Since its an integer enumeration integer interop is required.  If implementations
        // wish to retrieve the enumeration value as a specific type, they must provide their
        // own interface for type 1 keying with the enumeration type declared.
        //
        int KeyChainAsInteger { get; set; }
	}
}
