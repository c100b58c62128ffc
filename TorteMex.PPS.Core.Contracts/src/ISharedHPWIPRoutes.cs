/*
 * Shared IP routes data with a write-only change-of-state flag.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISharedHPWIPRoutes : ISharedIPRoutes, ICommunicationPlanData
    {
        bool ChangeOfState { set; }
    }
}
