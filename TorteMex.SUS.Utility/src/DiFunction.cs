namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Device installation function codes (DIF_*) passed to the class installer.
	/// </summary>
	internal enum DiFunction : uint
	{
		PropertyChange = 0x00000012
	}
}
