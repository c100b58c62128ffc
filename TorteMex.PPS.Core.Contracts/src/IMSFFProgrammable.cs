using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // IMSFFProgrammable interface. 
	// Communicates whether a station is to be programmed to an MSFF device
    //
    public interface IMSFFProgrammable : IFIIIStation
	{
        /// <summary>
        /// Set once a mission plan has been made for the MSFF device.
        /// </summary>
        bool MissionPlanCreated { get; set; }
    }
}
