namespace TorteMex.PPS.Core.Contracts
{
    //
    // Needed by ImportRedRouteEntry to provide an interface for the RedRoute Sheet import to add allow the RedRoute Sheet import to add
    // user generated (GUI) entries
    //
    public interface IImportRedRouteEntry
    {
        /// <summary>
        /// Adds one red route row with a destination, mask, next hop and unsigned metric.
        /// </summary>
        void AddUserGeneratedRedRouteEntry(string destIP, string destMask , string nexthop, uint metric);

    }
}
