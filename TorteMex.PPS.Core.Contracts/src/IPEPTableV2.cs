using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    // Contract for defining the interpublic enclave protection table
    public interface IPEPTableV2 : IAbstractTableV2<IPEPEntryV2, IHAIPEStationFeature>
    {
        // Retrieves a given entry
        IPEPEntryV2 Get(IIPAddress iIPAddress, IIPAddress iIPAddress_2);

        /// <summary>
        /// Reassociation is marked as temporary, so do not treat its effects as lasting.
        /// </summary>
        void TempReassociateEntryPaths();
    }
}
