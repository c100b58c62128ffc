namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// List of BatteryStatus values
	/// </summary>
	public enum BatteryStatus
	{
		/// <summary>
		/// Unknown sits below Ok, and default(BatteryStatus) is Ok, not Unknown.
		/// </summary>
		Unknown = -1,	// Cannot determine battery status
		Ok = 0,			// Normal battery voltage
		Low = 1,		// Low battery 
		Critical = 2	// Immenent shutdown
	}
}
