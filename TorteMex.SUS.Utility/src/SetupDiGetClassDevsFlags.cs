/*
 * Each value is a separate single bit, so several can be OR'ed into one uint mask.
 */
using System;

namespace TorteMex.SUS.Utility
{
	[Flags]
	internal enum SetupDiGetClassDevsFlags : uint
	{
		Default         	= (0x00000001), 
		Present         	= (0x00000002), 
		AllClasses      	= (0x00000004),
		Profile         	= (0x00000008),
		DeviceInterface 	= (0x00000010)
	}
}
