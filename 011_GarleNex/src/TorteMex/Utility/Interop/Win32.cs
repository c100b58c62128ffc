using System;
using System.Runtime.InteropServices;

namespace TorteMex.Utility.Interop
{
    /// <summary>
    /// Provides a static interface to Win32 API functions.  We'll expose the particular functions that we
    /// personally are using, but other functions are elsewhere defined and can be imported here as
    /// available, desirable.
    /// </summary>
    public class Win32
    {
        #region Constants

        /// <summary>
        /// These values are passed as the access mask of CreateFile; combine them with a bitwise OR
        /// to open a port for both reading and writing.
        /// </summary>
        public const UInt32 GENERIC_READ = 0x80000000;
        public const UInt32 GENERIC_WRITE = 0x40000000;
        public const UInt32 OPEN_EXISTING = 3;
        /// <summary>
        /// This flag asks for overlapped (asynchronous) I/O, so any reads and writes on that handle
        /// must supply an OVERLAPPED structure.
        /// </summary>
        public const UInt32 FILE_FLAG_OVERLAPPED = 0x40000000;
        /// <summary>
        /// CreateFile returns -1 rather than zero on failure, so compare the returned IntPtr
        /// against this value.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        #endregion

        #region Win32 API Function Definitions

        #region Low Level File Handling Imports
        [DllImport("kernel32.dll")]
        public static extern IntPtr CreateFile(
            string lpFileName,
            UInt32 dwDesiredAccess,
            UInt32 dwShareMode,
            IntPtr lpSecurityAttributes,
            UInt32 dwCreationDisposition,
            UInt32 dwFlagsAndAttributes,
            IntPtr hTemplateFile
        );

        /// <summary>
        /// A nonzero return means success; the error flags come back in lpErrors, and passing
        /// IntPtr.Zero for lpStat skips the status copy.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int ClearCommError(IntPtr hFile, out UInt32 lpErrors, IntPtr lpStat);

        [DllImport("Kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);


        #endregion
        #endregion
    }
}
