/*
 * Builds radio firmware info from an underscore-separated version string, keeping the last three
 * fields, or the last two plus an empty third, as version numbers.
 */
using System;
using System.Collections.Generic;

namespace TorteMex.SUS.Firmware
{
    public class RadioFirmwareInfo : FirmwareInfo
    {
        public RadioFirmwareInfo()
        {
        }

        public RadioFirmwareInfo(string versionInformation)
        {
            string[] versions = versionInformation.Split('_');
            try
            {
                // "A_B_C_D_E_F" gives D, E, F; shorter strings take only two fields.
                if (versions.Length >= 6)
                {
                    versionNumbers.Add(versions[versions.Length - 3]);
                    versionNumbers.Add(versions[versions.Length - 2]);
                    versionNumbers.Add(versions[versions.Length - 1]);
                }
                else
                {
                    // "X_1_2" gives "1", "2", "".
                    versionNumbers.Add(versions[versions.Length - 2]);
                    versionNumbers.Add(versions[versions.Length - 1]);
                    versionNumbers.Add("");
                }
            }
            catch (Exception)
            {
                // A string with no underscore throws on the negative index and leaves the list
                // empty.
                versionNumbers = new List<String>();
            }

            // The defaults are set even when parsing fails.
            timeStamp = DefaultTimeStamp;
            filePath = DefaultFilePath;
        }
    }
}
