namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Zero is MT_UNKNOWN, the value of any unset field.
	/// </summary>
	public enum ModuleType
	{
		MT_UNKNOWN		= 0x0,
		MT_TRUE			= 0x1,
		MT_EXE			= 0x2,
		// STANDALONE, PLUGIN and INTERNAL are written to SUS.config under their own names, so
		// each keeps a value of its own.
		STANDALONE		= 0x4,
		PLUGIN			= 0x8,
		INTERNAL		= 0x10,
		TroposcatterModule	= 0x20,
		MockPanelModule	= 0x40,

		// Names that the SUS parts use for the types above.
		Undefined		= MT_UNKNOWN
	}
}
