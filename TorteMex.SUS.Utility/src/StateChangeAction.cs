using System;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Enum of state change possibilities
	/// </summary>
	internal enum StateChangeAction : uint
	{
		/// <summary>
		/// Values start at 1, so default(StateChangeAction) matches no named action.
		/// </summary>
		Enable      = 0x00000001,
		Disable     = 0x00000002,
		PropChange  = 0x00000003,
		Start       = 0x00000004,
		Stop        = 0x00000005
	}
}
