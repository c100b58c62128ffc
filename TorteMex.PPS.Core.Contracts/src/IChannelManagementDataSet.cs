/*
 * Lists channels, groups and a group's members by group ID. The second version adds a group key
 * lookup by ID and a list typed as IChannelGroup2.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IChannelManagementDataSet
    {
        IChannel[] GetListOfChannels();
        IChannelGroup[] GetListOfGroups();
        IChannel[] GetListOfGroupMembers(int GroupID);
    }

    public interface IChannelManagementDataSet2 : IChannelManagementDataSet {
        int GetGroupKey(int GroupID);
        IChannelGroup2[] GetListOfIChannelGroup2();
    }
}
