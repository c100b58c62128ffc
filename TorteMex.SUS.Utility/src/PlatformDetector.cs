using System;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Tells whether SUS runs on the leader radio itself, a Windows CE device, or on a PC.
	/// </summary>
	public static class PlatformDetector
	{
		public static bool IsLeaderRadioPlatform
		{
			get { return Environment.OSVersion.Platform == PlatformID.WinCE; }
		}
	}
}
