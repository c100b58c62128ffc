/*
 * Station configuration for retransmission: an on flag, a string-enum mode, an audio mute flag,
 * and transmit and receive addresses.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStationRetransmitConfiguration : IConfiguration
    {
        bool Retransmit { get; set; }
        IStringEnum Mode { get; set; }
        bool MuteAudio { get; set; }
        IIPAddress TransmitIP { get; set; }
        IIPAddress ReceiveIP { get; set; }
    }
}
