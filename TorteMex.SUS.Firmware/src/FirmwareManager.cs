/*
 * Keeps the list of firmware images found on the host. A single, eagerly created instance builds
 * the path of a "firmware" folder beside the application and scans it for *.bin files, once on
 * construction and again on each LoadHostFirmware call. Each file name is parsed into a
 * FirmwareInfo. One lock object guards the list, but HostFirmwareInfo hands out the live list
 * itself, so code iterating it on other threads should hold HostFirmwareLock. GetFirmwareInfo
 * searches that list by major and minor number.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Firmware
{
    public class FirmwareManager
    {
        #region Fields

        /// <summary>
        /// Created when the type is initialised, which also runs the first folder scan.
        /// </summary>
        private static FirmwareManager firmwareManager = new FirmwareManager();

        // Where we keep firmware.
        private readonly string firmwareDirectory = "firmware";
        /// <summary>
        /// Search pattern passed to DirectoryInfo.GetFiles.
        /// </summary>
        private readonly string firmwareExtension = "*.bin";

        private string firmwarePath;
        private readonly object hostFirmwareLock = new object();

        private List<FirmwareInfo> hostFirmwareInfo;

        #endregion

        #region Properties
        
        /// <summary>
        /// Returns the same list object that LoadHostFirmware clears and refills, not a copy. The
        /// lock covers only fetching the reference, not later use of the list.
        /// </summary>
        public List<FirmwareInfo> HostFirmwareInfo
        {
            get
            {
                List<FirmwareInfo> hostFirmwareInfoReference;
                lock (hostFirmwareLock)
                {
                    hostFirmwareInfoReference = hostFirmwareInfo;
                }
                return hostFirmwareInfoReference;
            }
        }

        
        /// <summary>
        /// Exposed so callers can hold the same lock while enumerating HostFirmwareInfo. Monitor
        /// locks are reentrant, so GetFirmwareInfo can read HostFirmwareInfo while already holding
        /// this lock.
        /// </summary>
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
        #endregion
        #region Constructor

        private FirmwareManager()
        {
            firmwarePath = ApplicationHelper.ApplicationPath + Path.DirectorySeparatorChar + firmwareDirectory;

            LoadHostFirmware();
        }

        public static FirmwareManager GetInstance()
        {
            return firmwareManager;
        }


        #endregion
        #region Host Firmware Methods

        /// <summary>
        /// Clears and reuses the existing list rather than replacing it, so references already
        /// handed out see the new contents. A missing folder is created and the list is left empty;
        /// if creation fails, the list also stays empty. Files whose names don't parse are skipped
        /// without notice.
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

                DirectoryInfo firmwareDirectory = new DirectoryInfo(firmwarePath);
               
                if (!firmwareDirectory.Exists)
                {
                    // Create directory if it doesn't exist.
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
                    // We know the folder exists, do we have valid firmware versions in it?
                    FileInfo[] firmwareFiles = firmwareDirectory.GetFiles(firmwareExtension);

                    if (firmwareFiles.Length > 0)
                    {
                        foreach (FileInfo firmwareFile in firmwareFiles)
                        {
                            try
                            {
                                FirmwareInfo tempFirmwareInfo;
                                tempFirmwareInfo = new FirmwareInfo(firmwareFile.FullName);
                                hostFirmwareInfo.Add(tempFirmwareInfo);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }                       
        }

        #endregion

        /// <summary>
        /// Returns the first image, in GetFiles order, whose version parts 0 and 1 parse to the
        /// given numbers; e.g. (4, 42) matches "4.42.3". firmwareInfo is left untouched when
        /// nothing matches. Images with fewer than two parts or a non-numeric part fall into the
        /// empty catch and are skipped.
        /// </summary>
        public bool GetFirmwareInfo(int majorVersion, int minorVersion, ref FirmwareInfo firmwareInfo)
        {
            bool versionFound = false;

            lock (hostFirmwareLock)
            {
                foreach (FirmwareInfo item in HostFirmwareInfo)
                {
                    try
                    {
                        string[] version = item.Version.Split('.');

                        int currentMajorVersion = int.Parse(version[0]);
                        int currentMinorVersion = int.Parse(version[1]);

                        if ((currentMajorVersion == majorVersion) && (currentMinorVersion == minorVersion))
                        {
                            versionFound = true;
                            firmwareInfo = item;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return versionFound;
        }

        public bool PerformReset()
        {
            return true;
        }

    }
}
