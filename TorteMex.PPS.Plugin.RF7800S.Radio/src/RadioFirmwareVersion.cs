using System;
using System.Text.RegularExpressions;

using TorteMex.PPS.Plugin.RF7800S.BatteryLevel.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    /// <summary>
    /// Represents a construct to allow the version object to hold version numbers which are
    /// otherwise entirely arbitrary.
    /// </summary>
    public class RadioFirmwareVersion : FirmwareVersion
    {
        #region Const

        // Pattern for parsing a version string of the form
        //
        //   major_minor[_build]
        //
        // where the build block is optional.
        protected const string RADIO_VERSION_PATTERN = "(?<major>\\d+)_(?<minor>\\d+)(?<build>_\\d+)?";

        #endregion

        #region Construction

        /// <summary>
        /// Default constructor; version is set to (0, 0).
        /// </summary>
        public RadioFirmwareVersion()
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public RadioFirmwareVersion(RadioFirmwareVersion other)
            : base(other)
        {
        }

        /// <summary>
        /// Throws ArgumentException on null or empty text, and FirmwareVersionFormatException when
        /// no "major_minor" part is found. Matching is unanchored, so "fw-4_12_3.bin" parses as 4,
        /// 12, 3.
        /// </summary>
        public RadioFirmwareVersion(string versionString)
        {
            if (string.IsNullOrEmpty(versionString))
            {
                throw new ArgumentException(Resources.versionString);
            }

            // We expect a specific format, which we are going to parse.
            if (!ParseRadioVersionString(versionString, out m_majorVersion, out m_minorVersion, out m_buildVersion))
                throw new FirmwareVersionFormatException(Resources.CouldNotParseRadioFirmwareVersion);
        }

        public RadioFirmwareVersion(int majorVersion, int minorVersion)
            : base(majorVersion, minorVersion)
        {
        }

        public RadioFirmwareVersion(int majorVersion, int minorVersion, int buildVersion)
            : base(majorVersion, minorVersion, buildVersion)
        {
        }

        /// <summary>
        /// Does not throw on null. version is never null; on failure it keeps the default
        /// constructor's values.
        /// </summary>
        public static bool TryParse(string versionString, out RadioFirmwareVersion version)
        {
            bool result = false;
            int majorVersion = 0, minorVersion = 0, buildVersion = 0;
            version = new RadioFirmwareVersion();

            result = ParseRadioVersionString(versionString, out majorVersion, out minorVersion, out buildVersion);
            if (result)
            {
                version.MajorVersion = majorVersion;
                version.MinorVersion = minorVersion;
                version.BuildVersion = buildVersion;
            }

            return result;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// This method was created to do the actual work of parsing the version string.
        /// </summary>
        protected static bool ParseRadioVersionString(string versionString, out int majorVersion, out int minorVersion, out int buildVersion)
        {
            bool result = false;

            majorVersion = minorVersion = buildVersion = 0;

            Regex regex = new Regex(RADIO_VERSION_PATTERN);
            if (versionString != null)
            {
                Match m = regex.Match(versionString);
                if (m.Success)
                {
                    // Yes, it matches!
                    string majorString = m.Groups["major"].Value;
                    string minorString = m.Groups["minor"].Value;
                    string buildString = m.Groups["build"].Value;

                    result = int.TryParse(majorString, out majorVersion);
                    if (result)
                    {
                        result = int.TryParse(minorString, out minorVersion);
                        // The build group includes its leading underscore, which is stripped. A
                        // build too large for int parses as 0 while the result stays true.
                        if (result && buildString.Length > 1)
                        {
                            int.TryParse(buildString.Substring(1), out buildVersion);
                        }
                    }
                    // On failure all three parts are reset to zero. Negatives cannot match \d+,
                    // and an overflowing major or minor fails TryParse.
                    if (!result || majorVersion < 0 || minorVersion < 0 || buildVersion < 0)
                    {
                        majorVersion = minorVersion = buildVersion = 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Null input throws NullReferenceException. Compares the exact ToString text of the three
        /// recovery keys.
        /// </summary>
        public static bool IsRecoveryVersion(string versionString)
        {
            bool result = false;

            // Version string is a desired firmware version for a download.            
            if (versionString.Equals(FirmwareVersion.RecoveryModeLRKey.ToString()) || 
                versionString.Equals(FirmwareVersion.RecoveryModeT1Key.ToString()) ||
                versionString.Equals(FirmwareVersion.RecoveryModeT2Key.ToString()))
            {
                result = true;
            }
            return result;
        }

        public static bool IsDefaultVersion(string versionString)
        {
            bool result = false;

            // Version string is a desired firmware version for a download.            
            if (versionString.Equals(FirmwareVersion.DefaultVersion.ToString()))
            {
                result = true;
            }
            return result;
        }

        #endregion
    }
}
