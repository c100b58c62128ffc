/*
 * Lists the preferences that ConfigurationManager stores, with extra names that share their
 * values. Names that share a value are the same dictionary key and the same setting. Enum.ToString
 * does not promise which name it returns for a shared value, so for preferences outside the
 * constructor's map the file key can follow the alias name.
 */
namespace TorteMex.SUS.Configuration
{
    /// <summary>
    /// User Preferences
    /// </summary>
    public enum UserPreferences
    {
        AUTOFILL,
        AUTOUPDATE,
        DOWNLOADKEYFILE,
        DOWNLOADFILL,
        UPDATESTATIONTYPE,
        UPDATECALLSIGN,
        KEYSFILENAME,
        PLANFILENAME,
        ROLEFILENAME,
        ROLE,
        STATIONTYPE,
        DEFAULTKEYSPASSPHRASE,
        HOSTCONTROLBAUDRATE,
        ASYNCSTATUSBAUDRATE,
        USELASTKEK,
        LASTKEK,
        GPSUPDATEINTERVALBADFIX,
        GPSUPDATEINTERVALGOODFIX,
        LOGLEVEL,
        NOFWVERSIONCHECK,
        AutoFillLoadPtt,
        AutoFillLoadSms,
        KeyRingId,
        KeySetId,
        DisableFirmwareUpgradePathCheck,
        EnableFirmwareStoredOnFlash,

        // Names that the SUS parts use for the preferences above.
        AutoFillOption = AUTOFILL,
        /// <summary>
        /// Each alias shares a value with an earlier member; adding one never adds a preference,
        /// and reordering the members above changes the values.
        /// </summary>
        AutoFirmwareUpdates = AUTOUPDATE,
        AutoFillLoadKeys = DOWNLOADKEYFILE,
        AutoFillLoadFill = DOWNLOADFILL,
        FillKeyDownloadPreference = DOWNLOADKEYFILE,
        FillPlanDownloadPreference = DOWNLOADFILL,
        FillRoleDownloadPreference = AutoFillLoadPtt,
        FillRoleSecondaryDownloadPreference = AutoFillLoadSms,
        FillKeysPath = KEYSFILENAME,
        KeyFilePath = KEYSFILENAME,
        FillFilePath = PLANFILENAME,
        FillRolePath = ROLEFILENAME,
        RoleFilePath = ROLEFILENAME,
        FillRoleID = ROLE,
        FillStationTypeID = STATIONTYPE,
        HOSTPORT_RATE = HOSTCONTROLBAUDRATE,
        BaudRate = HOSTCONTROLBAUDRATE,
        ASYNCPORT_RATE = ASYNCSTATUSBAUDRATE,
        KeyKEKPassword = LASTKEK,
        /// <summary>
        /// KeyKEKPassword and SetModifier are both LASTKEK, so setting either one changes the
        /// other.
        /// </summary>
        SetModifier = LASTKEK,
        GPS_REQUEST_POLLING_INTERVAL1 = GPSUPDATEINTERVALBADFIX,
        GPS_REQUEST_POLLING_INTERVAL2 = GPSUPDATEINTERVALGOODFIX,
        LogLevel = LOGLEVEL,
    }
}
