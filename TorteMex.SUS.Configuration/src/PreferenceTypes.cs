namespace TorteMex.SUS.Configuration
{
    /// <summary>
    /// Each UserPreference request initiated change should have a preference type
    /// 
    /// anything participating in preference events should have an enum value  here!
    /// </summary>
    public enum PreferenceTypes
    {
        /// <summary>
        /// Tells listeners which kind of change raised PreferencesModified; MULTIPLE is sent by the
        /// parameterless fire call.
        /// </summary>
        USERPREFERENCE,
        MODULEPREFERENCE,
        ACTIVEMODULE,
        COMPORT,
        MULTIPLE,

        // Names that the SUS parts use for the types above.
        TypeActiveModules = ACTIVEMODULE
    }
}
