using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// A 2nd interface for generic channels
    /// </summary>
    public interface IRTPChannel2 : IRTPChannel
    {
        /// <summary>
        /// Gets and sets the remote IP address
        /// </summary>
        IIPAddress RemoteIPAddress { get; set; }

        /// <summary>
        /// Gets and sets the remote port
        /// </summary>
        int RemotePort { get; set; }

        /// <summary>
        /// Gets and sets the local IP address
        /// </summary>
        IIPAddress LocalIPAddress { get; set; }

        /// <summary>
        /// Gets and sets the local port
        /// </summary>
        int LocalPort { get; set; }

        /// <summary>
        /// Gets and sets the DTMF setting
        /// </summary>
        bool DTMF { get; set; }

        /// <summary>
        /// Gets and sets the codec as int
        /// </summary>
        int CodecAsInt { get; set; }

        /// <summary>
        /// Gets and sets the RxOnly setting
        /// </summary>
        bool RxOnly { get; set; }

        /// <summary>
        /// Gets and sets the MuteAudio setting
        /// </summary>
        bool MuteAudio { get; set; }
    }
}
