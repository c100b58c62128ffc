/*
 * A plain struct holding a Size, a class Guid, DevInst and a reserved pointer.
 */
using System;

namespace TorteMex.SUS.Utility
{
	internal struct DeviceInfoData
	{
		public uint Size;
		public Guid ClassGuid;
		public uint DevInst;
		public IntPtr Reserved;
	}
}
