using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// GroupCalling
    /// </summary>
    public interface IGroupCalling
    {
        /// <summary>
        /// ToFormattedOutput
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        string ToFormattedOutput(IStation station);

        /// <summary>
        /// GetCallGroupsForStation
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        ICallGroup[] GetCallGroupsForStation(IStation station); 

        /// <summary>
        /// Call group used as push-to-talk destination for the station.
        /// </summary>
        ICallGroup GetPTTDestination(IStation station);
    }
}
