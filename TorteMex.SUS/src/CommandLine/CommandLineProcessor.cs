/*
 * Runs the program without a window. It reads the argument array into flags, firmware details and
 * credentials. If parsing leaves the go-ahead flag set, it connects to a radio, signs in and then
 * either programs the given firmware or runs a reconnect download. Every outcome is stored in a
 * static exit code that callers read after ProcessCommandLine returns. That field is written both
 * by the parser and by the nested Callbacks object. Callbacks takes the progress and state reports
 * from FirmwareUpdater and DataDownloader and prints them to the console.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using TorteMex.SUS.Display;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Firmware;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.CommandLine
{

    /// <summary>
    /// Process exit codes. ForcedFail is -1, so Success falls to 0 and the later members count up
    /// to 7, with NoFirmwareFileSpecified = 7.
    /// </summary>
    public enum ExitCode
    {
        ForcedFail = -1,
        Success,
        InvalidFirmwareFileSpecified,
        NoRadioConnected,
        UnableToAuthenticate,
        RadioAlreadyUpToDate,
        UnableToUpgradeToSelected,
        ErrorDuringRadioComms,
        NoFirmwareFileSpecified
    }

    public static class CommandLineProcessor
    {
        /// <summary>
        /// Static and never reset, so its default of 0 (Success) is what callers see unless
        /// parsing, radio work or Callbacks.OnErrorStateEntered stores another value.
        /// </summary>
        private static ExitCode applicationExitCode;
        public static ExitCode ApplicationExitCode
        {
            get { return applicationExitCode; }
        }

        public static void ProcessCommandLine(string[] args)
        {
            // True means "go ahead with radio work". Every branch that rejects an argument, and
            // -ff, clears it, so the radio block near the end runs only while it stays true.
            bool error = true;
            FirmwareInfo fi = null;
            bool reset = false;
            bool forceFail = false;
            bool isHelpRequested = false;
            string username = string.Empty;
            string password = string.Empty;

            // With no arguments the loop is skipped and error stays true, so the radio is
            // contacted with no firmware and no credentials, taking the reconnect path.
            if (args.Length > 0)
            {
                Logger.Log(LogLevel.infoHigh, "Command line arguments present, processing...");
                for (int i = 0; i < args.Length; ++i)
                {
                    switch (args[i])
                    {
                        // Once -ff has been seen, the closing else-if replaces any exit code set
                        // by a later argument error with ForcedFail. A -ff placed after a failing
                        // argument is never reached, because parsing has already stopped.
                        case "-ff":
                            error = false;
                            forceFail = true;
                            break;

                        // -p consumes the next argument. The path is accepted only if the file
                        // exists and FirmwareInfo can be built from it; a throwing constructor
                        // counts as a missing file.
                        case "-p":
                            Boolean argumentPresent = true;
                            string firmwareFile = string.Empty;
                            if (++i < args.Length)
                            {
                                firmwareFile = args[i];
                                FileInfo fileInfo = new FileInfo(firmwareFile);
                                argumentPresent = fileInfo.Exists;
                                try
                                {
                                    fi = new FirmwareInfo(firmwareFile);
                                }
                                catch (Exception)
                                {
                                    argumentPresent = false;
                                }
                            }
                            else
                            {
                                Console.WriteLine("Please specify a firmware file path");
                                applicationExitCode = ExitCode.NoFirmwareFileSpecified;
                                isHelpRequested = true;
                                error = false;
                                i = args.Length; // force exit of for loop
                                // This break leaves only the switch. Setting i to args.Length just
                                // above is what ends the for loop.
                                break;
                            }

                            if (!argumentPresent)
                            {
                                // args[i] is the path consumed by -p, because i was already
                                // advanced before the check.
                                Console.WriteLine(string.Format("Could not open firmware in file: {0}", args[i]));
                                Console.WriteLine();
                                applicationExitCode = ExitCode.InvalidFirmwareFileSpecified;
                                isHelpRequested = true;
                                error = false;
                                i = args.Length; // force exit of for loop
                            }
                            break;

                        case "-r":
                            reset = true;
                            break;

                        case "-c":
                            // -c consumes the next argument and needs exactly one colon. "user:pw"
                            // gives two parts and is accepted; "a:b:c" gives three and is
                            // rejected; a missing value gives an empty array. ":" is accepted with
                            // an empty user name and password.
                            string[] parts = ++i < args.Length ? args[i].Split(':') : new string[0];
                            if (parts.Length != 2)
                            {
                                Console.WriteLine("Unable to process credentials.");
                                Console.WriteLine();
                                applicationExitCode = ExitCode.UnableToAuthenticate;
                                isHelpRequested = true;
                                error = false;
                                i = args.Length;
                            }
                            else
                            {
                                username = parts[0];
                                password = parts[1];
                            }
                            break;

                        case "-?":
                            isHelpRequested = true;
                            break;

                        // Any unknown token, including a stray value after a flag that takes none,
                        // stops parsing with ForcedFail and the usage text.
                        default:
                            applicationExitCode = ExitCode.ForcedFail;
                            isHelpRequested = true;
                            error = false;
                            i = args.Length;
                            break;
                    }
                }
                Logger.Log(LogLevel.infoHigh, "Command line argument processing complete.");
            }

            if (isHelpRequested)
            {
                // error is false here only after a rejected argument or -ff. Without -ff that
                // means a parse failure, so the syntax message is shown; otherwise the plain
                // description heads the usage text.
                if (error == false && !forceFail)
                {
                    Console.WriteLine("The syntax of the command is incorrect.");
                }
                else
                {
                    Console.WriteLine("Runs the SPR Utility Software.");
                }
                Console.WriteLine(string.Empty);
                Console.WriteLine("SUS [-ff] [-p firmwarefile] [-c userName:password] [-r] [-?]");
                Console.WriteLine("  -ff    Forces the application to return an error code immediately,");
                Console.WriteLine("         no matter what other command line arguments are specified.");
                Console.WriteLine("  -p     Specifies firmware to be programmed.");
                Console.WriteLine("  -c     Specified credentials.  If not specified, uses empty strings for user name and password.");
                Console.WriteLine("  -r     Resets the radio. If -p is specified, the reset occurs after programming.");
                Console.WriteLine("  -?     Shows this message.");
                Console.WriteLine(string.Empty);
            }

            if (error)
            {
                RadioManager radioManager = RadioManager.GetInstance();
                // IntPtr.Zero is passed because there is no window; MainForm passes its own handle
                // instead.
                radioManager.Initialize(IntPtr.Zero);
                Thread.Sleep(2000);  // allow time for device to connect
                SPRRadio radio = radioManager.CurrentRadio;
                if (radio != null)
                {
                    Callbacks callback = new Callbacks(reset);

                    // Sign-in is required before any transfer except on the leader platform.
                    // Exceptions are ignored, and the Authenticated property alone decides whether
                    // to stop.
                    if (!PlatformDetector.IsLeaderRadioPlatform)
                    {
                        try
                        {
                            radio.Authenticate(username, password);
                        }
                        catch (RadioException)
                        {
                        }
                        if (!radio.Authenticated)
                        {
                            Console.WriteLine("Unable to authenticate radio.");
                            applicationExitCode = ExitCode.UnableToAuthenticate;
                            radioManager.Shutdown();
                            // Returning here skips the Shutdown call at the end of the block, so
                            // the manager is shut down exactly once on this path.
                            return;
                        }
                    }

                    // A radio back from a reset is connected anew and asks to be signed in again:
                    // it gets the credentials of the command line.
                    radioManager.AuthenticationRequest += delegate(object sender, AuthenticationRequestEventArgs e)
                    {
                        // The handler keeps the username and password captured from the arguments.
                        // A failed sign-in is ignored here rather than ending the run.
                        try
                        {
                            e.Radio.Authenticate(username, password);
                        }
                        catch (RadioException)
                        {
                        }
                    };

                    // fi is non-null only when -p named a file that could be read.
                    if (fi != null)
                    {
                        // One Callbacks instance serves both interfaces, so the reset flag and the
                        // DownloadManager it holds are shared by the updater and any downloader it
                        // creates.
                        FirmwareUpdater updater = new FirmwareUpdater((IFirmwareUpdaterCallback)callback,
                                                                      (IDataDownloaderCallback)callback);
                        if (PlatformDetector.IsLeaderRadioPlatform)
                        {
                            // On the leader platform there is no version comparison or upgrade
                            // check before the update.
                            updater.PerformLeaderRadioUpdate(fi);
                            // Wait for download to complete.
                            if (callback.DownloadManager != null)
                            {
                                // When no DownloadManager has been assigned to the callback, the
                                // run ends without waiting for a transfer.
                                callback.DownloadManager.JoinOnTransfer();
                            }
                        }
                        else
                        {
                            // The radio's current firmware must be loaded first, because
                            // RadioFirmwareInfo is compared with the requested file next.
                            updater.LoadRadioFirmware();
                            // A result of 0 means the radio already holds this version, which ends
                            // with RadioAlreadyUpToDate (4) and no transfer.
                            if (fi.CompareTo(updater.RadioFirmwareInfo) != 0)
                            {
                                if (updater.IsFirmwareUpgradeAllowed(fi))
                                {
                                    updater.PerformUpdate(fi);
                                    // Wait for download to complete.
                                    if (callback.DownloadManager != null)
                                    {
                                        callback.DownloadManager.JoinOnTransfer();
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("The radio cannot be updated to the selected version.");
                                    applicationExitCode = ExitCode.UnableToUpgradeToSelected;
                                }
                            }
                            else
                            {
                                Console.WriteLine("The radio already contains that firmware version.");
                                applicationExitCode = ExitCode.RadioAlreadyUpToDate;
                            }
                        }
                    }
                    else
                    {
                        // Without -p the download list holds only a ReconnectItem. The callback
                        // supplies the -r flag through PerformReset.
                        List<IDownloadItem> downloadItems = new List<IDownloadItem>();
                        downloadItems.Add(new ReconnectItem());

                        DataDownloader downloader = new DataDownloader(downloadItems, callback);
                        downloader.TransferItemsToRadio();
                        // Blocks until the transfer thread finishes, so Shutdown below does not
                        // run while data is still moving.
                        downloader.JoinOnTransfer();
                    }
                }
                else
                {
                    Console.WriteLine("No radio connected.");
                    applicationExitCode = ExitCode.NoRadioConnected;
                }

                radioManager.Shutdown();
            }
            else if (forceFail)
            {
                Console.WriteLine("The program exited with an error code.");
                applicationExitCode = ExitCode.ForcedFail;
            }
        }

        /// <summary>
        /// Receives reports from the updater and downloader and writes them to the console. The
        /// only report that changes the outcome is OnErrorStateEntered, which sets the outer exit
        /// code.
        /// </summary>
        internal class Callbacks : IFirmwareUpdaterCallback, IDataDownloaderCallback
        {
            private bool reset;
            /// <summary>
            /// Searched under the application path, as ApplicationPath + separator + "firmware",
            /// for files matching firmwareExtension.
            /// </summary>
            private readonly string firmwareDirectory = "firmware";
            private readonly string firmwareExtension = "*.bin";
            /// <summary>
            /// Stays null until the first GetFirmwareInfo call, then is loaded once and reused.
            /// </summary>
            private List<FirmwareInfo> hostFirmwareInfo;
            private ProgressReportType progress;
            private ProgressReportType Progress
            {
                get { return progress; }
                set { progress = value; }
            }

            public Callbacks(bool reset)
            {
                this.reset = reset;
            }

            #region IFirmwareUpdaterCallback implementation

            /// <summary>
            /// Always approves, so no download waits for user confirmation on the command line.
            /// </summary>
            public bool OkToProceedWithDownload(FirmwareInfo info)
            {
                return true;
            }

            /// <summary>
            /// Finds host firmware whose Version starts with the requested major and minor numbers;
            /// for example "3.12.4" matches (3, 12). The first match in directory order wins.
            /// Versions with fewer than two parts or non-numeric parts are skipped by the empty
            /// catch. When nothing matches, firmwareInfo is left unchanged and false is returned.
            /// </summary>
            public bool GetFirmwareInfo(int majorVersion, int minorVersion, ref FirmwareInfo firmwareInfo)
            {
                bool found = false;

                if (hostFirmwareInfo == null)
                {
                    LoadHostFirmware();
                }

                foreach (FirmwareInfo fi in hostFirmwareInfo)
                {
                    try
                    {
                        string[] parts = fi.Version.Split('.');
                        int major = int.Parse(parts[0]);
                        int minor = int.Parse(parts[1]);

                        if (major == majorVersion && minor == minorVersion)
                        {
                            found = true;
                            firmwareInfo = fi;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }

                return found;
            }

            /// <summary>
            /// The list is assigned before the scan, so a missing directory or unreadable files
            /// leave it empty for the rest of the run rather than null. A missing directory is only
            /// created, so nothing is found on that call.
            /// </summary>
            private void LoadHostFirmware()
            {
                hostFirmwareInfo = new List<FirmwareInfo>();

                string firmwarePath = ApplicationHelper.ApplicationPath + Path.DirectorySeparatorChar +
                                          firmwareDirectory;
                DirectoryInfo firmwareDirInfo = new DirectoryInfo(firmwarePath);
                if (firmwareDirInfo.Exists == false)
                {
                    try
                    {
                        Directory.CreateDirectory(firmwarePath);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    FileInfo[] fileInfos = firmwareDirInfo.GetFiles(firmwareExtension);
                    if (fileInfos.Length > 0)
                    {
                        foreach (FileInfo ff in fileInfos)
                        {
                            try
                            {
                                // A .bin file that FirmwareInfo cannot parse is left out of the
                                // list without a message.
                                FirmwareInfo fi = new FirmwareInfo(ff.FullName);
                                hostFirmwareInfo.Add(fi);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }

            #endregion

            #region IDataDownloaderCallback implementation

            /// <summary>
            /// Returns the -r flag given on the command line.
            /// </summary>
            public bool PerformReset()
            {
                return reset;
            }

            #endregion

            #region ISPUStatusCallback implementation

            public void DownloadStarting()
            {
                Console.WriteLine("Starting firmware download to radio.");
            }

            #endregion

            #region IRadioCallback implementation
            public void RadioListUpdated(RadioListUpdateEventArgs e)  // IRadioCallback method
            {
            }

            public void ShowMessage(string errorMessage)
            {
                Console.WriteLine(errorMessage);
            }

            public void HandleRadioException(RadioException radioException, SPRRadio theRadio)
            {
                // The cast to Exception is only used to read Message.
                Console.WriteLine("Exception from the radio: " + ((Exception)radioException).Message);
            }
            #endregion

            #region IClientCallback Members

            public void OnWaitStateEntered(string status)
            {
                Console.WriteLine(status);
            }

            public void OnTransferringStateEntered(string status)
            {
                Console.WriteLine(status);
            }

            public void OnCompletedStateEntered(string status)
            {
                Console.WriteLine(status);
            }

            public void OnSuccessStateEntered(string status)
            {
                Console.WriteLine(status);
            }

            public void OnErrorStateEntered(string status, string details)
            {
                Console.WriteLine();
                Console.WriteLine(status);
                Console.Write("Details: ");
                Console.WriteLine(details);
                // Once set, this code is not cleared by later success reports, so any error during
                // the transfer decides the exit code.
                applicationExitCode = ExitCode.ErrorDuringRadioComms;
            }

            public void InitializeFirmwareList(string message)
            {
            }
            #endregion

            #region ISPUProgressStatus Members

            /// <summary>
            /// A numeric response below 100 prints one '#' per update, so "45" adds a mark. A value
            /// of 100 or more ends the line and prints the loading notice. Text that is not a
            /// number, such as a status word, is printed as it is.
            /// </summary>
            public void RadioFirmwareDownloadUpdate(object sender, RadioFirmwareDownloadEventArgs e)
            {
                try
                {
                    int progress = int.Parse(e.ProgressResponse);
                    if (progress < 100)
                    {
                        Console.Write('#');
                    }
                    else
                    {
                        Console.WriteLine();
                        Console.WriteLine("The firmware has been transferred.  The radio will now load the firmware - this may take a while.");
                    }
                }
                catch (FormatException)
                {
                    Console.WriteLine(e.ProgressResponse);
                }

                Progress = e.ProgressType;
            }

            /// <summary>
            /// Stores the reported stage in the same field that download updates write.
            /// </summary>
            public void SetProgress(ProgressReportType progressType)
            {
                Progress = progressType;
            }
            #endregion

            #region ISPUDownloadManagerCallback Members

            /// <summary>
            /// Read by ProcessCommandLine to wait on the transfer. If nothing assigns it, the
            /// command-line run does not wait.
            /// </summary>
            public DataDownloader DownloadManager { get; set; }

            #endregion
        }
    }
}
