/*
 * Entry point that allows only one running instance, keyed by uniqueId. The first instance runs
 * command-line mode when given arguments and takes its exit code; without arguments it opens
 * MainForm. A later instance instead calls ShowOriginalInstance.
 */
using System;
using System.Windows.Forms;

using TorteMex.SUS.CommandLine;
using TorteMex.SUS.Display;
using TorteMex.SUS.Utility;

namespace TorteMex.SUSPC
{
    /// <summary>
    /// Class with program entry point.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Program entry point.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            int exitCode = 0;
            Logger.Log(LogLevel.Diagnostic, "***** SUS Desktop Startup *****");
            // The guard is disposed before Environment.Exit is called.
            using (AppExecutionManager appExecMgr = new AppExecutionManager(uniqueId))
            {
                if (appExecMgr.IsFirstInstance)
                {
                    if (args.Length > 0)
                    {
                        CommandLineProcessor.ProcessCommandLine(args);
                        exitCode = (int)CommandLineProcessor.ApplicationExitCode;
                    }
                    else
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new MainForm());
                    }
                }
                else
                    appExecMgr.ShowOriginalInstance();
            }
            Logger.Log(LogLevel.FatalError, "***** SUS Desktop Shutdown *****");
            // The window and second-instance paths leave exitCode at 0.
            Environment.Exit(exitCode);
        }

        private const string uniqueId = "{5F9C9583-263F-4ad2-A09D-CA58609E1261}";
    }
}
