using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    // Contract for defining the interpublic enclave protection table
    public interface IPEPTableV2IPSec : IAbstractTableV2<IPEPEntryV2IPSec, IIPSecWAdvancedStationFeature>
    {
        // Retrieves a given entry
        IPEPEntryV2IPSec Get(IIPAddress iIPAddress, IIPAddress iIPAddress_2);

        /// <summary>
        /// Works the same way as in IPEPTableV2, for the IPSec table type.
        /// </summary>
        void TempReassociateEntryPaths();
    }
}
