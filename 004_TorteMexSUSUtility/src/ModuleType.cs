namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Zero is MT_UNKNOWN, the value of any unset field.
	/// </summary>
	public enum ModuleType
	{
		MT_UNKNOWN		= 0x0,
		MT_TRUE			= 0x1,
		MT_EXE			= 0x2
	}
}
