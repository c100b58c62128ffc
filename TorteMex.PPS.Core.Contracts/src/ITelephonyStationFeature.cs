/*
 * Settable phone extension and prefix strings for a station.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITelephonyStationFeature
    {
        string StationPhoneExtension { get; set;}
        string StationPhonePrefix { get; set; }
    }
}
