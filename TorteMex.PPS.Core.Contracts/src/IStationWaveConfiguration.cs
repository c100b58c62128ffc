/*
 * Station configuration with settable primary and secondary RTP channels.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStationWaveConfiguration : IConfiguration
    {
        IRTPChannel PrimaryChannel {get; set;}
        IRTPChannel SecondaryChannel { get; set; }
    }
}
