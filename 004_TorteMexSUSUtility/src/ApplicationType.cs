namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Zero is AT_UNKNOWN, so an uninitialised field reads as unknown.
	/// </summary>
	public enum ApplicationType
	{
		AT_UNKNOWN		= 0x0,
		AT_POSITIONS	= 0x1,
		AT_MESSAGING	= 0x2
	};
}
