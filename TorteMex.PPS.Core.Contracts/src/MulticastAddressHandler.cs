namespace TorteMex.PPS.Core.Contracts
{
	/// <summary>
	/// An event handler for when a multicast address is created or deleted from the route,
	/// including when this happens implicitly by another object referencing it as part of
	/// the creation of that object.
	/// </summary>
	/// <param name="route">The multicast route that changed</param>
	public delegate void MulticastAddressHandler(IMulticastRoute route);
}
