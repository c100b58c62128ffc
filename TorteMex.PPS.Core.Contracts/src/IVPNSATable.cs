/*
 * A table of VPN SA entries, looked up by black tunnel plus source and destination addresses and
 * masks, with modify and remove.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IVPNSATable
    {
        IVPNSAEntry Get(IBlackTunnel tunnel,
            IIPAddress sourceIP,
            IIPAddress sourceMask,
            IIPAddress destIP,
            IIPAddress destMask);

        void ModifyEntry(IVPNSAEntry entry);

        void Remove(IVPNSAEntry entry);

        IEnumerable<IVPNSAEntry> Entries { get; }
    }
}
