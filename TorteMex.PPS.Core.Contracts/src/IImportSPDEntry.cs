namespace TorteMex.PPS.Core.Contracts
{
        //
        // Needed by the ImportSADEntry to provide an interface for the Security Policies Sheet import to add add user generated (GUI) entries
        //
    public interface IImportSPDEntry
    {
        /// <summary>
        /// An older SPD import that also carries the IKE hash, IKE authentication, group and
        /// security level fields.
        /// </summary>
        void AddUserGeneratedSPDEntry(int processing, string srcip, string srcmask, uint srcport, string destip, string destmask, uint destport, uint protocol,int encryption,int ikehash,int ikeauth,int groupdisc,int blocksize,int securitylevel,int keytype,int update);
    }
}
