using System.Reflection;

namespace TorteMex.PPS.Plugin.RF7800S.ImportExport
{
    /// <summary>
    /// Enumeration about types of variables.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]	// This is for code base obfuscation.
    public enum COMSECVarType
    {
        /// <summary>
        /// These numeric values may be stored or exchanged, so keep them fixed; add new members
        /// only with new values.
        /// </summary>
        Unknown = 0,
        CitadelI = 1,
        CitadelII = 2,
        AES128 = 3,
        AES256 = 4,
        AVS = 5,
        DATOTEK = 6,
        CAMI = 7,
        CAMII = 8,
        HopNetID = 9,
        TSK = 10
    }
}
