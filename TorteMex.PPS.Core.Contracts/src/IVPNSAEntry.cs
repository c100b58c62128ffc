/*
 * A VPN security association entry. Its source and destination are plain objects that also have
 * station and waveform views, and it carries addresses and masks plus a tunnel endpoint and
 * gateway. It is tied to a black tunnel through SetAssociatedTunnel, and IsAssociatedTunnelEqual
 * compares that tunnel with another entry's or with a tunnel directly.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IVPNSAEntry : IExportableToXml
    {
        /// <summary>
        /// This flag is read-only here, while IVPNPolicyEntry lets it be set.
        /// </summary>
        bool IsUserEntry { get; }
        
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

        IANW2Waveform TunnelEndpointWaveform { get; set; }
        IANW2Waveform TunnelGatewayWaveform { get; set; }

        IStation TunnelEndpointStation { get; set; }

        bool IsAssociatedTunnelEqual(IVPNSAEntry entry);
        bool IsAssociatedTunnelEqual(IBlackTunnel tunnel);

        void SetAssociatedTunnel(IBlackTunnel tunnel);

        /// <summary>
        /// The DH group, encryption, signature and lifetime settings each pair a UseDefault flag
        /// with an explicit integer value.
        /// </summary>
        bool UseDefaultDHGroup { get; set; }
        int DHGroupAsInteger { get; set; }

        bool UseDefaultEncryption { get; set; }
        int EncryptionAsInteger { get; set; }

        bool UseDefaultSignature { get; set; }
        int SignatureAsInteger { get; set; }
        
        bool UseDefaultLifetime { get; set; }
        int Lifetime { get; set; }

        /// <summary>
        /// IsDuplicate compares against a pair of source and destination objects, not against
        /// addresses.
        /// </summary>
        bool IsDuplicate(object sourceObject, object destinationObject);

        /// <summary>
        /// A settable flag for whether this entry is left out of programming.
        /// </summary>
        bool OmitFromProgramming { get; set; }

        IBlackTunnel AssociatedTunnel { get; }
    }
}
