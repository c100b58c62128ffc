using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{  
    /// <summary>
    /// Common interface for retrieving a stations IIPSecStationFeature whether it be an
    /// IHAIPEStationFeature or an ISheerodeStationFeature.  Both provide equal
    /// capability in terms of common implementation.
    /// 
    /// This interface is part of the Solutions Team (Group F).
    /// </summary>
    public interface IIPSecurityFeatureProvider
    {
        /// <summary>
        /// Returns the security feature whichever implementation the station uses.
        /// </summary>
        IIPSecurity IPSecStationFeature { get; }
    }
}
