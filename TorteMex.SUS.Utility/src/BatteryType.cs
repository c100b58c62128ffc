namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Zero is LithiumIon, so an unset field means LithiumIon, not Unknown.
	/// </summary>
	public enum BatteryType
	{
		LithiumIon		= 0,
		Alkaline		= 1,		// AA Alkaline with external holder
		Unknown			= 2,

		// Names that the SUS parts use for the types above.
		LITHIUM			= LithiumIon,
		ALKALINE		= Alkaline
	}
}
