using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IPSecStationFeature contract.
    /// </summary>
    /// <verified>[1.0.1.5]</verified>
    public interface IIPSecStationFeature : IAbstractStationFeature
    {
        /// <summary>
        /// Client Trust IP Address
        /// </summary>
        IIPAddress CTIPAddress { get; set; }

        /// <summary>
        /// Client Trust IP Address Mask
        /// </summary>
        IIPAddress CTIPAddressMask { get; }

        /// <summary>
        /// Protected Trust IP Address (not changable)
        /// </summary>
        IIPAddress PTIPAddress { get; }

        /// <summary>
        /// Protected Trust IP Address Mask
        /// </summary>
        IIPAddress PTIPAddressMask { get; }

        /// <summary>
        /// Applies a removal along the given ANW2 path to the other security feature.
        /// </summary>
        void DoEntryRemoval(IIPSecStationFeature s2haipe, System.Collections.Generic.IList<IANW2Object> path);

        /// <summary>
        /// Applies an update along the given ANW2 path to the other security feature.
        /// </summary>
        void DoEntryUpdate(IIPSecStationFeature s2haipe, System.Collections.Generic.IList<IANW2Object> path);

        /// <summary>
        /// 1.0.1.2 ResetCTIPAddress(). To accomidate the CT-Subnet auto-picked via the ANW2
        /// </summary>
        void SetCTIPAddressToDefault();
    }
}
