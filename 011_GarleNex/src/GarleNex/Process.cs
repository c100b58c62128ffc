using System.Diagnostics;
using System.IO;

namespace GarleNex
{
    /// <summary>
    /// Starts the third-party SA applications that the routing names.
    /// </summary>
    public static class Process
    {
        /// <summary>
        /// Starts the program at applicationPath unless a process of that name (file name, with or
        /// without its extension) already runs. A nonzero waitMilliseconds waits that long for the
        /// new program to exit; 0 returns at once.
        /// </summary>
        public static void StartProcess(string name, string applicationPath, uint waitMilliseconds)
        {
            if (System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name)).Length > 0)
                return;

            SOLBENIAPlugIn.Log.AppendLineToLog("Starting " + name + ": " + applicationPath);
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new ProcessStartInfo(applicationPath));
            if (process != null && waitMilliseconds > 0)
            {
                process.WaitForExit((int)waitMilliseconds);
            }
        }
    }
}
