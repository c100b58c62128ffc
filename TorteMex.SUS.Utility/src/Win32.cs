using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// The Windows API functions, constants and structures that the SUS programs call.
	/// </summary>
	public static class Win32
	{
		public const uint INFINITE = 0xFFFFFFFF;
		public const int WAIT_OBJECT_0 = 0;
		public const uint SHFS_HIDESIPBUTTON = 0x0008;

		[StructLayout(LayoutKind.Sequential)]
		public struct TRIVERTEX
		{
			public int x;
			public int y;
			public ushort Red;
			public ushort Green;
			public ushort Blue;
			public ushort Alpha;

			/// <summary>
			/// Each colour channel is 16 bits wide, so the 8-bit value goes into the high byte.
			/// </summary>
			public TRIVERTEX(int x, int y, Color color)
			{
				this.x = x;
				this.y = y;
				Red = (ushort)(color.R << 8);
				Green = (ushort)(color.G << 8);
				Blue = (ushort)(color.B << 8);
				Alpha = (ushort)(color.A << 8);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct GRADIENT_RECT
		{
			public uint UpperLeft;
			public uint LowerRight;

			public GRADIENT_RECT(uint upperLeft, uint lowerRight)
			{
				UpperLeft = upperLeft;
				LowerRight = lowerRight;
			}
		}

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool SetEvent(IntPtr hEvent);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern int WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern uint GetLogicalDriveStrings(uint nBufferLength, [Out] char[] lpBuffer);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentProcess();

		[DllImport("user32.dll")]
		public static extern IntPtr GetCapture();

		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr SetFocus(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("msimg32.dll", SetLastError = true)]
		public static extern bool GradientFill(IntPtr hdc, TRIVERTEX[] pVertex, uint dwNumVertex, GRADIENT_RECT[] pMesh, uint dwNumMesh, uint dwMode);

		/// <summary>
		/// Windows CE only: hides parts of the shell around a full screen window.
		/// </summary>
		[DllImport("aygshell.dll")]
		public static extern bool SHFullScreen(IntPtr hwndRequester, uint dwState);

		/// <summary>
		/// Windows CE only: resets the idle timer that puts the device to sleep.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern void SystemIdleTimerReset();

		/// <summary>
		/// True for a 64-bit process, or a 32-bit process running on 64-bit Windows.
		/// </summary>
		public static bool Is64BitOperatingSystem()
		{
			bool wow64 = false;
			return IntPtr.Size == 8 || (IsWow64Process(GetCurrentProcess(), out wow64) && wow64);
		}
	}
}
