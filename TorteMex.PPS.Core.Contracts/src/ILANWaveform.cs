using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;


namespace TorteMex.PPS.Core.Contracts
{
    //
    // LAN Waveform interface.
    // 
	// Implementation within 3.x is intentionally left abstract for potential separate tertiary
	// LAN waveform plugins.  Build to support the lowest PPS revision.
    //
    public interface ILANWaveform : IANW2IPWaveform
    {
        /// <summary>
        /// Extra routed networks kept apart from the main LAN subnet.
        /// </summary>
        IAdditionalNetworks AdditionalNetworks { get; }
        /// <summary>
        /// Read-only here, unlike the settable Gateway on IIntLANWaveform.
        /// </summary>
        IIPAddress Gateway { get; }
    }
}
