using System;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Enum of scoped possibilities when accessing registry
	/// </summary>
	[Flags]
	internal enum Scopes : uint
	{
		/// <summary>
		/// Global applies to all hardware profiles, while ConfigSpecific uses HwProfile.
		/// </summary>
		Global = 0x00000001,	// global config
		ConfigSpecific = 0x00000002,	// Configuration-specific
		ConfigGeneral = 0x00000004	// Configuration-independent
	}
}
