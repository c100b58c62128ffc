/*
 * Extends the RAP contract with read-only local and repeater stations.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICWRRAP2 : ICWRRAP {
        IStation LocalStation { get; }
        IStation RepeaterStation { get; }
    }
}
