using System.Diagnostics;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display.Utility
{
    /// <summary>
    /// Starts the external programs that module buttons launch.
    /// </summary>
    public static class Process
    {
        /// <summary>
        /// Starts the program at applicationPath with the given command line. A positive
        /// waitMilliseconds waits that long for the program to exit; 0 returns at once.
        /// </summary>
        public static void StartProcess(string name, string applicationPath, string commandLine, int waitMilliseconds)
        {
            Logger.Log(LogLevel.Info, "Starting " + name + ": " + applicationPath + " " + commandLine);
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new ProcessStartInfo(applicationPath, commandLine));
            if (process != null && waitMilliseconds > 0)
            {
                process.WaitForExit(waitMilliseconds);
            }
        }
    }
}
