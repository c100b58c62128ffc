/*
 * Declares kernel32 functions and constants for opening a device such as a COM port by name,
 * clearing its communication errors and closing a raw handle.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    /// <summary>
    /// The Win32 class is a wrapper to provide access to necessary Windows APIs
    /// </summary>
    public class Win32
    {
        public const UInt32 GENERIC_READ            = 0x80000000;
        public const UInt32 GENERIC_WRITE           = 0x40000000;
        public const UInt32 OPEN_EXISTING           = 3;
        /// <summary>
        /// Has the same bits as GENERIC_WRITE, but goes in dwFlagsAndAttributes rather than
        /// dwDesiredAccess, so the two do not clash.
        /// </summary>
        public const UInt32 FILE_FLAG_OVERLAPPED    = 0x40000000;    

        public const int INVALID_HANDLE = -1;

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why an open failed.
        /// </summary>
        [DllImport("kernel32", SetLastError=true, CharSet=CharSet.Auto)]
        public static extern SafeFileHandle CreateFile(
            string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition,
            uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32")]
        public static extern int ClearCommError(
            IntPtr hFile,
            out UInt32 lpErrors,
            IntPtr lpStat);

        [DllImport("kernel32")]
        public static extern bool CloseHandle(
            IntPtr hObject);
    }
}
