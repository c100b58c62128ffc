using System;
using Properties = TorteMex.PPS.Plugin.RF7800S.BatteryLevel.Properties;
using System.Text.RegularExpressions;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
    /// <summary>
    /// Extended version of a FirmwareVersion what adds a date
    /// field, used for firmware that has not yet been downloaded
    /// to a radio
    /// </summary>
    public class FileFirmwareVersion : FirmwareVersion
    {
        /// <summary>
        /// Pattern matching a firmware file version string with 2 or 3
        /// dotted numbers followed by a date in yyyymmdd format. Used
        /// by .NET regular expression class to find matches
        /// </summary>
        protected const string FILE_VERSION_PATTERN =
            @"(?<major>\d+)[\._](?<minor>\d+)_(?<date>\d+)(?<attrib1>(-[^-\.]+)?)(?<attrib2>(-[^-\.]+)?)(?<attrib3>(-[^-\.]+)?)";

        /// <summary>
        /// Pattern matching a firmware file version string with 3 or 4
        /// dotted numbers followed by a date in yyyymmdd format. Used by
        /// .NET regular expression classes to find matches
        /// </summary>
        protected const string FILE_VERSION_WITH_BUILD_PATTERN =
            @"(?<major>\d+)[\._](?<minor>\d+)[\._](?<build>\d+)_(?<date>\d+)(?<attrib1>(-[^-\.]+)?)(?<attrib2>(-[^-\.]+)?)(?<attrib3>(-[^-\.]+)?)";

        /// <summary>
        /// Firmware File Attribute Constant for IPL and Recovery
        /// </summary>
        protected const string IPL_RECOVERY = "-4";
        
        /// <summary>
        /// Firmware File Attribute Constant for Compressed
        /// </summary>
        protected const string COMPRESSED = "-C";

        /// <summary>
        /// Firmware File Attribute Constant for Key 1
        /// </summary>
        protected const string CRYPTO_KEY1 = "-T1";
        
        /// <summary>
        /// Firmware File Attribute Constant for Key 2
        /// </summary>
        protected const string CRYPTO_KEY2 = "-T2";
        
        /// <summary>
        /// The timestamp date field of the firmware
        /// </summary>
        protected DateTime m_timeStamp;

        /// <summary>
        /// The FFA Attributes of the Firmware File
        /// </summary>
        protected FirmwareFileAttributes m_attributes;

        #region Constructors

        /// <summary>
        /// Default constructor initializes the version to 1.0.
        /// </summary>
        public FileFirmwareVersion(): base()
        {
            // A version built without a file name takes today's date and the CryptoKey1 attribute,
            // the same defaults the parser starts from.
            m_timeStamp = DateTime.Today;
            m_attributes = FirmwareFileAttributes.CryptoKey1;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">The firmware version to copy.</param>
        public FileFirmwareVersion(FileFirmwareVersion other)
            : base(other)
        {
            m_timeStamp = other.m_timeStamp;
            m_attributes = other.m_attributes;
        }

        /// <summary>
        /// Constructs a firmware version object from a string parsing
        /// it for version characteristics
        /// </summary>
        /// <param name="versionString">A version string which shoulk
        /// respect the rules of this implementation</param>
        public FileFirmwareVersion(string versionString)
            : base(0, 0, 0)
        {
            // The parse relies on a non-empty string, so null and empty are rejected before the
            // regular expression sees them.
            if (String.IsNullOrEmpty(versionString))
            {
                throw new ArgumentException(Properties.Resources.versionString);
            }

            m_timeStamp = DateTime.Today;
            m_attributes = FirmwareFileAttributes.CryptoKey1;
            // The out arguments write straight into the fields. If parsing fails, the constructor
            // throws and the partly filled object is discarded.
            if (!ParseFileVersionString(versionString, out m_majorVersion,
                    out m_minorVersion, out m_buildVersion,
                    out m_timeStamp, out m_attributes))
            {
                throw new FirmwareVersionFormatException(
                    Properties.Resources.CouldNotParseFileFirmwareVersion);
            }
            if ((m_attributes & FirmwareFileAttributes.CryptoKey2) != 0)
            {
                m_attributes &= ~FirmwareFileAttributes.CryptoKey1;
            }
        }

        /// <summary>
        /// Constructor to create a specific version.
        /// </summary>
        /// <param name="majorVersion">The major version number.</param>
        /// <param name="minorVersion">The minor version number.</param>
        public FileFirmwareVersion(int majorVersion, int minorVersion)
            : base(majorVersion, minorVersion)
        {
            m_timeStamp = DateTime.Today;
            m_attributes = FirmwareFileAttributes.CryptoKey1;
        }

        /// <summary>
        /// Constructor to create a specific version.
        /// </summary>
        /// <param name="majorVersion">The major version number.</param>
        /// <param name="minorVersion">The minor version number.</param>
        /// <param name="buildVersion">The build version number.</param>
        public FileFirmwareVersion(int majorVersion, int minorVersion,
            int buildVersion)
            : base(majorVersion, minorVersion, buildVersion)
        {
            m_timeStamp = DateTime.Today;
            m_attributes = FirmwareFileAttributes.CryptoKey1;
        }

        /// <summary>
        /// Constructor to create a specific version.
        /// </summary>
        /// <param name="majorVersion">The major version number.</param>
        /// <param name="minorVersion">The minor version number.</param>
        /// <param name="buildVersion">The build version number.</param>
        public FileFirmwareVersion(int majorVersion, int minorVersion,
            int buildVersion, DateTime timeStamp, FirmwareFileAttributes attributes)
            : base(majorVersion, minorVersion, buildVersion)
        {
            m_timeStamp = timeStamp;
            m_attributes = attributes;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Add timestamp support
        /// </summary>
        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
            set { m_timeStamp = value; }
        }

        /// <summary>
        /// The FFA Attributes
        /// </summary>
        public FirmwareFileAttributes Attributes
        {
            get { return m_attributes; }
            set { m_attributes = value; }
        }

        /// <summary>
        /// Whether this FFV has the IPLAndRecovery FFA
        /// </summary>
        public bool ContainsIPLAndRecoveryImage
        {
            get
            {
                // Flag test; any combination of the FirmwareFileAttributes bits may be set
                // together.
                return (m_attributes 
                    & FirmwareFileAttributes.IPLAndRecovery) != 0;
            }
        }

        /// <summary>
        /// Whether this FFV has the Compressed FFA
        /// </summary>
        public bool IsCompressed
        {
            get
            {
                return (m_attributes
                    & FirmwareFileAttributes.Compressed) != 0;
            }
        }

        /// <summary>
        /// Whether this FFV has the CryptoKey1 FFA
        /// </summary>
        public bool IsSignedWithKey1
        {
            get
            {
                return (m_attributes
                    & FirmwareFileAttributes.CryptoKey1) != 0;
            }
        }

        /// <summary>
        /// Whether this FFV has the CryptoKey2 FFA
        /// </summary>
        public bool IsSignedWithKey2
        {
            get
            {
                return (m_attributes
                    & FirmwareFileAttributes.CryptoKey2) != 0;
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// static method for parsing a string.
        /// </summary>
        /// <param name="versionString">string to be parsed.</param>
        /// <param name="version">out parameter for the parse results.</param>
        /// <returns>true if string easily parsed.</returns>
        public static bool TryParse(string versionString, out FileFirmwareVersion version)
        {
            bool success = false;
            int major = 0;
            int minor = 0;
            int build = 0;
            DateTime timestamp = DateTime.Today;
            FirmwareFileAttributes attributes = FirmwareFileAttributes.CryptoKey1;

            // A version object is always assigned, even on failure, so callers must check the
            // return value and not the object.
            version = new FileFirmwareVersion();

            success = ParseFileVersionString(versionString, out major,
                out minor, out build, out timestamp, out attributes);
            if (success)
            {
                version.MajorVersion = major;
                version.MinorVersion = minor;
                version.BuildVersion = build;
                version.TimeStamp = timestamp;
                version.Attributes = attributes;
                // When the second key is present, the CryptoKey1 flag that parsing always starts
                // with is cleared, so at most one key flag remains after TryParse.
                if ((version.Attributes 
                        & FirmwareFileAttributes.CryptoKey2) != 0)
                {
                    version.Attributes &= ~FirmwareFileAttributes.CryptoKey1;
                }
            }
            return success;
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Parse the version string to extract the version and date stamp.
        /// </summary>
        /// <param name="versionString">version string to parse.</param>
        /// <param name="majorVersion">Out parameter for major version number.</param>
        /// <param name="minorVersion">Out parameter for minor version number.</param>
        /// <param name="buildVersion">Out parameter for build version number.</param>
        /// <param name="attributes">Out parameter for the FilFirmwareAttributes.</param>
        /// <returns>true if and only if the version string could be parsed.</returns>
        protected static bool ParseFileVersionString(string versionString,
            out int majorVersion, out int minorVersion, out int buildVersion,
            out DateTime date, out FirmwareFileAttributes attributes)
        {
            bool success = false;
            majorVersion = 0;
            minorVersion = 0;
            buildVersion = 0;
            date = DateTime.Today;
            // Attributes start as CryptoKey1 and each suffix is ORed in, so a parsed result always
            // carries CryptoKey1 unless a caller clears it afterwards.
            attributes = FirmwareFileAttributes.CryptoKey1;

            // The three-number pattern is tried first because the two-number pattern is unanchored
            // and would also match inside a three-number name. For "1.2.3_20200131" it would find
            // "2.3_20200131" and report major 2, minor 3.
            Regex regex = new Regex(FILE_VERSION_WITH_BUILD_PATTERN);
            Match match = regex.Match(versionString);

            if (!match.Success)
            {
                // Fall back to the two-number form; in that case the build group does not exist
                // and buildVersion stays 0.
                regex = new Regex(FILE_VERSION_PATTERN);
                match = regex.Match(versionString);
            }

            if (match.Success)
            {
                string majorVersionString = match.Groups["major"].Value;
                string minorVersionString = match.Groups["minor"].Value;
                string dateString = match.Groups["date"].Value;
                // The digits are matched by \d+, so TryParse fails only when a number does not fit
                // in an Int32.
                success = Int32.TryParse(majorVersionString, out majorVersion);
                if (success)
                {
                    success = Int32.TryParse(minorVersionString, out minorVersion);
                    if (success)
                    {
                        success = ParseTimeStamp(dateString, out date);
                    }
                }

                // On any failure the major and minor numbers are reset to 0, so callers never see
                // a partly parsed version.
                if (!success || majorVersion < 0 || minorVersion < 0)
                {
                    majorVersion = 0;
                    minorVersion = 0;
                }

                // The build group succeeds only when the three-number pattern matched. A build
                // number that does not fit in an Int32 fails the whole parse.
                if (success && match.Groups["build"].Success)
                {
                    string buildVersionString = match.Groups["build"].Value;
                    success = Int32.TryParse(buildVersionString,
                        out buildVersion);
                }

                // The three attribute groups are handled in order, and each is tried only while
                // parsing still succeeds. Each group is optional, so an empty capture adds
                // nothing.
                if (success)
                {
                    FirmwareFileAttributes attributeValue =
                        FirmwareFileAttributes.None;

                    // Each attribute group holds one dash-prefixed suffix without a dash or dot
                    // inside it. For "1.2_20200131-C-T2.bin" attrib1 is "-C", attrib2 is "-T2" and
                    // attrib3 is empty.
                    if (match.Groups["attrib1"].Success)
                    {
                        string attributeString =
                            match.Groups["attrib1"].Value;

                        if (attributeString.Length > 0)
                        {
                            success = ParseAttribute(attributeString,
                                out attributeValue);
                            attributes |= attributeValue;
                        }
                    }

                }

                if (success)
                {
                    FirmwareFileAttributes attributeValue =
                        FirmwareFileAttributes.None;

                    if (match.Groups["attrib2"].Success)
                    {
                        string attributeString =
                            match.Groups["attrib2"].Value;

                        if (attributeString.Length > 0)
                        {
                            success = ParseAttribute(attributeString,
                                out attributeValue);
                            attributes |= attributeValue;
                        }
                    }
                }

                if (success)
                {
                    FirmwareFileAttributes attributeValue =
                        FirmwareFileAttributes.None;

                    if (match.Groups["attrib3"].Success)
                    {
                        string attributeString =
                            match.Groups["attrib3"].Value;

                        if (attributeString.Length > 0)
                        {
                            success = ParseAttribute(attributeString,
                                out attributeValue);
                            attributes |= attributeValue;
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Parse the date string to build a date object
        /// </summary>
        /// <param name="dateString">Date string to parse</param>
        /// <param name="timeStamp">Out parameter for the timestamp</param>
        /// <returns>Whether the date parsing succeeded</returns>
        protected static bool ParseTimeStamp(string dateString, out DateTime timeStamp)
        {
            bool success = false;

            try
            {
                // The date is read as fixed yyyymmdd positions; for "20200131" that is year 2020,
                // month 1, day 31. Digits beyond the eighth are ignored.
                int yr = int.Parse(dateString.Substring(0, 4));
                int mo = int.Parse(dateString.Substring(4, 2));
                int day = int.Parse(dateString.Substring(6, 2));
                timeStamp = new DateTime(yr, mo, day);
                success = true;
            }
            catch (Exception)
            {
                timeStamp = DateTime.Today;
            }

            return success;
        }

        /// <summary>
        ///Parse the firmware file attribute
        /// </summary>
        /// <param name="attribString">Attributes string to parse</param>
        /// <param name="attribute">Out parameter for the attribute</param>
        /// <returns>Whether the date parsing succeeded</returns>
        protected static bool ParseAttribute(string attribString, out FirmwareFileAttributes attribute)
        {
            // The "-4" and "-C" suffixes are compared case-sensitively, while the key suffixes are
            // upper-cased first, so "-t1" is accepted but "-c" is not.
            if (attribString == IPL_RECOVERY)
            {
                attribute = FirmwareFileAttributes.IPLAndRecovery;
            }
            else if (attribString == COMPRESSED)
            {
                attribute = FirmwareFileAttributes.Compressed;
            }
            else if (attribString.ToUpper() == CRYPTO_KEY1)
            {
                // A key suffix also sets IPLAndRecovery, so a "-T1" or "-T2" file reports
                // ContainsIPLAndRecoveryImage as true.
                attribute = FirmwareFileAttributes.CryptoKey1;
                attribute |= FirmwareFileAttributes.IPLAndRecovery;
            }
            else if (attribString.ToUpper() == CRYPTO_KEY2)
            {
                attribute = FirmwareFileAttributes.CryptoKey2;
                attribute |= FirmwareFileAttributes.IPLAndRecovery;
            }
            else
            {
                // An unrecognised suffix contributes no flag and does not fail the parse; this
                // method never returns false.
                attribute = FirmwareFileAttributes.None;
            }
            return true;
        }
        #endregion
    }
}
