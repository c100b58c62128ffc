/*
 * A third generation ALE subnet with its networks, a 3G+ flag, dynamic properties, channel plans
 * and the active plan.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IThirdGenALESubnet
    {
        INetwork[] Networks { get; }
        bool Is3GPlusEnabled { get; set; }
        IDynamicPropertyBag Properties { get; }

        IChannelPlan[] ChannelPlans { get; }
        IChannelPlan ActivePlan { get; }
    }
}
