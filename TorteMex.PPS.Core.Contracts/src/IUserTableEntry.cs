/*
 * An SNMP user entry: a name, authentication and privacy types as integers with their strings, and
 * a write-only engine ID.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IUserTableEntry : ISNMPSharedTableEntry, IExportableToXml
    {
        string Username { get; set; }
        int AuthenticationTypeAsInt { get; set; }
        string AuthenticationString { get; set; }
        string PrivacyEncryptionKeyString { get; set; }
        int PrivacyEncryptionTypeAsInt { get; set; }
        string EngineID { set; }
    }
}
