/*
 * A VPN policy entry between a source object and a destination object, each also exposed as a
 * station and a waveform. It carries addresses and masks, an integer action and a user-entry flag.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IVPNPolicyEntry : IExportableToXml
    {
        /// <summary>
        /// Source and destination are set as plain objects; their station and waveform views are
        /// read-only.
        /// </summary>
        object SourceObject { get; set; }
        IStation SourceStation { get; }
        IANW2IPWaveform SourceWaveform { get; }

        object DestinationObject { get; set; }
        IStation DestinationStation { get; }
        IANW2IPWaveform DestinationWaveform { get; }

        IIPAddress SourceIP { get; set; }
        IIPAddress SourceMask { get; set; }

        IIPAddress DestinationIP { get; set; }
        IIPAddress DestinationMask { get; set; }

        int ActionAsInteger { get; set; }
        
        bool IsUserEntry { get; set; }
    }
}
