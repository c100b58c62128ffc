/*
 * Drives firmware updates of the attached radio. On construction it subscribes to the radio
 * manager's list updates. Each update reloads the radio's current version through a status query,
 * sets the radio type and schema path from the major number, raises RadioFirmwareQueryComplete and
 * then tells the callback. IsFirmwareUpgradeAllowed compares that stored radio version with a
 * candidate file's version and suffix flags, and may pick a local 4.42 image that must be flashed
 * first. PerformUpdate reads the image files, queues them as download items for a DataDownloader,
 * and disables RNDIS devices before the transfer and re-enables them afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Threading;

using TorteMex.SUS.Radio;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Communication;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Firmware.Properties;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.DownloadItems;


namespace TorteMex.SUS.Firmware
{
    public class FirmwareUpdater : IDisposable
    {
        #region Fields

        private RadioManager radioManager = RadioManager.GetInstance();
        /// <summary>
        /// The shared host-image catalogue, used to look up a local 4.42 image during the path
        /// check.
        /// </summary>
        private FirmwareManager firmwareManager = FirmwareManager.GetInstance();
        /// <summary>
        /// Asked for consent and for the reset choice before each download, and told when the radio
        /// list changes.
        /// </summary>
        private IFirmwareUpdaterCallback myCallback;
        private IDataDownloaderCallback downloadCallback;
        private const int LeaderRadioStatusInitWaitTime = 20000; // milliseconds
        /// <summary>
        /// Kept so Dispose removes exactly the handler added in the constructor.
        /// </summary>
        EventHandler<RadioListUpdateEventArgs> radioListHandler;
        public event EventHandler RadioFirmwareQueryComplete;
        /// <summary>
        /// Replaced by LoadRadioFirmware on every radio list update. It holds an empty FirmwareInfo
        /// when no valid, authenticated radio answered, and stays null until the first load.
        /// </summary>
        private FirmwareInfo radioFirmwareInfo;
        /// <summary>
        /// A list of rndis devices that have been disabled by the firmware updater.
        /// Normally empty, non-empty only during firmware update when rndis devices are disabled.
        /// Used for resurrecting the disabled rndis devices after firmware update completes (or fails).
        /// </summary>
        private List<string> enabledRndisDevices = new List<string>();

        #endregion

        #region Events
        /// <summary>
        /// Raised at the end of every LoadRadioFirmware call that does not throw, whether or not a
        /// version was read.
        /// </summary>
        protected virtual void OnRadioFirmwareQueryComplete(EventArgs e)
        {
            if (RadioFirmwareQueryComplete != null)
            {
                RadioFirmwareQueryComplete(this, e);
            }
        }
        #endregion
        #region Properties
        public FirmwareInfo RadioFirmwareInfo
        {
            get
            {
                return radioFirmwareInfo;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Subscribes to radio list updates right away. The subscription lasts until Dispose, so an
        /// instance that is never disposed keeps reacting to updates.
        /// </summary>
        public FirmwareUpdater(IFirmwareUpdaterCallback myCallback, IDataDownloaderCallback downloadCallback)
        {
            this.myCallback = myCallback;
            this.downloadCallback = downloadCallback;
            radioListHandler = new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
            radioManager.ListUpdate += radioListHandler;          
        }
        #endregion

        /// <summary>
        /// Replaces the callback used for progress and error messages in later PerformUpdate and
        /// PerformLeaderRadioUpdate calls.
        /// </summary>
        public void FirmwareUpdaterSetDownloadCallback(IDataDownloaderCallback downloadCallback)
        {
            this.downloadCallback = downloadCallback;
        }

        /// <summary>
        /// Public form that discards the dependent image, so callers learn only yes or no.
        /// </summary>
        public bool IsFirmwareUpgradeAllowed(FirmwareInfo selectedFirmwareInfo)
        {
            FirmwareInfo dependentFirmwareInfo;
            bool bAllowed = IsFirmwareUpgradeAllowed(selectedFirmwareInfo, out dependentFirmwareInfo);
            return bAllowed;
        }

        /// <summary>
        /// The rules are tried in order and the first match allows the upgrade; if none matches,
        /// the answer is no. The disable-check preference skips every rule. Any exception gives
        /// false, including a null RadioFirmwareInfo before the first LoadRadioFirmware or an
        /// unparseable candidate version. dependentFirmwareInfo is always set, to an empty
        /// FirmwareInfo unless the 4.41-to-5+ rule found a local 4.42 image.
        /// </summary>
        private bool IsFirmwareUpgradeAllowed(FirmwareInfo newFirmwareInfo, out FirmwareInfo dependentFirmwareInfo)
        {
            bool bAllowed = false;
            FirmwareInfo dependent = new FirmwareInfo();
            if (ConfigurationManager.GetInstance().GetPreferenceBool(UserPreferences.DisableFirmwareUpgradePathCheck))
            {
                bAllowed = true;
            }
            else
            {
                try
                {
                    bool locallyDependentFileFound = false;
                    // An empty radio version splits into one empty part, which fails the major
                    // parse below and returns false.
                    string[] currentVersion = RadioFirmwareInfo.Version.Split('.');

                    {

                        try
                        {
                            int currentMajorVersion = int.Parse(currentVersion[0]);
                            // With the path check active, a radio on major 8 or above is always
                            // refused.
                            if (currentMajorVersion >= 8)
                            {
                                dependentFirmwareInfo = new FirmwareInfo();
                                return false;
                            }
                        }
                        catch (FormatException)
                        {
                            dependentFirmwareInfo = new FirmwareInfo();
                            return false;
                        }

                    }
                    // Missing or bad minor and patch parts stay 0. For example, a radio reporting
                    // "7.1" is treated as 7.1.0, and a bad minor leaves the patch at 0 as well.
                    int currMajorVersion = 0;
                    int currMinorVersion = 0;
                    int currPatchVersion = 0;

                    try
                    {
                        currMajorVersion = Int32.Parse(currentVersion[0]);
                        currMinorVersion = Int32.Parse(currentVersion[1]);
                        currPatchVersion = Int32.Parse(currentVersion[2]);
                    }
                    catch 
                    {
                    }
                   
                    string[] newVersion = newFirmwareInfo.Version.Split('.');
                   
                    int newMajorVersion = 0;
                    int newMinorVersion = 0;
                    int newPatchVersion = 0;

                    // Unlike the radio's version, a malformed candidate version is rethrown, and
                    // the outer catch turns it into false. A missing patch part counts as 0.
                    try
                    {
                        newMajorVersion = Int32.Parse(newVersion[0]);
                        newMinorVersion = Int32.Parse(newVersion[1]);
                        if (newVersion.Length > 2)
                        {
                            newPatchVersion = Int32.Parse(newVersion[2]);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception(e.Message);
                    }


                    // Reflashing the exact same version is allowed except on major 7, where it
                    // must pass the 7.x rules below.
                    if (currMajorVersion == newMajorVersion && currMinorVersion == newMinorVersion && currPatchVersion == newPatchVersion && (currMajorVersion != 7))
                    {
                        bAllowed = true;

                    }
                    else if (currMajorVersion == 0)
                    {
                        // A radio reporting major 0 accepts any image.
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 4 && currMinorVersion <= 41 && newMajorVersion == 4)
                    {
                        // Within major 4, any 4.x image may go onto a radio at 4.41 or below. The
                        // next rule lets such a radio jump to a 5+ image with "-4" and no "-C"
                        // only when a local 4.42 image exists. The assignment inside that
                        // condition fills dependent through GetFirmwareInfo, which runs only if
                        // the earlier terms hold. For example, radio 4.40 with file 5.0.1 "-4":
                        // 4.42 is found, the upgrade is allowed, and PerformUpdate flashes 4.42
                        // first.
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 4 && currMinorVersion <= 41 && (newMajorVersion >= 5)
                        && (newFirmwareInfo.ContainsIPLAndRecoveryImage == true) && (newFirmwareInfo.CompressedFirmwareFile == false)
                        && (locallyDependentFileFound = firmwareManager.GetFirmwareInfo(4, 42, ref dependent)))
                    {
                        // Version newer than 4.41 but requested version incompatible with 4.41 but match the dependacy.
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 4 && currMinorVersion == 42 && (newMajorVersion >= 5)
                        && (newFirmwareInfo.ContainsIPLAndRecoveryImage == true)
                        && (newFirmwareInfo.CompressedFirmwareFile == false))                   
                    {
                        // A radio already on 4.42 can go directly to a 5+ image that has "-4" and
                        // no "-C".
                        bAllowed = true;
                    }                
                    else if (currMajorVersion == 6 && (newMajorVersion >= 6)
                        && (newFirmwareInfo.ContainsIPLAndRecoveryImage == true) && (newFirmwareInfo.CompressedFirmwareFile == false)
                        && (newFirmwareInfo.SignedWithKey1 == true))
                    {
                        // From major 6, any 6+ image with "-4", no "-C" and key 1 is accepted.
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 5 && currMinorVersion == 0 && (newFirmwareInfo.SignedWithKey1 == true)
                        && (newFirmwareInfo.ContainsIPLAndRecoveryImage == false) && (newFirmwareInfo.CompressedFirmwareFile == false))
                    {
                        // 5.0 accepts key-1 images without "-4" or "-C"; 5.1, below, requires key
                        // 2 instead.
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 5 && currMinorVersion == 1 && (newFirmwareInfo.SignedWithKey2 == true)
                        && (newFirmwareInfo.ContainsIPLAndRecoveryImage == false) && (newFirmwareInfo.CompressedFirmwareFile == false))
                    {
                        // User can force the upgrade, if they want, by disabling upgrade path check in Preferences.             
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 7 && currMinorVersion == 0 && newMajorVersion == 6
                        && newFirmwareInfo.ContainsIPLAndRecoveryImage == true)
                    {
                        // 7.0 may go back to a major 6 image that carries "-4".
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 7 && currMinorVersion == 0 && newMajorVersion >= 7
                        && newFirmwareInfo.SignedWithKey1 == true)
                    {
                        // 7.0 may go to any 7+ key-1 image.
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 7 && currMinorVersion == 1 && currPatchVersion > 0 && currPatchVersion < 5 && newMajorVersion >= 7
                        && newFirmwareInfo.SignedWithKey1 == true)
                    {
                        // 7.1.1 through 7.1.4 still take key-1 images; e.g. radio 7.1.3 with file
                        // 7.2 T1 is allowed here.
                        bAllowed = true;
                    }

                    else if ((currMajorVersion == 7) && (currMajorVersion == newMajorVersion)
                        && (currMinorVersion != 0) && (newMinorVersion < currMinorVersion) && (newFirmwareInfo.SignedWithKey2 == true))
                    {
                        // Going down within 7 from a non-zero minor needs a key-2 image, e.g.
                        // radio 7.2.0 to file 7.1 T2.
                        bAllowed = true;
                    }
                    else if (currMajorVersion == 7 && currMinorVersion == 1 && (currPatchVersion >= 5 || currPatchVersion == 0)
                         && newMajorVersion != 8  && newFirmwareInfo.SignedWithKey2 == true)
                    {
                        // 7.1.0 and 7.1.5 or later take key-2 images of any major except 8; e.g.
                        // radio 7.1.5 with file 7.2 T2 is allowed here.
                        bAllowed = true;
                    }

                    else if (currMajorVersion == 7 && currMajorVersion == newMajorVersion
                         && currMinorVersion > 0 && currMinorVersion <= newMinorVersion && (newFirmwareInfo.SignedWithKey2 == true))
                    {
                        // Once on 7.1.x or higher, allow updating/forward flash in 7.
                        bAllowed = true;
                    }
                }
                catch (Exception)
                {
                    // Something went wrong, but better indicate firmware must be processed through the update app.
                    bAllowed = false;
                }
            }

            // Still the empty placeholder unless GetFirmwareInfo found 4.42 above.
            dependentFirmwareInfo = dependent;
            return bAllowed;
        }



        /// <summary>
        /// Does nothing unless the callback consents. When the path check passes and
        /// Win32.Is64BitOperatingSystem() is true, every enabled RNDIS device is disabled first and
        /// recorded. The queue is built as: an AsyncStatusOffItem; then, if there is a dependent
        /// image, that image, a ReconnectItem and another AsyncStatusOffItem; then the chosen
        /// image; then a ReconnectItem if the callback asks for a reset. The re-enable step runs
        /// whenever Win32.Is64BitOperatingSystem() is true, whether or not anything was
        /// transferred.
        /// </summary>
        public void PerformUpdate(FirmwareInfo firmwareInfo)
        {
            byte[] firmwareBinary = null;
            byte[] locallyDependentFirmwareBinary = null;
            int tryCount = 0;
            bool binaryRead = false;
            FirmwareInfo dependent; 
            
            if (myCallback.OkToProceedWithDownload(firmwareInfo))
            {               
                bool bAllowed = IsFirmwareUpgradeAllowed(firmwareInfo, out dependent); 
                if (Win32.Is64BitOperatingSystem() && bAllowed)
                {
                    // Cleared here before disabling, so during this update the list holds only the
                    // devices disabled for it.
                    enabledRndisDevices.Clear();
                    try
                    {
                        // Only a Win32Exception is caught and logged. Devices disabled before it
                        // stay recorded and are re-enabled at the end; other exception types
                        // propagate.
                        int numRndisDevices = DeviceHelper.CountRndisDevices();
                        if (numRndisDevices > 0)
                        {
                            for (int i = 0; i < numRndisDevices; ++i)
                            {
                                string rndisDeviceValue = DeviceHelper.GetRndisDeviceValue(i);
                                uint devInst = DeviceHelper.GetRndisDevInst(rndisDeviceValue);
                                if (DeviceHelper.IsDeviceEnabled(devInst))
                                {
                                    DeviceHelper.SetRndisDeviceEnabled(rndisDeviceValue, false);
                                    // Remember that we disabled this device so we can ressurrect it after firmware update.
                                    enabledRndisDevices.Add(rndisDeviceValue);
                                }
                            }
                        }
                    }
                    catch (System.ComponentModel.Win32Exception w32Ex)
                    {
                        string strLogEx = string.Format("Win32 exception attempting to disable RNDIS: {0}", w32Ex.ErrorCode);
                        if (w32Ex.InnerException != null)
                        {
                            strLogEx += w32Ex.InnerException.Message;
                        }
                        Logger.Log(LogLevel.NETWORKCOM, strLogEx);
                    }
                } // Win32.Is64BitOperatingSystem()
                // Skipped entirely when the path check refused, which leaves firmwareBinary null
                // so no download is built.
                while (!binaryRead && bAllowed)
                {
                    try
                    {
                        // We won't retry more than once.
                        tryCount++;

                        // An empty Version marks the placeholder from IsFirmwareUpgradeAllowed, so
                        // only a real 4.42 image is read.
                        if (!dependent.Version.Equals(string.Empty))
                        {
                            // Load firmware into a byte array
                            locallyDependentFirmwareBinary = BinaryFileReader.GetBytes(dependent.FilePath);

                        }
                        // Load firmware into a byte array
                        firmwareBinary = BinaryFileReader.GetBytes(firmwareInfo.FilePath);
                        // Set only after both reads succeed.
                        binaryRead = true;
                    }
                    catch (OutOfMemoryException firmwareBinaryIssue)
                    {
                        // This generally happens if the firmware image is loaded too many times without restart.
                        // Try a clean up and retry.
                        firmwareBinary = null;
                        locallyDependentFirmwareBinary = null;
                        string logMessage = string.Format("PerformUpdate firmware read memory failure attemp #{0} - ", tryCount);
                        if (firmwareBinaryIssue.InnerException != null)
                        {
                            logMessage += firmwareBinaryIssue.InnerException.Message;
                        }
                        Logger.Log(LogLevel.NETWORKCOM, logMessage);

                        // On the first out-of-memory failure, this collects garbage, waits 1.5 s
                        // and loops again. The second failure ends the loop with a message and no
                        // binary.
                        if (tryCount == 1)
                        {
                            try
                            {
                                GC.Collect();
                                GC.WaitForPendingFinalizers();

                                Thread.Sleep(1500); // Give time for memory release (GC complete).
                            }
                            catch (Exception cleanUpException) 
                            {
                                Logger.Log(LogLevel.NETWORKCOM, "PerformUpdate firmware read - Garbage Collection failed 1#: " + cleanUpException.Message);
                            }
                        }
                        else
                        {
                            // Won't retry anymore.
                            binaryRead = true;
                            // Show a read error.
                            downloadCallback.ShowMessage(Resources.ReadFirmwareFailedMemory);
                            try
                            {
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }
                            catch (Exception cleanUpException2)
                            {
                                Logger.Log(LogLevel.NETWORKCOM, "PerformUpdate firmware read - Garbage Collection failed #2: " + cleanUpException2.Message);
                            }

                        }
                    }
                    catch (Exception genericFirmwareBinaryIssue)
                    {
                        // This generally happens if there is a file read error.
                        firmwareBinary = null;
                        locallyDependentFirmwareBinary = null;
                        // Any other read error ends the loop at once, without a retry.
                        binaryRead = true;
                        string logMessage = string.Format("PerformUpdate firmware read general failure attemp #{0} - ", tryCount);
                        if (genericFirmwareBinaryIssue.InnerException != null)
                        {
                            logMessage += genericFirmwareBinaryIssue.InnerException.Message;
                        }
                        Logger.Log(LogLevel.NETWORKCOM, logMessage);
                        downloadCallback.ShowMessage(Resources.ReadFirmwareFailed);
                    }
                }
                // firmwareBinary is null after a refused check or a failed read. The download is
                // then skipped, but the RNDIS re-enabling below still runs.
                if (firmwareBinary != null)
                {
                    List<IDownloadItem> downloadItems = new List<IDownloadItem>();                    
                    AsyncStatusOffItem asyncStatus = new AsyncStatusOffItem();
                    downloadItems.Add(asyncStatus);

                    // The 4.42 image goes in before the chosen one, separated from it by a
                    // ReconnectItem and another AsyncStatusOffItem.
                    if (locallyDependentFirmwareBinary != null)
                    {
                        FirmwareDownloadItem localBinaryItem = new FirmwareDownloadItem(locallyDependentFirmwareBinary, dependent.Version);
                        downloadItems.Add(localBinaryItem);
                        ReconnectItem reconnectItem = new ReconnectItem();
                        downloadItems.Add(reconnectItem);
                        AsyncStatusOffItem asyncStatusItem = new AsyncStatusOffItem();
                        downloadItems.Add(asyncStatusItem);
                    }
                    FirmwareDownloadItem firmwareBinaryItem = new FirmwareDownloadItem(firmwareBinary, firmwareInfo.Version);
                    downloadItems.Add(firmwareBinaryItem);

                    // A trailing ReconnectItem is added only when the callback wants a reset.
                    if (myCallback.PerformReset())
                    {
                        ReconnectItem reconnectItem = new ReconnectItem();
                        downloadItems.Add(reconnectItem);
                    }

                    DataDownloader dataDownloader = new DataDownloader(downloadItems, downloadCallback);
                    myCallback.DownloadStarting();
                    dataDownloader.TransferItemsToRadio();
                }

                if (Win32.Is64BitOperatingSystem())
                {
                    try
                    {
                        foreach (string deviceValue in enabledRndisDevices)
                        {
                            DeviceHelper.SetRndisDeviceEnabled(deviceValue, true);
                        }
                    }
                    catch (Exception w32Ex)
                    {
                       string logMessage = "Exception attempting to re-enable RNDIS";
                       if (w32Ex.InnerException != null)
                                logMessage += w32Ex.InnerException.Message;
                            Logger.Log(LogLevel.NETWORKCOM, logMessage);
                    }
                }//Win32.Is64BitOperatingSystem()
            }
        }       
        
        #region Methods - Leader Specific Radio Firmware
        
        /// <summary>
        /// Uses the same read-and-retry logic as PerformUpdate, but with no upgrade-path check, no
        /// RNDIS handling and no AsyncStatusOffItem. Only the image and an optional ReconnectItem
        /// are queued.
        /// </summary>
        public void PerformLeaderRadioUpdate(FirmwareInfo firmwareInfo)
        {
            byte[] firmwareBinary = null;
            int tryCount = 0;
            bool binaryRead = false;
            
            if (myCallback.OkToProceedWithDownload(firmwareInfo))
            {               
                // There are at most two reads. A second out-of-memory failure, or any other error,
                // ends the loop with firmwareBinary null.
                while (!binaryRead)
                {
                    try
                    {
                        // We won't retry more than once.
                        tryCount++;

                        // Load firmware into a byte array
                        firmwareBinary = BinaryFileReader.GetBytes(firmwareInfo.FilePath);
                        binaryRead = true;
                    }
                    catch (OutOfMemoryException firmwareBinaryIssue)
                    {
                        // This generally happens if the firmware image is loaded too many times without restart.
                        firmwareBinary = null;
                        string logMessage = string.Format("PerformUpdate firmware read memory failure attemp #{0} - ", tryCount);
                        if (firmwareBinaryIssue.InnerException != null)
                        {
                            logMessage += firmwareBinaryIssue.InnerException.Message;
                        }
                        Logger.Log(LogLevel.NETWORKCOM, logMessage);

                        if (tryCount == 1)
                        {
                            try
                            {
                                GC.Collect();
                                GC.WaitForPendingFinalizers();

                                Thread.Sleep(1500); // Give time for memory release (GC complete).
                            }
                            catch (Exception cleanUpException) 
                            {
                                Logger.Log(LogLevel.NETWORKCOM, "PerformUpdate firmware read - Garbage Collection failed 1#: " + cleanUpException.Message);
                            }
                        }
                        else
                        {
                            // Won't retry anymore.
                            binaryRead = true;
                            // Show a read error.
                            downloadCallback.ShowMessage(Resources.ReadFirmwareFailedMemory);
                            try
                            {
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }
                            catch (Exception cleanUpException2)
                            {
                                Logger.Log(LogLevel.NETWORKCOM, "PerformUpdate firmware read - Garbage Collection failed #2: " + cleanUpException2.Message);
                            }

                        }
                    }
                    catch (Exception genericFirmwareBinaryIssue)
                    {
                        // This generally happens if there is a file read error.
                        firmwareBinary = null;
                        binaryRead = true;
                        string logMessage = string.Format("PerformUpdate firmware read general failure attemp #{0} - ", tryCount);
                        if (genericFirmwareBinaryIssue.InnerException != null)
                        {
                            logMessage += genericFirmwareBinaryIssue.InnerException.Message;
                        }
                        Logger.Log(LogLevel.NETWORKCOM, logMessage);
                        downloadCallback.ShowMessage(Resources.ReadFirmwareFailed);
                    }
                }
                if (firmwareBinary != null)
                {
                    List<IDownloadItem> downloadItems = new List<IDownloadItem>();
                    FirmwareDownloadItem firmwareBinaryItem = new FirmwareDownloadItem(firmwareBinary, firmwareInfo.Version);
                    downloadItems.Add(firmwareBinaryItem);
                    if (myCallback.PerformReset())
                    {
                        ReconnectItem reconnectItem = new ReconnectItem();
                        downloadItems.Add(reconnectItem);
                    }
                    DataDownloader dataDownloader = new DataDownloader(downloadItems, downloadCallback);
                    myCallback.DownloadStarting();
                    dataDownloader.TransferItemsToRadio();
                }
            }
        }
        #endregion

        #region Methods - Radio Properties
        /// <summary>
        /// Starts by replacing the stored info with an empty FirmwareInfo. A missing,
        /// unauthenticated or failing radio therefore leaves Version empty, and
        /// IsFirmwareUpgradeAllowed refuses. Only RadioException is caught here, and the completion
        /// event fires whenever nothing else escapes.
        /// </summary>
        public void LoadRadioFirmware()
        {
            radioFirmwareInfo = new FirmwareInfo();

            if ((radioManager.RadiosValid))
            {
                SPRRadio tempRadio = radioManager.CurrentRadio;

                // As a safeguard, don't even attempt unless the radio has
                // successfully connected and authenticated.
                int majorVersion = 0;               

                if (tempRadio.Authenticated)
                {
                    try
                    {
                        XmlNode statusResponse;

                        // Status Request to be version independent here, but we should only call
                        // this routine to populate the radio firmware information when
                        // we *know* no transfers are progress and fresh data is needed,
                        // i.e., after initialization and after a radio firmware update
                        // completes. 
                        statusResponse = tempRadio.Status(StatusRequestType.HardwareAndSoftware);

                        RadioStatusResponse tempRadioStatus = new RadioStatusResponse(statusResponse);
                        
                        
                        

                        if (tempRadioStatus.IsValid())
                        {
                            radioFirmwareInfo = new RadioFirmwareInfo(tempRadioStatus.SoftwareVersion);
                            // Set the firmware version for display.

                            tempRadio.FirmwareVersion = radioFirmwareInfo.Version;
                            // A major part that doesn't parse becomes a RadioException. That
                            // exception is caught below, so the radio-type and schema steps are
                            // skipped.
                            string[] version = radioFirmwareInfo.Version.Split('.');

                            try
                            {
                                majorVersion = int.Parse(version[0]);
                            }
                            catch (Exception)
                            {
                                throw new RadioException(Severity.INFORMATIONAL);
                            }
                            
                        }

                        // On a non-leader platform, the major number picks the radio type and
                        // schema set: below 8 is team, exactly 8 is leader, and above 8 is unknown
                        // with the schema path left as it was. If the status was invalid,
                        // majorVersion is still 0, so the radio counts as a team radio.
                        if (!PlatformDetector.IsLeaderRadioPlatform)
                        {
                            if (majorVersion < 8)
                            {
                                tempRadio.RadioType = RadioType.TEAM_RADIO;
                                ApplicationHelper.SchemaPath = ApplicationHelper.TeamRadioSchemaPath;
                                Logger.Log(LogLevel.FIRMWARE, "Team Radio is attached.");
                            }
                            else if (majorVersion == 8)
                            {
                                tempRadio.RadioType = RadioType.LEADER_RADIO;
                                ApplicationHelper.SchemaPath = ApplicationHelper.LeaderRadioSchemaPath;
                                Logger.Log(LogLevel.FIRMWARE, "Leader Radio is attached.");
                            }
                            else
                            {
                                tempRadio.RadioType = RadioType.UNKNOWN;
                                Logger.Log(LogLevel.FIRMWARE, "Unknown radio type attached.");
                            }

                            // The schema file name is appended directly to SchemaPath, so
                            // SchemaPath must already end with a separator.
                            XmlSchema schema = XmlSchema.Read(XmlReader.Create(ApplicationHelper.SchemaPath + ApplicationHelper.DataTypesSchemaName), null);
                            ApplicationHelper.SchemaVersion = schema.Version;
                        }
                    }
                    catch (RadioException)
                    {
                        // Let the fail of the radio check handle most gracefully within inner functions.
                    }
                }
            }
            
            OnRadioFirmwareQueryComplete(EventArgs.Empty);
        }
               

        /// <summary>
        /// Reloads the radio version before notifying the callback. The callback therefore sees
        /// current RadioFirmwareInfo, and the query-complete event has already fired.
        /// </summary>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            LoadRadioFirmware();
            myCallback.RadioListUpdated(e);
        }

        public bool RadiosValidAndAuthenticated
        {
            get
            {
                // The short-circuit keeps CurrentRadio from being read when no radio is valid.
                return (radioManager.RadiosValid && radioManager.CurrentRadio.Authenticated);
            }
        }

        #endregion
        #region Cleanup
        /// <summary>
        /// Only removes the list-update handler; it does not restore RNDIS devices or touch
        /// transfers.
        /// </summary>
        public void Dispose()
        {
            radioManager.ListUpdate -= radioListHandler;   
        }

        #endregion
    }
}
