/*
 * Supplies default security policy database choices, each as an integer: encryption, integrity,
 * IKE hash and authentication, group, block size, security level, key type and update.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISPDDefaultProvider
    {
        int SPDEncryptionAsInteger { get; }
        int SPDIntegrityAsInteger { get; }
        int SPDIKEHashAsInteger { get; }
        int SPDIKEAuthAsInteger { get; }
        int SPDGroupDescAsInteger { get; }
        int SPDBlockSizeAsInteger { get; }
        int SPDSecurityLevelAsInteger { get; }
        int SPDKeyTypeAsInteger { get; }
        int SPDUpdateAsInteger { get; }
    }
}
