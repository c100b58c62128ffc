/*
 * Extends IConfiguration3 with a read-only SNMP engine identifier string.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISNMPConfiguration : IConfiguration3
    {
        string EngineID { get; }
    }
}
