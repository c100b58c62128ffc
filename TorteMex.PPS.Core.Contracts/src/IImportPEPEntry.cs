namespace TorteMex.PPS.Core.Contracts
{
    //
    // Needed by ImportPEPEntry to provide an interface for the PEP Sheet import to add allow the PEP Sheet import allow to add user generated (GUI) entries
    //
    public interface IImportPEPEntry
    {
        /// <summary>
        /// Adds one PEP row built from CT and PT addresses, a host mask and an unsigned metric.
        /// </summary>
        void AddUserGeneratedPEPEntry(string haipeCTIP, string haipePTIP, string hostPTIP, string hostPTMask, uint metric);

    }
}
