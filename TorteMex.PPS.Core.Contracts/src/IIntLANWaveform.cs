using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // IntLAN Waveform interface.
    // 
	// Implementation within 4.1 is intentionally left abstract for potential separate tertiary 
    // waveform plugins. Build to support the lowest PPS revision.
    //
    public interface IIntLANWaveform : ILinkable2, IAbstractWaveform
	{
        // IP type and translation
        IIPAddress Subnet { get; set; }
        /// <summary>
        /// The mask pairs with Subnet to define the LAN range. Gateway should sit inside that
        /// range.
        /// </summary>
        IIPAddress Mask { get; set; }
        IIPAddress Gateway { get; set; }
	}
}
