/*
 * Communication plan data that receives a platform service resolver through Initialize.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISpecialSATCOMFrequency : ICommunicationPlanData
    {
        void Initialize(IPlatformServiceResolver platformServices);
    }
}
