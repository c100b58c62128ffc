/*
 * One satellite channel code: an integer id, downlink and uplink frequencies read through methods,
 * and four read-only bandwidth category flags.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface ISatelliteChannelFreqCode
    {
        int FrequencyID();
        double DownlinkFrequency();
        double UplinkFrequency();

        bool IsNarrowBand { get; }
        bool IsWideBand { get; }

        bool IsOtherNarrowBand { get; }
        bool IsOtherWideBand { get; }
    }
}
