using System;
using System.Threading;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Keeps a Windows CE device from going to sleep during a long transfer by resetting its idle
	/// timer every few seconds while the wakeup timer runs. On a PC it does nothing.
	/// </summary>
	public class PreventPDASleep
	{
		private const int WakeupIntervalMilliseconds = 5000;
		private Timer wakeupTimer;

		public void StartWakeupTimer()
		{
			if (wakeupTimer == null && Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				wakeupTimer = new Timer(delegate { Win32.SystemIdleTimerReset(); }, null, 0, WakeupIntervalMilliseconds);
			}
		}

		public void StopWakeupTimer()
		{
			if (wakeupTimer != null)
			{
				wakeupTimer.Dispose();
				wakeupTimer = null;
			}
		}
	}
}
