/*
 * Contract for adding a SAD entry whose key is an int.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IImportSADEntry
    {
        void AddUserGeneratedSADEntry(string localctip, string remotectip, int mode, int direction, int key, int integrity, int blocksize, int keytype);
    }
}
