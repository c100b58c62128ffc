using System;
using System.Windows.Forms;

using TorteMex.SUS.Display;
using TorteMex.SUS.Utility;
using TorteMex.SUS.CommandLine;

namespace TorteMex.SUS
{
	/// <summary>
	/// The Main class is the main entry point for the application.
	/// </summary>
	static class Program
	{
        /// <summary>
        /// The main entry point for the SUS application.
        /// </summary>
		[MTAThread]
        static int Main(string[] args)
        {
            // Test for any command line args
            int appExitCode = (int)ExitCode.Success;
            Logger.Log(LogLevel.infoNormal, "***** SUS PDA Startup *****");
            // Only the first instance does any work. A second launch brings the running instance
            // forward and exits with Success.
            using (AppExecutionManager check = new AppExecutionManager("SUS"))
            {
                if (check.IsFirstInstance)
                {
                    if (args.Length > 0)
                    {
                        CommandLineProcessor.ProcessCommandLine(args);
                        // Only command-line runs can return a non-zero exit code. The interactive
                        // form always returns Success.
                        appExitCode = (int)CommandLineProcessor.ApplicationExitCode;
                    }
                    else
                    {
                        Application.Run(new MainForm());
                    }
                }
                else
                {
                    check.ShowOriginalInstance();
                }
            }
            Logger.Log(LogLevel.debug, "***** SUS PDA Shutdown *****");
            return appExitCode;
        }
    }
}
