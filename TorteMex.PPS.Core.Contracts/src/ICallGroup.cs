/*
 * Read-only view of a call group: its owning configuration, name, group address, phone number and
 * stations.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICallGroup {
        IConfiguration4 AssociatedParent { get; }
        string Name { get; }
        int GroupAddress { get; }
        string PhoneNumber { get; }
        IEnumerable<IStation> Stations { get; }
    }
}
