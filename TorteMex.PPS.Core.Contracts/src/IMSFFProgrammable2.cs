namespace TorteMex.PPS.Core.Contracts
{
    //
    // IMSFFProgrammable interface. 
	// Communicates whether a station is to be programmed to an MSFF device
    //
    public interface IMSFFProgrammable2 : IMSFFProgrammable
	{
        /// <summary>
        /// True when the station can only be programmed through MSFF.
        /// </summary>
        bool SupportOnlyMSFFProgramming { get; }
    }
}
