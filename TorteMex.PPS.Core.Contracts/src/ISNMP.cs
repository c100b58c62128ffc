/*
 * Read-only SNMP settings: trap permission and trap destination, community string, protocol
 * version, and the SNMPv3 authentication and privacy passwords and protocols.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISNMP
    {
        bool AllowTraps { get; }
        string Snmp3AuthenticationPassword { get; }
        /// <summary>
        /// Protocol choices are exposed as plain integers, not enum types.
        /// </summary>
        int Snmp3AuthenticationProtocolAsInt { get; }
        string Snmp3DataPrivacyPassword { get; }
        int Snmp3DataPrivacyProtocolAsInt { get; }
        string SnmpCommunityString { get; }
        int SnmpProtocolVersionAsInt { get; }
        IIPAddress TrapDestinationIPAddress { get; }
    }
}
