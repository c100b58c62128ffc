namespace TorteMex.PPS.Core.Contracts
{
	/// <summary>
	/// These plugins are intended to check for compatibility issues in Situational Awareness scenarios where a DTE 
	/// is expected to operate traffic with direction link on multiple Radios (SpectraLink VoWLAN Phones or 
	/// RF-5800 Managed Handheld Radios, for example).
	/// </summary>
    public interface ICheckSituationalAwareness
    {
        /// <summary>
        /// Checks the plan for situational awareness compatibility issues.
        /// </summary>
        void CheckSituationalAwareness();
    }
}
