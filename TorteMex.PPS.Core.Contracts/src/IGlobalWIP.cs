using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// GlobalWIP
    /// </summary>
    public interface IGlobalWIP : ICommunicationPlanData
    {
        /// <summary>
        /// GetData
        /// </summary>
        /// <returns></returns>
        IIPAddress GetData();
    }
}
