/*
 * A table of VPN policy entries with modify and remove.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IVPNPolicyTable : IExportableToXml
    {
        IEnumerable<IVPNPolicyEntry> Entries {get;}

        void ModifyEntry(IVPNPolicyEntry entry);

        /// <summary>
        /// Looks up an entry by the full set of source and destination addresses and masks.
        /// </summary>
        IVPNPolicyEntry Get(IIPAddress sourceIP, 
            IIPAddress sourceMask, 
            IIPAddress destIP, 
            IIPAddress destMask);

        void Remove(IVPNPolicyEntry entry);
    }
}
