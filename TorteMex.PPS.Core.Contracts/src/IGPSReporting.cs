using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// GPS Reporting service.
    /// When present on a station, this interface indicates that the station is getting GPS information from a GPS reporting network.
    /// </summary>
    public interface IGPSReporting
    {
        void BuildServerStationList();

        void SaveStation();

        /// <summary>
        /// flag adds or removes the named station in the position server list.
        /// </summary>
        void UpdatePositionServerList(string stationName, bool flag);
    }
}
