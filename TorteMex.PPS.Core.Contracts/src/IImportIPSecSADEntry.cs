using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Needed by ImportIPSecSADEntry to provide an interface for the Ipsec Security Association Sheet import to add allow the Ipsec Security Association Sheet import
    // to add user generated (GUI) entries (not sure that this is necessary since all Ipsec import sheets are placed in the same Ipsec table)
    //
    public interface IImportIPSecSADEntry
    {
        /// <summary>
        /// The month and year give the date the key takes effect, kept alongside the key. The key
        /// is passed as an ITEK object rather than an int.
        /// </summary>
        void AddUserGeneratedSADEntry(string localctip, string remotectip, int mode, int direction, ITEK key, int effectiveMonth, int effectiveYear, int integrity, int blocksize, int keytype);
    }
}
