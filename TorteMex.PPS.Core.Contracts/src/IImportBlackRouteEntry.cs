/*
 * Adds one user-generated route from a string destination, mask and next hop, plus a metric that,
 * being uint, cannot be negative.
 */
namespace TorteMex.PPS.Core.Contracts
{
	/// <summary>
	/// IImportBlackRouteEntry contract.
	/// </summary>
	public interface IImportBlackRouteEntry
	{
		void AddUserGeneratedBlackRouteEntry(string destIP, string destMask, string nexthop, uint metric);
	}
}
