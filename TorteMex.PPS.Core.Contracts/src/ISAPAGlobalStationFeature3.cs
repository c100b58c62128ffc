/*
 * Adds removal of station configuration data, pairing with InitializeConfigurationData.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISAPAGlobalStationFeature3 : ISAPAGlobalStationFeature2
    {
        void RemoveConfigurationData(IStation station);
    }
}
