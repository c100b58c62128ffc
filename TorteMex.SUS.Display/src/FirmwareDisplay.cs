/*
 * A single shared display item that tracks firmware images (files matching *.bin in a "firmware"
 * folder under the application path) and compares them with the radio firmware that a
 * FirmwareUpdater reports. The constructor runs once: it scans the folder, creates the download
 * screen and the updater, has the updater load the radio firmware, and may then start an automatic
 * update. The host list is shared state, and each method here that reads or rebuilds it holds
 * hostFirmwareLock. As the updater's callback, this class shows the download screen when a
 * download starts, and it rescans and rechecks for an auto-update whenever the radio list changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using TorteMex.SUS.Configuration;
using TorteMex.SUS.Firmware;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    public class FirmwareDisplay : ContentWindowItem, IFirmwareUpdaterCallback
    {
        /// <summary>
        /// Built during type initialization, so the folder scan and any downgrade prompt or update
        /// screen from the constructor happen before GetInstance first returns.
        /// </summary>
        private static FirmwareDisplay firmwareDisplay = new FirmwareDisplay();

        private readonly string firmwareDirectory = "firmware";
        private readonly string firmwareExtension = "*.bin";
        /// <summary>
        /// Also exposed through HostFirmwareLock, because the HostFirmwareInfo getter returns the
        /// live list and locks only while reading the reference; a caller that enumerates the list
        /// must hold this same lock.
        /// </summary>
        private readonly object hostFirmwareLock = new object();
        private string firmwarePath;
        private List<FirmwareInfo> hostFirmwareInfo;
        private ConfigurationManager configManager = ConfigurationManager.GetInstance();
        private FirmwareUpdater fwUpdater;
        private FirmwareManager firmwareManager;
        private DataDownloadScreen downloadScreen;

        /// <summary>
        /// Returns the shared list itself, not a copy; LoadHostFirmware clears and refills this
        /// same instance in place.
        /// </summary>
        public List<FirmwareInfo> HostFirmwareInfo
        {
            get
            {
                lock (hostFirmwareLock)
                {
                    return hostFirmwareInfo;
                }
            }
        }
        public object HostFirmwareLock
        {
            get
            {
                return hostFirmwareLock;
            }
        }
        public string FirmwarePath
        {
            get
            {
                return firmwarePath;
            }
        }
        public FirmwareUpdater FirmwareUpdater
        {
            get
            {
                return fwUpdater;
            }
        }

        /// <summary>
        /// The order matters: firmwarePath must be set before LoadHostFirmware reads it, and
        /// fwUpdater must exist and have loaded the radio firmware before PerformAutoUpdate reads
        /// RadiosValidAndAuthenticated and RadioFirmwareInfo.
        /// </summary>
        private FirmwareDisplay()
        {
            firmwarePath = ApplicationHelper.ApplicationPath + Path.DirectorySeparatorChar + firmwareDirectory;
            firmwareManager = FirmwareManager.GetInstance();
            LoadHostFirmware();

            downloadScreen = new DataDownloadScreen();
            fwUpdater = new FirmwareUpdater(this, downloadScreen);
            fwUpdater.LoadRadioFirmware();

            PerformAutoUpdate();
        }

        public static FirmwareDisplay GetInstance()
        {
            return firmwareDisplay;
        }

        /// <summary>
        /// Copies each file matching the pattern into toPath, creating that folder if needed, and
        /// never overwrites a file of the same name. It returns silently if the source is missing
        /// or the target can't be created, and it ignores a failure on a single file.
        /// </summary>
        private void CopyFiles(string fromPath, string toPath, string extension)
        {
            DirectoryInfo from = new DirectoryInfo(fromPath);
            if (from.Exists)
            {
                DirectoryInfo to = new DirectoryInfo(toPath);
                if (!to.Exists)
                {
                    try
                    {
                        Directory.CreateDirectory(toPath);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }

                FileInfo[] files = from.GetFiles(extension);
                if (files.Length > 0)
                {
                    foreach (FileInfo file in files)
                    {
                        string copyFileTo = toPath + Path.DirectorySeparatorChar + file.Name;
                        if (!File.Exists(copyFileTo))
                        {
                            try
                            {
                                File.Copy(file.FullName, copyFileTo, false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            fwUpdater.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns true as soon as any host image compares unequal to the radio's firmware, and
        /// false for an empty list. For example, if the list holds an image equal to the radio's
        /// and then one that differs, the second gives true. Reading HostFirmwareInfo inside the
        /// lock re-enters the same monitor, which C# lock allows.
        /// </summary>
        public bool HasDifferentVersion()
        {
            bool returnValue = false;
            lock (hostFirmwareLock)
            {
                foreach (FirmwareInfo info in HostFirmwareInfo)
                {
                    returnValue = (info.CompareTo(fwUpdater.RadioFirmwareInfo) != 0);
                    if (returnValue)
                    {
                        break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Runs only when the auto-update preference is on and the radios are valid and
        /// authenticated. It sorts the list ascending by FirmwareInfo's comparison so that the last
        /// entry is the highest image, and offers it only if that image is strictly newer than the
        /// radio's. The sort also reorders the shared list for every other reader.
        /// </summary>
        private void PerformAutoUpdate()
        {
            if (configManager.GetPreferenceBool(UserPreferences.AutoFirmwareUpdates)
                && fwUpdater.RadiosValidAndAuthenticated)
            {
                lock (hostFirmwareLock)
                {
                    if (hostFirmwareInfo.Count > 0)
                    {
                        hostFirmwareInfo.Sort();
                        FirmwareInfo firmwareInfo = hostFirmwareInfo[hostFirmwareInfo.Count - 1];
                        if (firmwareInfo.CompareTo(fwUpdater.RadioFirmwareInfo) > 0)
                        {
                            LaunchUpdateFirmwareScreen(firmwareInfo);
                        }
                    }
                }
            }
        }
        
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Name = "FirmwareManager";

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Opens a new UpdateFirmwareScreen only after OkToProceedWithDownload agrees, and only
        /// while no such screen is active. Because of this, repeated auto-update checks caused by
        /// radio list changes start no second screen.
        /// </summary>
        public void LaunchUpdateFirmwareScreen(FirmwareInfo firmwareInfo)
        {
            if (OkToProceedWithDownload(firmwareInfo))
            {
                if (!UpdateFirmwareScreen.UpdateFirmwareScreenActive)
                {
                    FireLoadItemEvent(new UpdateFirmwareScreen());
                }
            }
        }

        /// <summary>
        /// An image older than the radio's needs a Yes/No confirmation that defaults to No, and
        /// only a No answer returns false. An equal or newer image returns true with no prompt, so
        /// the assignment in the equal branch leaves the value unchanged.
        /// </summary>
        public bool OkToProceedWithDownload(FirmwareInfo firmwareInfo)
        {
            bool proceedWithDownload = true;
            if (firmwareInfo.CompareTo(fwUpdater.RadioFirmwareInfo) < 0)
            {
                DialogResult result = MessageBox.Show(Properties.Resources.FirmwareDowngradeMessage,
                    Properties.Resources.GenericMessageBoxCaption,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                {
                    proceedWithDownload = false;
                }
            }
            else if (firmwareInfo.CompareTo(fwUpdater.RadioFirmwareInfo) == 0)
            {
                proceedWithDownload = true;
            }
            return proceedWithDownload;
        }

        /// <summary>
        /// Splits each Version on '.' and compares its first two parts as integers, so "2.5.1"
        /// matches (2, 5). An entry whose version has fewer than two numeric parts throws inside
        /// the try and is skipped. The first match is written to firmwareInfo; when nothing
        /// matches, the ref argument is left as it was.
        /// </summary>
        public bool GetFirmwareInfo(int majorVersion, int minorVersion, ref FirmwareInfo firmwareInfo)
        {
            bool versionFound = false;
            lock (hostFirmwareLock)
            {
                foreach (FirmwareInfo info in HostFirmwareInfo)
                {
                    try
                    {
                        string[] versionParts = info.Version.Split('.');
                        int major = int.Parse(versionParts[0]);
                        int minor = int.Parse(versionParts[1]);

                        if (major == majorVersion && minor == minorVersion)
                        {
                            versionFound = true;
                            firmwareInfo = info;
                            break;
                        }
                    }
                    catch
                    { }
                }
            }
            return versionFound;
        }

        /// <summary>
        /// Empties the existing list rather than replacing it, so references already handed out see
        /// the new contents. If the folder is missing, it is created and the list stays empty; if
        /// creating it fails, the list also stays empty. A file whose FirmwareInfo constructor
        /// throws is left out.
        /// </summary>
        public void LoadHostFirmware()
        {
            lock (hostFirmwareLock)
            {
                if (hostFirmwareInfo == null)
                {
                    hostFirmwareInfo = new List<FirmwareInfo>();
                }
                else
                {
                    hostFirmwareInfo.Clear();
                }

                DirectoryInfo fwDir = new DirectoryInfo(firmwarePath);
                if (!fwDir.Exists)
                {
                    try
                    {
                        Directory.CreateDirectory(firmwarePath);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                else
                {
                    FileInfo[] firmwareFiles = fwDir.GetFiles(firmwareExtension);
                    if (firmwareFiles.Length > 0)
                    {
                        foreach (FileInfo file in firmwareFiles)
                        {
                            try
                            {
                                FirmwareInfo info = new FirmwareInfo(file.FullName);
                                hostFirmwareInfo.Add(info);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always reports success and does nothing else.
        /// </summary>
        public bool PerformReset()
        {
            return true;
        }

        /// <summary>
        /// Shows the same download screen that the constructor handed to the FirmwareUpdater.
        /// </summary>
        public void DownloadStarting()
        {
            FireLoadItemEvent(downloadScreen);
        }

        /// <summary>
        /// Shows a warning only when a leader-type radio is added, but the folder rescan and the
        /// auto-update check still run after every radio list change, including that one.
        /// </summary>
        public void RadioListUpdated(RadioListUpdateEventArgs e)
        {
            if (e.ModifiedRadio.RadioType == Communication.RadioType.LEADER && e.RadioUpdateType == RadioListUpdateType.RADIO_ADDED)
            {
                MessageBox.Show(Properties.Resources.LeaderRadioNotSupportedMessage,
                    Properties.Resources.GenericMessageBoxCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1
                    );
            }

            LoadHostFirmware();
            PerformAutoUpdate();
        }
    }
}
