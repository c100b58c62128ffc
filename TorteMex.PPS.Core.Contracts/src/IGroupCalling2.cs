using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// GroupCalling
    /// </summary>
    public interface IGroupCalling2 : IGroupCalling
    {
        /// <summary>
        /// GetPTT1Destination
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>     
        ICallGroup GetPTT1Destination(IStation station);
    }
}
