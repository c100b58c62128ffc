using System;

namespace TorteMex.PPS.Core.Contracts
{
	/// <summary>Delegate to allow the registering of an event handler when multicast addresses are changed.</summary>
	/// <param name="oldAddress">The old address of the route before the change was made.</param>
	/// <param name="updatedRoute">The multicast route that was changed.</param>
	public delegate void MulticastAddressChangedHandler(IIPAddress oldAddress, IMulticastRoute updatedRoute);
}
