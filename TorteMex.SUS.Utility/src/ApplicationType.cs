namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Zero is AT_UNKNOWN, so an uninitialised field reads as unknown.
	/// </summary>
	public enum ApplicationType
	{
		AT_UNKNOWN		= 0x0,
		AT_POSITIONS	= 0x1,
		AT_MESSAGING	= 0x2,
		KEYTOOLS		= 0x4,
		REMOTEACCESS	= 0x8,
		INTERNAL		= 0x10,
		VoiceAndDataApplication	= 0x20,
		WaveformInstaller	= 0x40,
		WaveformDesigner	= 0x80,

		// Names that the SUS parts use for the types above.
		Undefined		= AT_UNKNOWN,
		Position		= AT_POSITIONS,
		Messaging		= AT_MESSAGING
	};
}
