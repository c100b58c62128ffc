namespace TorteMex.SUS.Configuration
{
    /// <summary>
    /// User Preferences
    /// </summary>
    public enum UserPreferences
    {
        /// <summary>
        /// Only the values mapped in the manager's constructor are boolean preferences; the rest
        /// are read and written as strings under their enum names.
        /// </summary>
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
    }
}
