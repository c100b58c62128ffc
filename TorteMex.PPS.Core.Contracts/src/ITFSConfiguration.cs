/*
 * HAIPE station configuration with an enable flag and a value for TFS packet length.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITFSConfiguration : IConfiguration<IHAIPEStationFeature>
    {
        bool TFSPacketLengthEnable { get; set; }
        int TFSPacketLength { get; set; }
    }
}
