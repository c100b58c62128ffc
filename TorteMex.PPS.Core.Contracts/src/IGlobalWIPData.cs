using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for GlobalWIP service data.
    /// 
    /// This interface is part of the Solutions Team (Group F).
    /// </summary>
    public interface IGlobalWIPData : ICommunicationPlanData, ISimplifiedMode
    {        
        /// <summary>
        /// Returns the Global WIP Subnet IP Address.
        /// </summary>
        /// <returns></returns>
        IIPAddress GetGlobalSubnetAddress();
        /// <summary>
        /// Gets and returns the Simplfied Mode for WIP.
        /// </summary>
        /// <returns></returns>
        bool GetSimplifiedMode();
        /// <summary>
        /// Gets and returns the Global Subnet Mask for WIP.
        /// </summary>
        /// <returns></returns>
        IIPAddress GetGlobalSubnetMask();
    }
}
