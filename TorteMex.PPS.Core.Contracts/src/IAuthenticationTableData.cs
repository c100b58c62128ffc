using System;
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the basic members common to the ISNMPv1AuthenticationTable and ISNMPv3AuthenticationTable
    /// </summary>
    public interface IAuthenticationTableData
    {
        /// <summary>
        /// This is the Authentication Table Entries associated with the SNMP configuration
        /// </summary>
        List<IAuthenticationViewTableEntry> AuthenticationTableEntries { get; set; }

        /// <summary>
        /// Event to tell consumers if the data model changed
        /// </summary>
        event EventHandler StateChanged;
    }
}
