/*
 * Indexes the *.bin files in a folder by the firmware version parsed from each file name. It then
 * turns a pair of versions, the radio's and the wanted one, into an ordered task list: open the
 * serial port, authenticate, transfer a file and reset, with a reconnect or delay and a second
 * round on some paths. Each pair is first checked with IsCompatible. A radio at Version4_41 going
 * above Version4_42 is routed through a 4.42-series file, while other pairs are matched against
 * the rows of an upgrade table, read from a text file beside the assembly or else from an embedded
 * resource. Lists built by the two-argument GetUpgradeTasks are cached under a "radio->new" key
 * with the files they send, and the last list built stays in DownloadTasks; the version map is
 * filled in the constructor and rebuilt when the folder path changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Text.RegularExpressions;

using TorteMex.PPS.Plugin.RF7800S.BatteryLevel.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    public class FirmwareVersionManager
    {
        /// <summary>
        /// One row of the upgrade table: a pattern for the radio's current version string, a
        /// pattern for the new version string, and a replacement that turns the new version string
        /// into a pattern for a file path.
        /// </summary>
        public struct FirmwareUpgradeEntry
        {
            public string CurrentFirmwareVersionPattern;
            public string NewFirmwareVersionPattern;
            public string ReplacementPattern;

            public FirmwareUpgradeEntry(string currentFirmwareVersionPattern, string newFirmwareVersionPattern, string replacementPattern)
            {
                CurrentFirmwareVersionPattern = currentFirmwareVersionPattern;
                NewFirmwareVersionPattern = newFirmwareVersionPattern;
                ReplacementPattern = replacementPattern;
            }
        }

        #region Constants

        /// <summary>
        /// Search pattern handed to DirectoryInfo.GetFiles by BuildVersionMap; only the folder
        /// itself is searched, not its subfolders.
        /// </summary>
        protected const string FIRMWARE_FILE_EXTENSION = "*.bin";
        protected const string FULL_VERSION_SUFFIX = "-4.bin";
        /// <summary>
        /// Folder of the executing assembly, computed on the first read of ApplicationPath and then
        /// shared by every instance.
        /// </summary>
        protected static string m_applicationPath = null;

        /// <summary>
        /// Text telling how the file for the last upgrade was chosen: from the external table, from
        /// the embedded table, or by the fixed 4.41 path.
        /// </summary>
        protected string m_howFirmwareFileSelected;

        /// <summary>
        /// Shared by every instance and passed unchanged to each ReconnectTask; both stay 0 until a
        /// caller sets them.
        /// </summary>
        public static int InitialDelay { get; set; }
        public static int MaxWait { get; set; }

        public static string ApplicationPath
        {
            get
            {
                if (m_applicationPath == null)
                {
                    Assembly currentAssembly = Assembly.GetExecutingAssembly();
                	m_applicationPath = currentAssembly.GetName().CodeBase;
                    // Elsewhere than Windows CE, CodeBase gives a file URI, which Uri.LocalPath
                    // turns into a plain local path (before its folder is taken: on Mono that folder
                    // of the URI, "file:/...", is no URI).
                    if (Environment.OSVersion.Platform != PlatformID.WinCE)
                    {
                        // make sure to decode any %20 in the path
                        m_applicationPath = new Uri(m_applicationPath).LocalPath;
                    }
                    // Only the folder is kept, so the relative upgrade table path is resolved next
                    // to the assembly file.
                    m_applicationPath = Path.GetDirectoryName(m_applicationPath);
                }
                return m_applicationPath;
            }
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Folder scanned for firmware files; it is never null or empty once the constructor
        /// returns.
        /// </summary>
        protected string m_firmwareFileFolderPath;

        /// <summary>
        /// Maps the version parsed from each file name to every file in the folder with that
        /// version; BuildVersionMap only creates lists that hold at least one file.
        /// </summary>
        protected Dictionary<FirmwareVersion, List<FirmwareFile>> m_versionMap =
            new Dictionary<FirmwareVersion, List<FirmwareFile>>();

        /// <summary>
        /// Task lists cached by the two-argument upgrade path under "radio-&gt;new"; each value is
        /// the same list object that m_downloadTasks held when it was built.
        /// </summary>
        protected Dictionary<string, List<FirmwareDownloadTask>> m_downloadTaskMap =
            new Dictionary<string, List<FirmwareDownloadTask>>();

        /// <summary>
        /// Files sent by each cached task list, under the same key and in transfer order; a file
        /// sent twice appears twice.
        /// </summary>
        protected Dictionary<string, List<FirmwareFile>> m_firmwareFilesToDownloadMap =
            new Dictionary<string, List<FirmwareFile>>();

        /// <summary>
        /// The file list most recently created for m_firmwareFilesToDownloadMap.
        /// </summary>
        protected List<FirmwareFile> m_firmwareFilesToDownload;

        /// <summary>
        /// Result of the last build or cache lookup. It is null when no table row matched or the
        /// 4.41 path found no eligible file, and AppendDownloadTask adds to it in place.
        /// </summary>
        protected List<FirmwareDownloadTask> m_downloadTasks;

        #endregion

        #region ctor

        /// <summary>
        /// Rejects a null or empty path, then scans the folder at once; a folder that does not
        /// exist leaves AvailableVersions empty without an error.
        /// </summary>
        public FirmwareVersionManager(String firmwareFileFolderPath)
        {
            if (string.IsNullOrEmpty(firmwareFileFolderPath))
            {
                throw new ArgumentException("firmwareFileFolderPath");
            }

            m_firmwareFileFolderPath = firmwareFileFolderPath;

            BuildVersionMap();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Password for the AuthenticateTask that GetDownloadTask and AppendDownloadTask create,
        /// always paired with an empty username.
        /// </summary>
        public String SprPassword { get; set; }
        /// <summary>
        /// Full path of the external table read by the last table lookup, or empty when the
        /// embedded table or the 4.41 path was used; a cache hit leaves it unchanged.
        /// </summary>
        public String FullPathFirmwareUpgradeTable { get; set; }

        public string HowFirmwareFileSelected
        {
            get { return m_howFirmwareFileSelected; }
            set { m_howFirmwareFileSelected = value; }
        }

        public String FirmwareFileFolderPath
        {
            get
            {
                return m_firmwareFileFolderPath;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("FirmwareFileFolderPath");
                }
                else
                {
                    m_firmwareFileFolderPath = value;
                }

                // We need to recalc the avail versions based on the new folder path.
                m_versionMap.Clear();
                // Only the version map is rebuilt; task lists and file lists already cached by
                // version pair are kept.
                BuildVersionMap();
            }
        }

        /// <summary>
        /// Get the set of firmware versions available as firmware files on the local machine.
        /// </summary>
        public ICollection<FirmwareVersion> AvailableVersions
        {
            get
            {
                // This is the dictionary's live key collection, so it changes when the folder is
                // rescanned.
                return m_versionMap.Keys;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get the list of firware files for the given version.
        /// </summary>
        /// <param name="fwVersion">FirmwareVersion for desired files.</param>
        /// <returns>List of files matching the firmware version.</returns>
        public List<FirmwareFile> GetFirmwareFiles(FirmwareVersion fwVersion)
        {
            // A version with no files in the folder throws KeyNotFoundException instead of
            // returning an empty list.
            return m_versionMap[fwVersion];
        }

        /// <summary>
        /// Generate a task list to perform the given upgrade.
        /// </summary>
        /// <param name="username">Username for secure service; required for anything later than version 4.2.</param>
        /// <param name="password">Password for secure service or primary password</param>
        /// <param name="radioFWVersion">Radio which is to be upgraded.</param>
        /// <param name="fileFWVersion">File containing firmware which will be downloaded to the radio.</param>
        /// <returns>List of tasks which, when executed in order, will perform the given upgrade.</returns>
        public List<FirmwareDownloadTask> GetUpgradeTasks(
            String username, String password,
            FirmwareVersion radioFWVersion,
            FirmwareVersion fileFWVersion)
        {
            if (radioFWVersion == null)
            {
                throw new ArgumentNullException("radioFWVersion");
            }
            if (fileFWVersion == null)
            {
                throw new ArgumentNullException("fileFWException");
            }

            // The only pairs rejected are downgrades to Version4_42 or below; see IsCompatible.
            if (!IsCompatible(radioFWVersion, fileFWVersion))
            {
                throw new CompatibleFirmwareFileNotFoundException("Incompatible upgrade.");
            }

            List<FirmwareDownloadTask> downloadTasks;
            // A 4.41 radio gets the two-round path of UpgradeRadioVersion4_41; any other radio
            // gets a single four-task round, and nothing built here is cached.
            if (radioFWVersion == FirmwareVersion.Version4_41)
            {
                downloadTasks = this.UpgradeRadioVersion4_41(username, password, fileFWVersion);
            }
            else
            {
                downloadTasks = new List<FirmwareDownloadTask>();

                // Tasks run in list order, so the port must be opened before authentication and
                // the transfer must come before the reset.
                downloadTasks.Add(new OpenSerialPortTask());
                FirmwareDownloadTask loginTask = new AuthenticateTask(username, password);
                downloadTasks.Add(loginTask);

                if (!(m_versionMap.Keys.Contains(fileFWVersion)))
                {
                    throw new CompatibleFirmwareFileNotFoundException("Firmware file version not found.");
                }

                List<FirmwareFile> firmwareFiles = m_versionMap[fileFWVersion];
                if (firmwareFiles.Count == 0)
                {
                    throw new CompatibleFirmwareFileNotFoundException("No files found for requested firmware version.");
                }
                // Only the first file of the version is sent, and this task gets a path without a
                // buffer, whereas GetDownloadTask reads the bytes into FirmwareBuffer while
                // building.
                downloadTasks.Add(new TransferFirmwareTask(firmwareFiles[0].FilePath));
                downloadTasks.Add(new ResetTask());
            }

            return downloadTasks;
        }

        /// <summary>
        /// Only some firmware choices are eligible for version 4.41.
        /// Not all versions are eligible.
        /// </summary>
        /// <param name="currentRadioFirmwareVersions">The versions of the devices selected.</param>
        /// <returns>List of the version(s) which are eligible to be updated.</returns>
        public SortedList<string, FirmwareVersion> GetEligibleFirmwareVersions(List<FirmwareVersion> currentRadioFirmwareVersions)
        {
            // Keys are the version strings, so results are ordered by string and two versions with
            // the same string cannot both be added.
            SortedList<string, FirmwareVersion> eligibleFirmwareVersions = new SortedList<string, FirmwareVersion>();
            // Any exception, including a duplicate key from Add, is caught, and the versions added
            // before it are returned.
            try
            {
                // We have determined all of the firmware versions which are available to us.
                // The user has chosen the radio to be upgraded.
                if (currentRadioFirmwareVersions != null && currentRadioFirmwareVersions.Count > 0 && currentRadioFirmwareVersions[0] != null)
                {
                    // Only the first selected entry is checked for null; every entry takes part in
                    // the comparison below.
                    foreach (FirmwareVersion firmwareVersion in AvailableVersions)
                    {
                        // A version whose string begins with Version4_42's string is offered only
                        // when every selected radio is older than it; with two radios of which one
                        // is not older, the count is 1 of 2 and the version is left out.
                        if (firmwareVersion.ToString().StartsWith(FirmwareVersion.Version4_42.ToString()))
                        {
                            // We only do this for 4.41.
                            int numVersionMatches = currentRadioFirmwareVersions.Count(version => version < firmwareVersion);
                            if (numVersionMatches == currentRadioFirmwareVersions.Count)
                            {
                                eligibleFirmwareVersions.Add(firmwareVersion.ToString(), firmwareVersion);
                            }
                        }
                        else if (firmwareVersion > FirmwareVersion.Version4_42)
                        {
                            eligibleFirmwareVersions.Add(firmwareVersion.ToString(), firmwareVersion);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
            }

            return eligibleFirmwareVersions;
        }

        /// <summary>
        /// Files recorded for a "radio-&gt;new" key by the two-argument GetUpgradeTasks, in
        /// transfer order; returns null for a key that was never built.
        /// </summary>
        public List<FirmwareFile> FirmwareFilesToDownload(string key)
        {
            if (m_firmwareFilesToDownloadMap.ContainsKey(key))
            {
                return m_firmwareFilesToDownloadMap[key];
            }
            return null;
        }

        /// <summary>
        /// When the last lookup hit the cache, this is the cached list object itself, not a copy.
        /// </summary>
        public List<FirmwareDownloadTask> DownloadTasks
        {
            get { return m_downloadTasks; }
        }

        /// <summary>
        /// Appends a full open, authenticate, transfer and reset round for the file to
        /// m_downloadTasks, which must already hold a list; the file is read whole first, so a
        /// missing file throws before any task is added.
        /// </summary>
        public void AppendDownloadTask(FirmwareFile fwFile)
        {
            OpenSerialPortTask opTask = new OpenSerialPortTask();

            AuthenticateTask authenticateTask = new AuthenticateTask(string.Empty, this.SprPassword);

            TransferFirmwareTask transferFWTask = new TransferFirmwareTask(fwFile.FilePath);
            transferFWTask.FirmwareBuffer = File.ReadAllBytes(fwFile.FilePath);

            ResetTask resetTask = new ResetTask();

            m_downloadTasks.Add(opTask);
            m_downloadTasks.Add(authenticateTask);
            m_downloadTasks.Add(transferFWTask);
            m_downloadTasks.Add(resetTask);
        }

        /// <summary>
        /// Builds the same four-task round as AppendDownloadTask but in a new list, which opens
        /// every table-driven and 4.41-path upgrade.
        /// </summary>
        public List<FirmwareDownloadTask> GetDownloadTask(FirmwareFile fwFile)
        {
            OpenSerialPortTask opTask = new OpenSerialPortTask();

            AuthenticateTask authenticateTask = new AuthenticateTask(string.Empty, this.SprPassword);

            TransferFirmwareTask transferFWTask = new TransferFirmwareTask(fwFile.FilePath);
            transferFWTask.FirmwareBuffer = File.ReadAllBytes(fwFile.FilePath);

            ResetTask resetTask = new ResetTask();

            List<FirmwareDownloadTask> tasks = new List<FirmwareDownloadTask>();
            tasks.Add(opTask);
            tasks.Add(authenticateTask);
            tasks.Add(transferFWTask);
            tasks.Add(resetTask);

            return tasks;
        }
        
        /// <summary>
        /// Looks up or builds the tasks for a version pair from the upgrade table. Rows are scanned
        /// in order, and the first row that MatchFirmwareFile accepts ends the scan, so earlier
        /// rows take priority.
        /// </summary>
        public List<FirmwareDownloadTask> GetUpgradeTasksFromTable(FirmwareVersion radioFWVersion, FirmwareVersion newFWVersion)
        {
            // Cache key: versions whose strings are A and B give "A->B". The 4.41 path builds the
            // same form, so both paths share m_downloadTaskMap.
            StringBuilder FWKey = new StringBuilder();
            FWKey.Append(radioFWVersion.ToString());
            FWKey.Append("->");
            FWKey.Append(newFWVersion.ToString());

            if (m_downloadTaskMap.ContainsKey(FWKey.ToString()))
            {
                m_downloadTasks = m_downloadTaskMap[FWKey.ToString()];
            }
            else
            {
                // Cleared first, so a pair with no matching row returns null instead of the tasks
                // of the previous pair.
                m_downloadTasks = null;

                // When an external table exists beside the assembly, it replaces the embedded one
                // entirely.
                string textFile = Path.Combine(ApplicationPath, Resources.RelativePathFirmwareUpgradeTable);
                if (File.Exists(textFile))
                {
                    FullPathFirmwareUpgradeTable = Path.GetFullPath(textFile);
                    HowFirmwareFileSelected = Resources.ExternalTextFile;

                    using (StreamReader sr = File.OpenText(textFile))
                    {
                        String inputLine;
                        while ((inputLine = sr.ReadLine()) != null)
                        {
                            inputLine = inputLine.Trim();
                            // Lines starting with // are skipped; a blank line splits into one
                            // empty field and falls below the three-field minimum.
                            if (!inputLine.StartsWith("//"))
                            {
                                // Split keeps empty entries, so columns must be separated by
                                // exactly one of these characters; two in a row give an empty
                                // field and shift the later columns, and fields past the third are
                                // ignored.
                                String[] fields = inputLine.Split(new char[] { ' ', '\t', ',', ':', ';' });
                                if (fields.Count() >= 3)
                                {
                                    FirmwareUpgradeEntry entry = new FirmwareUpgradeEntry(fields[0], fields[1], fields[2]);
                                    if (MatchFirmwareFile(radioFWVersion, newFWVersion, FWKey.ToString(), entry))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    FullPathFirmwareUpgradeTable = String.Empty;
                    HowFirmwareFileSelected = Resources.EmbeddedTextFile;

                    // The embedded table is parsed by the same rules as the external one.
                    using (StringReader sr = new StringReader(Resources.FirmwareUpgradeTable))
                    {
                        String inputLine;
                        while ((inputLine = sr.ReadLine()) != null)
                        {
                            inputLine = inputLine.Trim();
                            if (!inputLine.StartsWith("//"))
                            {
                                String[] fields = inputLine.Split(new char[] { ' ', '\t', ',', ':', ';' });
                                if (fields.Count() >= 3)
                                {
                                    FirmwareUpgradeEntry entry = new FirmwareUpgradeEntry(fields[0], fields[1], fields[2]);
                                    if (MatchFirmwareFile(radioFWVersion, newFWVersion, FWKey.ToString(), entry))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // If nothing is cached and no row matched, this returns null.
            return m_downloadTasks;
        }

        /// <summary>
        /// Tests the first two columns as regular expressions against the version strings,
        /// unanchored unless the pattern anchors itself. When both match, the first file of the new
        /// version whose path matches the derived pattern gets the tasks.
        /// </summary>
        private bool MatchFirmwareFile(FirmwareVersion radioFWVersion, FirmwareVersion newFWVersion, string key, FirmwareUpgradeEntry entry)
        {
            // A malformed pattern in the table throws ArgumentException from the Regex
            // constructor, and the caller does not catch it.
            Regex fromRegex = new Regex(entry.CurrentFirmwareVersionPattern);
            
            Match match = fromRegex.Match(radioFWVersion.ToString());
            if (match.Success)
            {
                Regex toRegex = new Regex(entry.NewFirmwareVersionPattern);
                match = toRegex.Match(newFWVersion.ToString());
                if (match.Success)
                {
                    // Regex.Replace turns the new version string into a path pattern; with column
                    // 2 (\d+)_(\d+) and column 3 $1_$2-ipl-, a version string 5_1 yields the
                    // pattern 5_1-ipl-.
                    string result = toRegex.Replace(newFWVersion.ToString(), entry.ReplacementPattern);
                    toRegex = new Regex(result);

                    // Throws KeyNotFoundException when the new version has no files in the folder;
                    // only the first matching path is used.
                    foreach (FirmwareFile firmwareFile in m_versionMap[newFWVersion])
                    {
                        match = toRegex.Match(firmwareFile.FilePath);
                        if (match.Success)
                        {
                            // The new list replaces m_downloadTasks and is cached as the same
                            // object, so the reconnect and second round appended below become part
                            // of the cached entry. Add runs once per key, because callers reach
                            // here only for an uncached key and stop at the first match.
                            m_downloadTasks = GetDownloadTask(firmwareFile);
                            m_downloadTaskMap.Add(key, m_downloadTasks);
                            if (!m_firmwareFilesToDownloadMap.ContainsKey(key))
                            {
                                m_firmwareFilesToDownload = new List<FirmwareFile>();
                                m_firmwareFilesToDownloadMap.Add(key, m_firmwareFilesToDownload);
                            }
                            m_firmwareFilesToDownloadMap[key].Add(firmwareFile); 

                            // A file with -ipl- in its path is sent twice. A ReconnectTask waits
                            // after the first reset, then a second round sends the same file,
                            // giving nine tasks and two entries for the file.
                            if (firmwareFile.FilePath.Contains("-ipl-"))
                            {
                                ReconnectTask reconnectTask = new ReconnectTask(InitialDelay, MaxWait);
                                m_downloadTasks.Add(reconnectTask);
                                AppendDownloadTask(firmwareFile);

                                m_firmwareFilesToDownloadMap[key].Add(firmwareFile);
                            }
                            return match.Success;
                        }
                    }
                }
            }
            // Reports the last match tried; when the versions matched but no path did, that is a
            // failed path match, and the caller goes on to the next row.
            return match.Success;
        }
        
        /// <summary>
        /// Validates the pair, builds or fetches its task list into m_downloadTasks and returns it;
        /// null means no upgrade path was found, and lists built here are cached by version pair.
        /// </summary>
        public List<FirmwareDownloadTask> GetUpgradeTasks(FirmwareVersion radioFWVersion, FirmwareVersion newFWVersion)
        {
            if (radioFWVersion == null)
            {
                throw new ArgumentNullException("radioFWVersion");
            }
            if (newFWVersion == null)
            {
                throw new ArgumentNullException("newFWVersion");
            }

            if (!IsCompatible(radioFWVersion, newFWVersion))
            {
                throw new CompatibleFirmwareFileNotFoundException("Incompatible upgrade.");
            }

            // Only a 4.41 radio going above Version4_42 bypasses the table; every other pair,
            // including a 4.41 radio whose target is not above Version4_42, uses the table.
            if (radioFWVersion == FirmwareVersion.Version4_41 && newFWVersion > FirmwareVersion.Version4_42)
            {
                FullPathFirmwareUpgradeTable = String.Empty;
                HowFirmwareFileSelected = "Not using regular expression patterns to select firmware file.";
                this.GetTasksToUpgradeFromVersion4_41(radioFWVersion, newFWVersion);
            }
            else
            {
                this.GetUpgradeTasksFromTable(radioFWVersion, newFWVersion);
            }
            // Both branches leave their result in m_downloadTasks instead of returning it.
            return m_downloadTasks;
        }
        #region Version 4.41

        /// <summary>
        /// Build the tasks to upgrade a version 4.4.1 radio by way of the version 4.4.2 firmware file.
        /// </summary>
        /// <param name="username">username passed into this plugin to perform the upgrade.</param>
        /// <param name="password">password passed into this plugin to perform the upgrade.</param>
        /// <param name="fileFWVersion">Firmware version of the file to be downloaded to the radio, which will cause the upgrade.</param>
        protected List<FirmwareDownloadTask> UpgradeRadioVersion4_41(string username, string password, FirmwareVersion fileFWVersion)
        {
            // Builds nine tasks: open, authenticate, transfer the 4.42 file, reset, wait one
            // minute, open, authenticate, transfer the chosen file, reset. Nothing is cached.
            List<FirmwareDownloadTask> downloadTasks = new List<FirmwareDownloadTask>();

            FirmwareDownloadTask loginTask = new OpenSerialPortTask();
            downloadTasks.Add(loginTask);

            loginTask = new AuthenticateTask(username, password);
            downloadTasks.Add(loginTask);

            // We are upgrading a rev 4.4.1 radio, so we need to download the following files:
            // 1. the single 4.4.2 file
            // 2. Wait for 60 seconds for reset
            // 3. an IPL, non-compressed file of the requested version

            if (m_versionMap[FirmwareVersion.Version4_42].Count != 1)
                throw new CompatibleFirmwareFileNotFoundException("No files found for requested firmware version.");
            // The check above needs exactly one file under Version4_42 itself; if that version is
            // absent from the map, the indexer there throws KeyNotFoundException instead.
            FirmwareFile firmwareFile = m_versionMap[FirmwareVersion.Version4_42][0];

            // Uses the FileBuffer held by the FirmwareFile; a null buffer stops the build.
            Byte[] fileBuffer = firmwareFile.FileBuffer;
            if (fileBuffer == null)
                throw new CompatibleFirmwareFileNotFoundException("Unable to read firmware file.");

            loginTask = new TransferFirmwareTask(firmwareFile.FilePath, fileBuffer);
            downloadTasks.Add(loginTask);

            loginTask = new ResetTask();
            downloadTasks.Add(loginTask);

            // TimeSpan(0, 1, 0) is zero hours, one minute and zero seconds, a fixed wait after the
            // reset in place of the ReconnectTask used by the other 4.41 path.
            loginTask = new DelayTask(new TimeSpan(0, 1, 0));
            downloadTasks.Add(loginTask);

            loginTask = new OpenSerialPortTask();
            downloadTasks.Add(loginTask);

            loginTask = new AuthenticateTask(username, password);
            downloadTasks.Add(loginTask);

            // Throws KeyNotFoundException if the requested version has no files.
            List<FirmwareFile> firmwareFiles = m_versionMap[fileFWVersion];
            FirmwareFile firmwareFileToUse = null;
            foreach (FirmwareFile file in firmwareFiles)
            {
                // Takes the first file that has IPLAndRecovery and lacks Compressed; the crypto
                // key flags are not tested here, unlike in GetTasksToUpgradeFromVersion4_41.
                if ((file.Version.Attributes & FirmwareFileAttributes.IPLAndRecovery) == FirmwareFileAttributes.IPLAndRecovery &&
                    ((file.Version.Attributes & FirmwareFileAttributes.Compressed) != FirmwareFileAttributes.Compressed))
                {
                    firmwareFileToUse = file;
                    break;
                }
            }

            if (firmwareFileToUse == null)
            {
                throw new CompatibleFirmwareFileNotFoundException("Unable to find compatible firmware file.");
            }

            fileBuffer = firmwareFileToUse.FileBuffer;
            if (fileBuffer == null)
                throw new CompatibleFirmwareFileNotFoundException("Unable to read firmware file.");

            loginTask = new TransferFirmwareTask(firmwareFileToUse.FilePath, fileBuffer);
            downloadTasks.Add(loginTask);

            loginTask = new ResetTask();
            downloadTasks.Add(loginTask);

            return downloadTasks;
        }

        #endregion

        /// <summary>
        /// Check to see if it is possible to skip versions when upgrading or downgrading.
        /// </summary>
        /// <param name="radioFWVersion">Original radio version we are going to upgrade or downgrade from.</param>
        /// <param name="fileFWVersion">Proposed firmware version as contained in a firmware file.</param>
        /// <returns>True if the upgrade or downgrade is possible, false otherwise.</returns>
        public static bool IsCompatible(FirmwareVersion radioFWVersion, FirmwareVersion fileFWVersion)
        {
            // The only pair rejected is a downgrade to a version not above Version4_42, since
            // upgrades and equal versions always pass; for example, a radio above 4.42 going down
            // to Version4_42 is refused.
            bool compatible = true;

            // We allow upgrading from one version to another, were version 4.4.2 may be 
            // any minor, build number, or possibly major version too (but we haven't
            // got that far yet).
            if (fileFWVersion > radioFWVersion)
            {
                compatible = IsUpgradeCompatible(radioFWVersion, fileFWVersion);
            }
            else if (fileFWVersion < radioFWVersion)
            {
                compatible = IsDowngradeCompatible(radioFWVersion, fileFWVersion);
            }
            else
            {
                compatible = true;
            }

            return compatible;
        }

        protected static bool IsUpgradeCompatible(FirmwareVersion radioFWVersion, FirmwareVersion fileFWVersion)
        {
            // Every upgrade is accepted.
            return true;
        }

        protected static bool IsDowngradeCompatible(FirmwareVersion radioFWVersion, FirmwareVersion fileFWVersion)
        {
            // It is never possible to downgrade to version 4.4.2 or earlier.
            return fileFWVersion > FirmwareVersion.Version4_42;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the path from 4.41 to above 4.42 into m_downloadTasks: a round for a 4.42-series
        /// file, a ReconnectTask, then a round for a file of the new version, nine tasks in all,
        /// cached only on success.
        /// </summary>
        private void GetTasksToUpgradeFromVersion4_41(FirmwareVersion radioFWVersion, FirmwareVersion newFWVersion)
        {
            StringBuilder FWKey = new StringBuilder();
            FWKey.Append(radioFWVersion.ToString());
            FWKey.Append("->");
            FWKey.Append(newFWVersion.ToString());
            
            if (m_downloadTaskMap.ContainsKey(FWKey.ToString()))
            {
                m_downloadTasks = m_downloadTaskMap[FWKey.ToString()];
            }
            else
            {
                // Assigned through the indexer, because an earlier attempt that found no eligible
                // file left this key in the file map but not in the task cache, and Add would then
                // throw.
                m_firmwareFilesToDownload = new List<FirmwareFile>();
                m_firmwareFilesToDownloadMap[FWKey.ToString()] = m_firmwareFilesToDownload;

                // We are upgrading a rev 4.4.1 radio to rev greater than 4.4.2, so we need to download the following files:
                // 1. a 4.4.2 file
                // 2. Reconnect after the reset
                // 3. a file of the new version

                IEnumerable<FirmwareVersion> firmwareVersions =
                    m_versionMap.Keys.Where(key => key.MajorVersion == FirmwareVersion.Version4_42.MajorVersion &&
                                                   key.MinorVersion == FirmwareVersion.Version4_42.MinorVersion);
                                                   
                // Any version with the major and minor of 4.42 qualifies, whatever its build.
                // Which one comes first follows the dictionary's enumeration order, and if there
                // is none, ElementAt throws ArgumentOutOfRangeException.
                FirmwareVersion firmwareVersion = firmwareVersions.ElementAt(0);
                
                // Only the first file of that version is sent.
                FirmwareFile firmwareFile = m_versionMap[firmwareVersion][0];

                m_downloadTasks = GetDownloadTask(firmwareFile);
 
                ReconnectTask reconnectTask = new ReconnectTask(InitialDelay, MaxWait);
                // The reconnect sits between the reset of the first round and the open of the
                // second.
                m_downloadTasks.Add(reconnectTask);
                m_firmwareFilesToDownloadMap[FWKey.ToString()].Add(firmwareFile);                

                // Throws KeyNotFoundException when the target version has no files.
                if (m_versionMap[newFWVersion].Count > 1)
                {
                    foreach (FirmwareFile file in m_versionMap[newFWVersion])
                    {
                        // Masking with three flags and comparing to IPLAndRecovery alone picks a
                        // file that has IPLAndRecovery but neither Compressed nor CryptoKey2,
                        // while CryptoKey1 is allowed. For example, IPLAndRecovery|CryptoKey1
                        // (0x5) masks to 0x1 and matches, but IPLAndRecovery|CryptoKey2 (0x9)
                        // masks to 0x9 and does not.
                        if ((file.Version.Attributes & (FirmwareFileAttributes.IPLAndRecovery | FirmwareFileAttributes.Compressed | FirmwareFileAttributes.CryptoKey2))  ==
                            FirmwareFileAttributes.IPLAndRecovery)
                        {
                            this.AppendDownloadTask(file);
                            // Caching happens only here, after the second round is in the list, so
                            // a failed search leaves the pair uncached.
                            m_downloadTaskMap.Add(FWKey.ToString(), m_downloadTasks);
                            m_firmwareFilesToDownloadMap[FWKey.ToString()].Add(file);

                            break;
                        }
                    }
                    // Without an eligible file there is no upgrade path: the 4.42 tasks alone are
                    // not returned, and callers skip a null list.
                    if (!m_downloadTaskMap.ContainsKey(FWKey.ToString()))
                    {
                        m_downloadTasks = null;
                    }
                }
                else if (m_versionMap[newFWVersion].Count == 1)
                {
                    FirmwareFile fileToSend = m_versionMap[newFWVersion][0];
                    this.AppendDownloadTask(fileToSend);
                    m_downloadTaskMap.Add(FWKey.ToString(), m_downloadTasks);
                    m_firmwareFilesToDownloadMap[FWKey.ToString()].Add(fileToSend);
                }

            }
        }

        #endregion

        #region Construct Version Map

        /// <summary>
        /// Adds to m_versionMap without clearing it; the folder path setter clears it first. Names
        /// that FileFirmwareVersion.TryParse rejects are skipped, and a missing folder adds
        /// nothing.
        /// </summary>
        protected void BuildVersionMap()
        {
            DirectoryInfo di = new DirectoryInfo(m_firmwareFileFolderPath);
            if (di.Exists)
            {
                FileInfo[] finfos = di.GetFiles(FirmwareVersionManager.FIRMWARE_FILE_EXTENSION);
                foreach (FileInfo finfo in finfos)
                {
                    // Check the file to determine the firmware version.
                    FileFirmwareVersion fwversion = new FileFirmwareVersion();
                    if (FileFirmwareVersion.TryParse(finfo.Name, out fwversion))
                    {
                        FirmwareFile fwFile = new FirmwareFile(finfo.FullName, fwversion);

                        // Add this file version to the mapping.
                        FirmwareVersion fwVersionKey = fwversion;
                        if (m_versionMap.ContainsKey(fwVersionKey))
                        {
                            // Exists, add this file to the version mapping.
                            m_versionMap[fwVersionKey].Add(fwFile);
                        }
                        else
                        {
                            // Does not exist, create a new one.
                            List<FirmwareFile> versionFiles = new List<FirmwareFile>();
                            versionFiles.Add(fwFile);
                            m_versionMap.Add(fwVersionKey, versionFiles);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
