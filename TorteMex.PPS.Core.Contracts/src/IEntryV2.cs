/*
 * A generic entry holding an ANW2 station, a LAN additional network and a parent of type X.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface IEntryV2<X> {
        IANW2Station ANW2Station { get; set; }

        IAdditionalNetwork LANAdditionalNetwork { get; set; }

        X Parent { get; set; }
    }
}
