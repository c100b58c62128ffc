namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    using System;

    using Contracts = TorteMex.PPS.CPA.Contracts;

    /// <summary>
    /// Utility class to convert between the ASCII representation of an enumeration in the target file
    /// and the enumeration members in the IMF.
    /// </summary>
    public class AsciiEnumConverter
    {
        /// <summary>
        /// Default space character.
        /// </summary>
        private const string SPACE = " ";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AsciiEnumConverter"/> class.
        /// </summary>
        private AsciiEnumConverter()
        {
        }

        /// <summary>
        /// Converts to type of KEKEncryptType.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns>KEK Encrypt Type</returns>
        public static KEKForm.KEKEncryptType ToKEKEncryptType(string s)
        {
            // The file name must match a resource string exactly, case and spaces included;
            // anything else, null included, ends in ArgumentException.
            KEKForm.KEKEncryptType kekEncryptType;
            if (s == Properties.Resources.AsciiEnumConverter_FileEncryptType_Passphrase)
            {
                kekEncryptType = KEKForm.KEKEncryptType.Passphrase;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_FileEncryptType_Rijndael128)
            {
                kekEncryptType = KEKForm.KEKEncryptType.Rijndael128;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_FileEncryptType_Rijndael256)
            {
                kekEncryptType = KEKForm.KEKEncryptType.Rijndael256;
            }
            else
            {
                // Unrecognised names throw rather than defaulting, so an import with an
                // unsupported key-encryption type stops here instead of being read with the wrong
                // type.
                throw new ArgumentException(String.Format("The value {0} is not a valid {1}", s, typeof(KEKForm.KEKEncryptType)));
            }

            return kekEncryptType;
        }

        /// <summary>
        /// Froms the type of the KEK encrypt.
        /// </summary>
        /// <param name="encryptType">Type of the encrypt.</param>
        /// <returns>ASCII encrypt type</returns>
        public static string FromKEKEncryptType(KEKForm.KEKEncryptType encryptType)
        {
            string asciiType;
            // Each member must map to the same resource string that ToKEKEncryptType accepts, so
            // that an exported file can be imported again unchanged.
            if (encryptType == KEKForm.KEKEncryptType.Passphrase)
            {
                asciiType = Properties.Resources.AsciiEnumConverter_FileEncryptType_Passphrase;
            }
            else if (encryptType == KEKForm.KEKEncryptType.Rijndael128)
            {
                asciiType = Properties.Resources.AsciiEnumConverter_FileEncryptType_Rijndael128;
            }
            else if (encryptType == KEKForm.KEKEncryptType.Rijndael256)
            {
                asciiType = Properties.Resources.AsciiEnumConverter_FileEncryptType_Rijndael256;
            }
            else
            {
                // Reached for any value outside the three handled members, for example an integer
                // cast to the enum type.
                throw new ArgumentException(String.Format("The value {0} is not a valid {1}", encryptType, typeof(KEKForm.KEKEncryptType)));
            }

            return asciiType;
        }

        /// <summary>
        /// Converts to COMSEC var type.
        /// </summary>
        /// <param name="s">String, either from a Key file or ASCII Enum, to convert a COMSECVarType enum for the column ID_TYP_2 based on that value.</param>
        /// <returns>Converted COMSEC Var Type</returns>
        public static COMSECVarType ToCOMSECVarType(string s)
        {
            COMSECVarType comSecVarType;
            // Null input passes this first equality check as false and then throws
            // NullReferenceException at the Replace call below, not ArgumentException.
            if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_Unknown)
            {
                comSecVarType = COMSECVarType.Unknown;
            }
            else if (s.Replace(SPACE, String.Empty)
                     == Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelI.Replace(SPACE, String.Empty)
                     || s.Replace(SPACE, String.Empty)
                     == Properties.Resources.AsciiEnumConverter_COMSECVarType_Citadel)
            {
                // Convert normal Cipher API representation as well as from Key File.
                comSecVarType = COMSECVarType.CitadelI;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelII
                     || s == Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelII_2
                     || s.Replace(SPACE, String.Empty)
                     == Properties.Resources.AsciiEnumConverter_COMSECVarType_Citadel2)
            {
                // Convert normal Cipher API representation as well as from Key File.
                comSecVarType = COMSECVarType.CitadelII;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_AES128
                     || s == Properties.Resources.AsciiEnumConverter_COMSECVarType_AES128_2)
            {
                // Both the plain and the "_2" resource spellings are accepted, so files from
                // either source land on the same type; only the plain spelling is written back out
                // by FromCOMSECVarType.
                comSecVarType = COMSECVarType.AES128;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_AES256
                     || s == Properties.Resources.AsciiEnumConverter_COMSECVarType_AES256_2)
            {
                // Convert normal Cipher API representation as well as from Key File.
                comSecVarType = COMSECVarType.AES256;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_AVS)
            {
                comSecVarType = COMSECVarType.AVS;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_DATOTEK
                     || s == Properties.Resources.AsciiEnumConverter_COMSECVarType_DATOTEK_2)
            {
                // Convert normal Cipher API representation as well as from Key File.
                comSecVarType = COMSECVarType.DATOTEK;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_CAMI
                     || s == Properties.Resources.AsciiEnumConverter_COMSECVarType_CAMVariable)
            {
                // Convert normal Cipher API representation as well as from Key File.
                comSecVarType = COMSECVarType.CAMI;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_CAMII)
            {
                comSecVarType = COMSECVarType.CAMII;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_HopNetID)
            {
                comSecVarType = COMSECVarType.HopNetID;
            }
            else if (s == Properties.Resources.AsciiEnumConverter_COMSECVarType_TSK)
            {
                comSecVarType = COMSECVarType.TSK;
            }
            else
            {
                // Lists the rejected text in the message so a failed import shows which type name
                // was not understood.
                throw new ArgumentException(String.Format("The value {0} is not a valid {1}", s, typeof(COMSECVarType)));
            }

            return comSecVarType;
        }

        /// <summary>
        /// Converts to a COMSEC variable ID to an ASCII string.
        /// </summary>
        /// <param name="comsecVarType">Type of COMSEC variable.</param>
        /// <returns>
        /// a COMSEC variable ID to an ASCII string.
        /// </returns>
        public static string FromCOMSECVarType(COMSECVarType comsecVarType)
        {
            string comsecVarTypeString;
            // Only the first resource spelling of each type is produced, so text read through an
            // alternate spelling is written back in the primary form, not the form it came in.
            switch (comsecVarType)
            {
                case COMSECVarType.Unknown:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_Unknown;
                    // The string for Unknown is written out as it is, and ToCOMSECVarType reads it
                    // back as Unknown.
                    break;
                case COMSECVarType.CitadelI:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelI;
                    break;
                case COMSECVarType.CitadelII:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelII;
                    break;
                case COMSECVarType.AES128:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_AES128;
                    break;
                case COMSECVarType.AES256:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_AES256;
                    break;
                case COMSECVarType.AVS:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_AVS;
                    break;
                case COMSECVarType.DATOTEK:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_DATOTEK;
                    break;
                case COMSECVarType.CAMI:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_CAMI;
                    break;
                case COMSECVarType.CAMII:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_CAMII;
                    break;
                case COMSECVarType.HopNetID:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_HopNetID;
                    break;
                case COMSECVarType.TSK:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_TSK;
                    break;
                default:
                    // Unlike ToTEKType, this direction throws on an unmapped value rather than
                    // choosing a default.
                    throw new ArgumentException(String.Format("The value {0} is not a valid {1}", comsecVarType, typeof(COMSECVarType)));
            }

            return comsecVarTypeString;
        }

        /// <summary>
        /// Converts to an ASCII COMSEC variable string from a COMSEC variable type.
        /// </summary>
        /// <param name="tekType">Type of tek.</param>
        /// <returns>Ascii Type</returns>
        public static string FromTEKType(Contracts.TEKType tekType)
        {
            string comsecVarTypeString;
            // CAMI, CAMII, HopNetID, TSK and Unknown have no TEKType counterpart here and fall to
            // the default branch.
            switch (tekType)
            {
                case Contracts.TEKType.CitadelI:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelI;
                    break;
                // CitadelI_II is written with the Citadel II name, and ToTEKType reads that name
                // back as CitadelI_II, so the pair round-trips.
                case Contracts.TEKType.CitadelI_II:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelII;
                    break;
                case Contracts.TEKType.AES128:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_AES128;
                    break;
                // AES_256 is the name MissingKeyDialog offers the AES-256 keys under
                case Contracts.TEKType.AES_256:
                case Contracts.TEKType.AES256:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_AES256;
                    break;
                // the other key types MissingKeyDialog offers go by their own names
                case Contracts.TEKType.CCEP_3DES:
                case Contracts.TEKType.TYPE2_AES:
                case Contracts.TEKType.TYPE2_DES:
                    comsecVarTypeString = tekType.ToString();
                    break;
                case Contracts.TEKType.AVS:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_AVS;
                    break;
                case Contracts.TEKType.Datotek:
                    comsecVarTypeString = Properties.Resources.AsciiEnumConverter_COMSECVarType_DATOTEK;
                    break;
                default:
                    // Throws for any TEKType member not listed above, so adding a member to that
                    // enum needs a matching case here.
                    throw new ArgumentException(String.Format("The value {0} is not a valid {1}", tekType, typeof(Contracts.TEKType)));
            }

            return comsecVarTypeString;
        }

        /// <summary>
        /// Converts an ASCII COMSEC variable string to the appropriate COMSEC variable type.
        /// </summary>
        /// <param name="tekString">String containing the tek type.</param>
        /// <returns>The COMSEC variable type that corresponds to the string</returns>
        public static Contracts.TEKType ToTEKType(string tekString)
        {
            // Any string that matches none of the names below, including an unknown or misspelled
            // one, quietly becomes AES128 rather than throwing. The alternate names accepted by
            // ToCOMSECVarType (the "_2" spellings and space-stripped forms) are not recognised
            // here and also fall through to AES128.
            Contracts.TEKType retType = Contracts.TEKType.AES128;
            // Equals is called on tekString itself, so a null input throws NullReferenceException
            // instead of returning the default. The comparison is exact and case-sensitive, with
            // no space removal.
            if (tekString.Equals(Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelI))
            {
                retType = Contracts.TEKType.CitadelI;
            }
            else if (tekString.Equals(Properties.Resources.AsciiEnumConverter_COMSECVarType_CitadelII))
            {
                retType = Contracts.TEKType.CitadelI_II;
            }
            else if (tekString.Equals(Properties.Resources.AsciiEnumConverter_COMSECVarType_AES256))
            {
                retType = Contracts.TEKType.AES256;
            }
            else if (tekString.Equals(Properties.Resources.AsciiEnumConverter_COMSECVarType_AVS))
            {
                retType = Contracts.TEKType.AVS;
            }
            else if (tekString.Equals(Properties.Resources.AsciiEnumConverter_COMSECVarType_DATOTEK))
            {
                retType = Contracts.TEKType.Datotek;
            }
            else if (Enum.IsDefined(typeof(Contracts.TEKType), tekString))
            {
                // the types FromTEKType writes by their own names
                retType = (Contracts.TEKType)Enum.Parse(typeof(Contracts.TEKType), tekString);
            }

            return retType;
        }

        /// <summary>
        /// Returns the prefix associated with the COMSEC variable type.
        /// </summary>
        /// <param name="comsecVarType">Type of the comsec var.</param>
        /// <returns>
        /// The Prefix
        /// </returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static string Prefix(COMSECVarType comsecVarType)
        {
            string prefix;
            // Every COMSECVarType member, Unknown included, has a prefix, so callers can build a
            // name even when the type could not be resolved.
            switch (comsecVarType)
            {
                case COMSECVarType.Unknown:
                    // unable to resolve the COMSEC type
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_Unknown;
                    break;
                case COMSECVarType.CitadelI:
                    // file contains keys for Citadel 1
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_CitadelI;
                    break;
                case COMSECVarType.CitadelII:
                    // file contains keys for Citadel 2
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_CitadelII;
                    break;
                case COMSECVarType.AES128:
                    // file contains keys for AES128
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_AES128;
                    break;
                case COMSECVarType.AES256:
                    // file contains keys for AES256
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_AES256;
                    break;
                case COMSECVarType.AVS:
                    // file contains keys for AVS
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_AVS;
                    break;
                case COMSECVarType.DATOTEK:
                    // file contains keys for Datotek
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_DATOTEK;
                    break;
                case COMSECVarType.CAMI:
                    // file contains keys for CAM I
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_CAMI;
                    break;
                case COMSECVarType.CAMII:
                    // file contains keys for CAM II
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_CAMII;
                    break;
                case COMSECVarType.HopNetID:
                    // file contains keys for HopNetID
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_HopNetID;
                    break;
                case COMSECVarType.TSK:
                    // file contains keys for TSK
                    prefix = Properties.Resources.AsciiEnumConverter_COMSECPrefix_TSK;
                    break;
                default:
                    // Reached only by values outside the declared members, such as an integer cast
                    // to COMSECVarType.
                    throw new ArgumentException(String.Format("The value {0} is not a valid {1}", comsecVarType, typeof(COMSECVarType)));
            }

            return prefix;
        }
    }
}
