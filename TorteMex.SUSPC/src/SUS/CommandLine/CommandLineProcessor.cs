/*
 * Parses the command-line switches into local settings, then prints usage, reports a forced
 * failure, or drives the connected radio. Driving the radio means signing in, then either updating
 * its firmware or waiting for it to reconnect. The result is kept in a static exit code that
 * callers read through ApplicationExitCode after ProcessCommandLine returns; until then it reads
 * Success. The nested Callbacks object serves both the firmware updater and the data downloader.
 * It prints their progress, supplies firmware files found beside the application and reports
 * whether to reset. Its error handler also writes the shared exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Display;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Firmware;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Interfaces.Status;

namespace TorteMex.SUS.CommandLine
{
    public static class CommandLineProcessor
    {
        /// <summary>
        /// Starts as Success and is overwritten by each failure path, including the Callbacks error
        /// handler; whichever path writes last sets the reported code.
        /// </summary>
        static ExitCode applicationExitCode = ExitCode.Success;

        public static ExitCode ApplicationExitCode
        {
            get { return applicationExitCode; }
        }

        /// <summary>
        /// Makes one left-to-right pass over the arguments. Each failing switch sets the exit code,
        /// asks for help and sets i to args.Length, which ends the loop, so later arguments are
        /// never read. For "-x -ff" the loop stops at "-x" and -ff is not seen. For "-ff -x" both
        /// are read, and the final branch still reports ForcedFail.
        /// </summary>
        public static void ProcessCommandLine(string[] args)
        {
            bool proceed = true;
            FirmwareInfo firmwareInfo = null;
            bool forceFail = false;
            bool displayHelp = false;
            string userName = string.Empty;
            string password = string.Empty;
            bool resetRadio = false;

            // With no arguments nothing is parsed and proceed stays true, so the radio is driven
            // with empty credentials and no firmware.
            if (args.Length > 0)
            {
                Logger.Log(LogLevel.Function, "Command line arguments present, processing...");
                for (int i = 0; i < args.Length; i++)
                {
                    string validateString = string.Empty;
                    switch (args[i])
                    {
                        // Does not end the loop, so later switches are still parsed; any later
                        // errors are overridden by the ForcedFail code set at the end.
                        case "-ff":
                            proceed = false;
                            forceFail = true;
                            break;
                        case "-p":
                            bool firmwarePathParamFound = true;
                            validateString = string.Empty;
                            // Moves past the switch so that the next argument is taken as the file
                            // path.
                            i++;
                            if (i < args.Length)
                            {
                                validateString = args[i];
                                FileInfo fileInfo = new FileInfo(validateString);
                                firmwarePathParamFound = fileInfo.Exists;
                                try
                                {
                                    // A file that exists but cannot be parsed as firmware also
                                    // counts as not found.
                                    firmwareInfo = new FirmwareInfo(validateString);
                                }
                                catch (Exception)
                                {
                                    firmwarePathParamFound = false;
                                }
                                if (!firmwarePathParamFound)
                                {
                                    System.Console.WriteLine(string.Format("Could not open firmware in file: {0}", args[i]));
                                    System.Console.WriteLine();
                                    applicationExitCode = ExitCode.InvalidFirmwareFileSpecified;
                                    displayHelp = true;
                                    proceed = false;
                                    i = args.Length;
                                }
                            }
                            else
                            {
                                System.Console.WriteLine("Please specify a firmware file path");
                                applicationExitCode = ExitCode.NoFirmwareFileSpecified;
                                displayHelp = true;
                                proceed = false;
                                i = args.Length;
                            }
                            break;
                        case "-r":
                            resetRadio = true;
                            break;
                        case "-c":
                            i++;
                            // The value must split on ':' into exactly two parts: "admin:secret"
                            // gives "admin" and "secret", ":" gives two empty strings, and "a:b:c"
                            // or a missing value is rejected.
                            string[] credentials = i < args.Length ? args[i].Split(':') : new string[0];
                            if (credentials.Length != 2)
                            {
                                System.Console.WriteLine("Unable to process credentials.");
                                System.Console.WriteLine();
                                applicationExitCode = ExitCode.UnableToAuthenticate;
                                displayHelp = true;
                                proceed = false;
                                i = args.Length;
                            }
                            else
                            {
                                userName = credentials[0];
                                password = credentials[1];
                            }
                            break;
                        // Leaves proceed true, so after the usage text the radio is still
                        // processed with the other switches.
                        case "-?":
                            displayHelp = true;
                            break;
                        // Any unrecognised argument fails with the ForcedFail code, but forceFail
                        // stays false, so the usage text opens with the syntax error line.
                        default:
                            applicationExitCode = ExitCode.ForcedFail;
                            displayHelp = true;
                            proceed = false;
                            i = args.Length;
                            break;
                    }
                }
                Logger.Log(LogLevel.Function, "Command line argument processing complete.");
            }

            if (displayHelp)
            {
                // Parsing stopped on an error only when proceed is false without -ff; -? alone or
                // -ff gets the descriptive heading instead.
                if (!proceed && !forceFail)
                {
                    System.Console.WriteLine("The syntax of the command is incorrect.");
                }
                else
                {
                    System.Console.WriteLine("Runs the SPR Utility Software.");
                }
                System.Console.WriteLine(string.Empty);
                System.Console.WriteLine("SUS [-ff] [-p firmwarefile] [-c userName:password] [-r] [-?]");
                System.Console.WriteLine("  -ff    Forces the application to return an error code immediately,");
                System.Console.WriteLine("         no matter what other command line arguments are specified.");
                System.Console.WriteLine("  -p     Specifies firmware to be programmed.");
                System.Console.WriteLine("  -c     Specified credentials.  If not specified, uses empty strings for user name and password.");
                System.Console.WriteLine("  -r     Resets the radio. If -p is specified, the reset occurs after programming.");
                System.Console.WriteLine("  -?     Shows this message.");
                System.Console.WriteLine(string.Empty);
            }

            if (proceed)
            {
                // Shutdown below is reached whether or not a radio is found.
                RadioManager radioManager = RadioManager.GetInstance();
                radioManager.Initialize(IntPtr.Zero);
                SPRRadio theRadio = radioManager.CurrentRadio;
                if (theRadio != null)
                {
                    // The reset flag from -r is handed to the callbacks, which return it from
                    // PerformReset.
                    Callbacks callbacks = new Callbacks(resetRadio);
                    try
                    {
                        // A RadioException is swallowed here; success is judged only by the
                        // Authenticated check that follows.
                        theRadio.Authenticate(userName, password);
                    }
                    catch (RadioException) { }
                    if (!theRadio.Authenticated)
                    {
                        System.Console.WriteLine("Unable to authenticate radio.");

                        applicationExitCode = ExitCode.UnableToAuthenticate;
                    }
                    else
                    {
                        // A radio back from a reset is connected anew and asks to be signed in
                        // again: it gets the credentials of the command line.
                        radioManager.AuthenticationRequest += delegate(object sender, AuthenticationRequestEventArgs e)
                        {
                            try
                            {
                                e.Radio.Authenticate(userName, password);
                            }
                            catch (RadioException) { }
                        };
                        //device is authenticated
                        //if firmware is specified, then perform update
                        //if not, then wait until reset is complete
                        if (firmwareInfo != null)
                        {
                            // The same Callbacks instance is passed for both callback roles.
                            FirmwareUpdater firmwareUpdater = new FirmwareUpdater(callbacks, callbacks);
                            firmwareUpdater.LoadRadioFirmware();
                            // Any difference in version, higher or lower, leads to an update
                            // attempt; whether it is allowed is left to IsFirmwareUpgradeAllowed.
                            if (firmwareInfo.CompareTo(firmwareUpdater.RadioFirmwareInfo) != 0)
                            {
                                if (firmwareUpdater.IsFirmwareUpgradeAllowed(firmwareInfo))
                                {
                                    firmwareUpdater.PerformUpdate(firmwareInfo);

                                    //wait for download to complete
                                    if (callbacks.DownloadManager != null)
                                    {
                                        callbacks.DownloadManager.JoinOnTransfer();
                                    }
                                }
                                else
                                {
                                    System.Console.WriteLine("The radio cannot be updated to the selected version.");
                                    applicationExitCode = ExitCode.UnableToUpgradeToSelected;
                                }
                            }
                            else
                            {
                                System.Console.WriteLine("The radio already contains that firmware version.");
                                applicationExitCode = ExitCode.RadioAlreadyUpToDate;
                            }
                        }
                        else
                        {
                            // With no firmware to load, a single ReconnectItem is queued and the
                            // call blocks until the transfer ends.
                            List<IDownloadItem> radioItems = new List<IDownloadItem>();
                            radioItems.Add(new ReconnectItem());
                            DataDownloader downloader = new DataDownloader(radioItems, callbacks);
                            downloader.TransferItemsToRadio();
                            downloader.JoinOnTransfer();
                        }
                    }
                }
                else
                {
                    System.Console.WriteLine("No radio connected.");
                    applicationExitCode = ExitCode.NoRadioConnected;
                }
                radioManager.Shutdown();
            }
            else if (forceFail)
            {
                // Reached only when no radio work ran and -ff was read, which makes ForcedFail the
                // final code.
                System.Console.WriteLine("The program exited with an error code.");
                applicationExitCode = ExitCode.ForcedFail;
            }
        }

        /// <summary>
        /// Console implementation of both callback interfaces. One instance lives for one
        /// command-line run and holds the reset flag, the host firmware list, the downloader and
        /// the last progress type.
        /// </summary>
        internal class Callbacks : IFirmwareUpdaterCallback, IDataDownloaderCallback
        {
            /// <summary>
            /// Stays null until the first GetFirmwareInfo call loads it, so the firmware directory
            /// is scanned at most once.
            /// </summary>
            List<FirmwareInfo> hostFirmwareInfo = null;
            bool reset = false;
            readonly string firmwareDirectory = "firmware";
            readonly string firmwareExtension = "*.bin";
            private DataDownloader downloader = null;

            public Callbacks(bool reset)
            {
                this.reset = reset;
            }

            #region IFirmwareUpdaterCallback Members

            /// <summary>
            /// Always approves the download without asking the user.
            /// </summary>
            public bool OkToProceedWithDownload(FirmwareInfo info)
            {
                return true;
            }

            /// <summary>
            /// Searches the host firmware in load order and returns the first entry whose version
            /// has the requested major and minor parts. For example, "2.15.3" gives 2 and 15 and
            /// matches (2, 15). Versions with fewer than two parts, or with parts that are not
            /// numbers, are skipped. When nothing matches, the method returns false and leaves
            /// firmwareInfo as passed in.
            /// </summary>
            public bool GetFirmwareInfo(int majorVersion, int minorVersion, ref FirmwareInfo firmwareInfo)
            {
                bool retVal = false;
                if (hostFirmwareInfo == null)
                {
                    LoadHostFirmware();
                }
                foreach (FirmwareInfo info in hostFirmwareInfo)
                {
                    try
                    {
                        string[] parts = info.Version.Split('.');
                        int maj = int.Parse(parts[0]);
                        int min = int.Parse(parts[1]);
                        if (maj == majorVersion && min == minorVersion)
                        {
                            retVal = true;
                            firmwareInfo = info;
                            break;
                        }
                    }
                    catch { }
                }
                return retVal;
            }

            /// <summary>
            /// Builds the path as the application path plus "firmware". If that directory is
            /// missing, the method tries to create it and leaves the list empty. Otherwise each
            /// *.bin file is parsed, and files that fail to parse are skipped. Because the list is
            /// no longer null afterwards, files added later are not picked up.
            /// </summary>
            private void LoadHostFirmware()
            {
                hostFirmwareInfo = new List<FirmwareInfo>();
                string firmwarePath = ApplicationHelper.ApplicationPath +
                    Path.DirectorySeparatorChar + firmwareDirectory;
                DirectoryInfo dirInfo = new DirectoryInfo(firmwarePath);
                if (!dirInfo.Exists)
                {
                    try
                    {
                        Directory.CreateDirectory(firmwarePath);
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
                FileInfo[] fileInfoArray = dirInfo.GetFiles(firmwareExtension);
                if (fileInfoArray.Length > 0)
                {
                    foreach (FileInfo fInfo in fileInfoArray)
                    {
                        try
                        {
                            FirmwareInfo firmwareInfo = new FirmwareInfo(fInfo.FullName);
                            hostFirmwareInfo.Add(firmwareInfo);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the -r setting given to the constructor.
            /// </summary>
            public bool PerformReset()
            {
                return reset;
            }

            public void DownloadStarting()
            {
                System.Console.WriteLine("Starting firmware download to radio.");
            }
            #endregion

            #region IRadioManagerCallback Members
            public void RadioListUpdated(RadioListUpdateEventArgs e)
            {

            }
            #endregion

            #region IDataDownloaderCallback Members

            public void ShowMessage(string errorMessage)
            {
                System.Console.WriteLine(errorMessage);
            }

            public void HandleRadioException(RadioException radioException, SPRRadio theRadio)
            {
                System.Console.WriteLine("Exception from the radio: " + radioException.Message);
            }

            public void OnWaitStateEntered(string status)
            {
                System.Console.WriteLine(status);
            }

            public void OnTransferringStateEntered(string status)
            {
                System.Console.WriteLine(status);
            }

            public void OnCompletedStateEntered(string status)
            {
                System.Console.WriteLine(status);
            }

            public void OnSuccessStateEntered(string status)
            {
                System.Console.WriteLine(status);
            }

            /// <summary>
            /// The only callback that changes the outcome: it sets the shared exit code to
            /// ErrorDuringRadioComms.
            /// </summary>
            public void OnErrorStateEntered(string status, string details)
            {
                System.Console.WriteLine();
                System.Console.WriteLine(status);
                System.Console.Write("Details: ");
                System.Console.WriteLine(details);
                applicationExitCode = ExitCode.ErrorDuringRadioComms;
            }

            public void InitializeFirmwareList(string message)
            {
            }

            /// <summary>
            /// Prints one '#' per numeric update below 100 without a newline, so the marks build a
            /// progress bar. A value of 100 or more ends the line and announces that the radio is
            /// loading the firmware. For example, "42" prints '#', and "100" prints the newline and
            /// the message. Text that is not a number is printed as it stands.
            /// </summary>
            public void RadioFirmwareDownloadUpdate(Object sender, RadioFirmwareDownloadEventArgs e)
            {
                try
                {
                    int progressReport = int.Parse(e.ProgressResponse);
                    if (progressReport < 100)
                    {
                        System.Console.Write('#');
                    }
                    else
                    {
                        System.Console.WriteLine();
                        System.Console.WriteLine("The firmware has been transferred.  The radio will now load the firmware - this may take a while.");
                    }
                }
                catch (FormatException )
                {
                    System.Console.WriteLine(e.ProgressResponse);
                }
                Progress = e.ProgressType;
            }

            public void SetProgress(ProgressReportType progressType)
            {
                Progress = progressType;
            }

            /// <summary>
            /// Holds INVALID until the first progress update or SetProgress call.
            /// </summary>
            private ProgressReportType progress = ProgressReportType.INVALID;

            private ProgressReportType Progress
            {
                get { return progress; }
                set { progress = value; }
            }

            /// <summary>
            /// Filled through its public setter; ProcessCommandLine reads it to wait for a firmware
            /// transfer.
            /// </summary>
            public TorteMex.SUS.DownloadItems.DataDownloader DownloadManager
            {
                get { return downloader; }
                set { downloader = value; }
            }
            #endregion
        }
    }
}
