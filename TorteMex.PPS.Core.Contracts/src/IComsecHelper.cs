/*
 * Declares steps to set the valid algorithms (params, so zero or more names), build type,
 * algorithm and key lists, react to a key name change, and register or unregister a key.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IComsecHelper {
        void SetValidAlgorithms(params string[] list);
        void BuildTypeList();
        void BuildAlgorithmList(bool useNone);
        void BuildKeyList();
        void KeyNameChanged();
        void UnregisterKey();
        void RegisterKey();
    }
}
