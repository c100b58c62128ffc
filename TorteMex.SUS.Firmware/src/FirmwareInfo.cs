/*
 * Describes one firmware image by parsing its file name. The constructor that takes a path splits
 * the name on underscores. It takes the dotted version from the third part, and a year-month-day
 * stamp plus flag suffixes from the fourth part, then records the path. The parameterless
 * constructor gives an empty description whose Version is an empty string, and FirmwareUpdater
 * treats that empty string as "no image". Version rebuilds the dotted string from the stored
 * parts, and CompareTo orders instances by major and then minor number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;

using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Firmware
{
    public class FirmwareInfo : IComparable<FirmwareInfo>
    {
        #region Fields

        /// <summary>
        /// Version parts as text, in file-name order (major, minor, patch and so on). They are kept
        /// as strings so Version reproduces them exactly; a leading zero such as "07" survives.
        /// </summary>
        protected List<string> versionNumbers;
        /// <summary>
        /// Taken from the first eight characters of the fourth name part; until then it holds
        /// DefaultTimeStamp.
        /// </summary>
        protected DateTime timeStamp;
        protected string filePath;

        /// <summary>
        /// Set when the fourth name part contains "-4"; VersionWithUpgradeInfo re-appends that
        /// suffix.
        /// </summary>
        private bool containsIPLAndRecoveryImage;
        /// <summary>
        /// Set when the fourth name part contains "-C".
        /// </summary>
        private bool compressedFirmwareFile;

        /// <summary>
        /// The key flags start as key 1 only. A "-T2" or "-t2" suffix switches them to key 2 only,
        /// and no path clears both.
        /// </summary>
        private bool signedWithKey1;
        private bool signedWithKey2;
        
        #endregion
        
        #region Defaults

        /// <summary>
        /// This is an instance field, so its value is read once per object at construction, not
        /// once per program run.
        /// </summary>
        protected readonly DateTime DefaultTimeStamp = System.DateTime.Now;
        protected readonly string DefaultFilePath = string.Empty;

        #endregion

        #region Properties

        public DateTime TimeStamp
        {
            get
            {
                return timeStamp;
            }
            
        }

        public string FilePath
        {
            get
            {
                return filePath;
            }
            
        }

        public bool ContainsIPLAndRecoveryImage
        {
            get
            {
                return containsIPLAndRecoveryImage;
            }
        }

        public bool CompressedFirmwareFile
        {
            get
            {
                return compressedFirmwareFile;
            }
        }

        public bool SignedWithKey1
        {
            get
            {
                return signedWithKey1;
            }
        }

        public bool SignedWithKey2
        {
            get
            {
                return signedWithKey2;
            }
        }

        /// <summary>
        /// Joins the parts with dots but puts no dot before an empty part. For example,
        /// ["4","","5"] gives "4.5" and ["4","42",""] gives "4.42". An empty list gives an empty
        /// string.
        /// </summary>
        public String Version
        {
            get
            {
                StringBuilder tempVersionStr = new StringBuilder();

                if (versionNumbers.Count > 0)
                {
                    for (int i = 0; i < versionNumbers.Count; i++)
                    {
                        tempVersionStr.Append(versionNumbers[i]);

                        if ((i < versionNumbers.Count - 1) && (versionNumbers[i + 1] != string.Empty))
                        {
                            tempVersionStr.Append(".");
                        }
                    }
                }

                return tempVersionStr.ToString();
            }
        }

        /// <summary>
        /// Version plus "-4" when the image carries the IPL and recovery image, e.g. "5.0.2-4".
        /// </summary>
        public string VersionWithUpgradeInfo
        {
            get
            {
                StringBuilder tempVersionStr = new StringBuilder();

                tempVersionStr.Append(Version);

                if (containsIPLAndRecoveryImage)
                {
                    tempVersionStr.Append("-4");
                }

                return tempVersionStr.ToString();
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Yields an image with no version parts, so Version is empty. Callers test for that empty
        /// string to tell a real file from this placeholder.
        /// </summary>
        public FirmwareInfo()
        {
            versionNumbers = new List<string>();

            containsIPLAndRecoveryImage = false;
            compressedFirmwareFile = false;
            signedWithKey1 = true;
            signedWithKey2 = false;
         
            timeStamp = DefaultTimeStamp;
            filePath = DefaultFilePath;
        }

        /// <summary>
        /// Expects a name of four underscore-separated parts, of which the first two are not read.
        /// For a fourth part shaped like yyyyMMdd-4-C-T2, all three suffix flags are set and the
        /// key switches to key 2. A wrong part count throws ArgumentException and an unreadable
        /// date throws a plain Exception; LoadHostFirmware skips the file in either case.
        /// </summary>
        public FirmwareInfo(string firmwareFilePath):this()
        {
            string firmwareFileNameWithoutExtension = Path.GetFileNameWithoutExtension(firmwareFilePath);
            
            // Now check the parts of the file name. For now, just check that it has 4 parts.
            string[] fileNameParts = firmwareFileNameWithoutExtension.Split('_');
            if (fileNameParts.Length == 4)
            {                
                // fileNameParts[0] is the phone/platform designator and is the same for all
                // files and is not needed to parse here.
                string[] firmwareVersions = fileNameParts[2].Split('.');
                string[] versionInfo = fileNameParts[3].Split('-');  

                // Next populate the version numbers
                foreach(string versionPart in firmwareVersions)
                {
                    versionNumbers.Add(versionPart);
                }

                // With the version number extracted, now check for additional info.
                if (fileNameParts[3].IndexOf("-4") >= 0)
                {
                    containsIPLAndRecoveryImage = true;
                }

                if (fileNameParts[3].IndexOf("-C") >= 0)
                {
                    compressedFirmwareFile = true;
                }
                // For now, you are either T1 or T2. Nothing else.
                if (fileNameParts[3].IndexOf("-T1") >= 0 || fileNameParts[3].IndexOf("-t1") >= 0)
                {
                    // Key 1 is already the default, so this only keeps it when the name says T1
                    // explicitly.
                    signedWithKey1 = true;
                }

                // This check runs after the T1 check, so a name carrying both suffixes ends up as
                // key 2 only.
                if (fileNameParts[3].IndexOf("-T2") >= 0 || fileNameParts[3].IndexOf("-t2") >= 0)
                {
                    signedWithKey1 = false;
                    signedWithKey2 = true;
                }

                // Then get the date.
                try
                {
                    int year, month, day;

                    // Fixed offsets are used: characters 0-3 are the year, 4-5 the month and 6-7
                    // the day. A shorter part throws from Substring, and an impossible day or
                    // month throws from the DateTime constructor.
                    year = int.Parse(fileNameParts[3].Substring(0, 4));
                    month = int.Parse(fileNameParts[3].Substring(4, 2));
                    day = int.Parse(fileNameParts[3].Substring(6, 2));

                    timeStamp = new DateTime(year, month, day);
                }
                catch(Exception)
                {
                    // Any date failure reaches the caller as a bare Exception with no message or
                    // inner exception.
                    throw new Exception();
                }

                // Set only after every step above has succeeded, so a constructed object always
                // carries the path of a well-formed name.
                filePath = firmwareFilePath;              
            }
            else
            {
                throw new ArgumentException("file name does not have the required four parts");
            }
        }

        #endregion

        #region Static Methods

/// <summary>
/// Parses with invariant culture and NumberStyles.Number, so "1,234.5" reads as 1234.5 whatever the
/// machine's regional settings are.
/// </summary>
public static decimal ParseDecimalInvariant(string value)
{
return 
    decimal.Parse(
        value, 
        System.Globalization.NumberStyles.Number, 
        System.Globalization.CultureInfo.InvariantCulture.NumberFormat
    );
}

        #endregion
        #region IComparable Methods
        /// <summary>
        /// Orders only by major, then minor, each read as a whole number; the patch part is
        /// ignored. Any failure (fewer than two parts, null other) reports this instance as
        /// greater.
        /// </summary>
        public int CompareTo(FirmwareInfo other)
        {
            int resultCode = 0;
            try
            {
                // Major, then minor, each a whole number: "4.5" is older than "4.42", and the
                // radio's "07.05" equals "7.5".
                int thisMajor = int.Parse(versionNumbers[0], CultureInfo.InvariantCulture);
                int otherMajor = int.Parse(other.versionNumbers[0], CultureInfo.InvariantCulture);
                int thisMinor = int.Parse(versionNumbers[1], CultureInfo.InvariantCulture);
                int otherMinor = int.Parse(other.versionNumbers[1], CultureInfo.InvariantCulture);

                // For example, this 5.0 against other 4.42: 5 > 4, so the result is 1. This 4.5
                // against 4.42: the majors are equal and 5 < 42, so the result is -1.
                if (thisMajor > otherMajor || (thisMajor == otherMajor && thisMinor > otherMinor))
                {
                    resultCode = 1;
                }
                else if (thisMajor < otherMajor || (thisMajor == otherMajor && thisMinor < otherMinor))
                {
                    resultCode = -1;
                }
                else
                {
                    resultCode = 0;
                }
            }
            catch (Exception)
            {
                // A non-numeric part such as "4a" also lands here.
                resultCode = 1;
            }
            
            return resultCode;
        }
        #endregion
        
    }
}
