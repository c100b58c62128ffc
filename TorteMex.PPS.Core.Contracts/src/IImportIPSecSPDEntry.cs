namespace TorteMex.PPS.Core.Contracts
{
    //
    // Needed by ImportIPSecSPDEntry to provide an interface for the Ipsec Security Policies Sheet import to add allow the Ipsec Security Policies Sheet import
    // to add user generated (GUI) entries (not sure that this is necessary since all Ipsec import sheets are placed in the same Ipsec table)
    //
    public interface IImportIPSecSPDEntry
    {
        /// <summary>
        /// Ports and protocol are unsigned. The source and destination each take an address and
        /// mask pair, the same as the route and PEP imports.
        /// </summary>
        void AddUserGeneratedSPDEntry(int processing, string srcip, string srcmask, uint srcport, string destip, string destmask, uint destport, uint protocol, int encryption, int blocksize, int keytype, int update);
    }
}
